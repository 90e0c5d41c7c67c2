/*
 * Tests the user controls and the shell tree operations against a small folder tree on disk. xUnit
 * builds a new instance for each test, so the constructor creates a fresh tree under a random
 * temporary folder and Dispose deletes it afterwards. Shell items are looked up through the
 * Shell32 namespace, and the helpers supply image lists and raise hover events directly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuabeLix.UserControls;
using Shell32;
using Xunit;

namespace QuabeLix.Tests
{
    public class UserControlsTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path gives each test instance its own folder, so tests do
        /// not share files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UserControlsTests()
        {
            // Two subfolders (only "a" has one of its own), a file and an archive.
            Directory.CreateDirectory(Path.Combine(root, "a", "a1"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            File.WriteAllText(Path.Combine(root, "f.txt"), "");
            File.WriteAllText(Path.Combine(root, "z.zip"), "");
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        /// <summary>
        /// Three blank images fill indexes 0 to 2, the same three slots the example program sets
        /// up.
        /// </summary>
        private static ImageList ThreeImages()
        {
            ImageList imageList = new ImageList();
            for (int i = 0; i < 3; i++)
                imageList.Images.Add(new Bitmap(16, 16));
            return imageList;
        }

        private static FolderItem ShellItem(string path)
        {
            // Lists the parent folder through the shell namespace and takes the one item whose
            // path matches exactly. Single throws if there is no such item.
            return ShellOperations.GetShell32NameSpace(Path.GetDirectoryName(path)).Items().Cast<FolderItem>().Single(i => i.Path == path);
        }

        /// <summary>
        /// Makes the protected mouse handlers callable, so a test can hover without a real mouse.
        /// </summary>
        private class HoverLabel : LinkLabelModern
        {
            public void Hover()
            {
                OnMouseHover(EventArgs.Empty);
            }

            public void Unhover()
            {
                OnMouseLeave(EventArgs.Empty);
            }
        }

        [Fact]
        public void ResourceStringIsReadByName()
        {
            Assert.Equal("My Computer", UserControls_Ressource.getStringValue("TreeView_MyComputer"));
        }

        [Fact]
        public void LabelUnderlinesWhileHovered()
        {
            HoverLabel label = new HoverLabel { Font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold) };
            label.Hover();
            Assert.Equal(FontStyle.Bold | FontStyle.Underline, label.Font.Style);
            label.Unhover();
            Assert.Equal(FontStyle.Bold, label.Font.Style);
        }

        [Fact]
        public void PopulateTreeAddsCloudAndComputerWithDrives()
        {
            TreeView tree = new TreeView();
            ShellOperations.PopulateTree(tree, ThreeImages());
            Assert.Equal(new[] { "Cloud", "My Computer" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Same(tree.Nodes[1], tree.SelectedNode);
            // The test expects a drive named "/", because the computer folder names its drives by
            // DriveInfo.Name.
            TreeNode drive = tree.Nodes[1].Nodes.Cast<TreeNode>().Single(n => n.Text == "/");
            Assert.Equal("/", ShellOperations.GetFilePath(drive));
            // An unexpanded drive holds one placeholder child tagged DUMMYNODE, which gives it an
            // expander.
            Assert.Equal("DUMMYNODE", drive.Nodes[0].Tag);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExpandBranchListsSubfoldersOnce(bool shellItem)
        {
            ImageList imageList = ThreeImages();
            // The tag is either a shell item or a plain path string, and both cases must give the
            // same children.
            TreeNode node = new TreeNode { Tag = shellItem ? (object)ShellItem(root) : root };
            node.Nodes.Add(new TreeNode { Tag = "DUMMYNODE" });
            ShellOperations.ExpandBranch(node, imageList);
            // A second expansion must not add the children again.
            ShellOperations.ExpandBranch(node, imageList);
            TreeNode[] children = node.Nodes.Cast<TreeNode>().OrderBy(n => n.Text).ToArray();
            Assert.Equal(new[] { "a", "b" }, children.Select(n => n.Text));
            // Only "a" has a subfolder, so it alone gets a placeholder. The file and the archive
            // are not listed as children.
            Assert.Equal(new object[] { "DUMMYNODE" }, children[0].Nodes.Cast<TreeNode>().Select(n => n.Tag));
            Assert.Empty(children[1].Nodes);
            // No shell icons under Mono: the fallback images.
            Assert.Equal(new[] { 1, 2 }, new[] { children[0].ImageIndex, children[0].SelectedImageIndex });
        }

        [Fact]
        public void GetFilePathOfEachKindOfTag()
        {
            TreeNode shellNode = new TreeNode { Tag = ShellItem(Path.Combine(root, "a")) };
            Assert.Equal(Path.Combine(root, "a"), ShellOperations.GetFilePath(shellNode));
            Assert.Equal(root, ShellOperations.GetFilePath(new TreeNode { Tag = root }));
            Assert.Equal("", ShellOperations.GetFilePath(new TreeNode()));
            Directory.Delete(Path.Combine(root, "a"), true);
            // Once the folder is gone, the shell item's path yields an empty string, the same as a
            // node with no tag.
            Assert.Equal("", ShellOperations.GetFilePath(shellNode));
        }
    }
}
