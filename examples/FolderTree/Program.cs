using System;
using System.Drawing;
using System.Windows.Forms;
using QuabeLix.UserControls;

namespace FolderTree
{
    /// <summary>
    /// An example caller: a folder tree whose selected folder's path shows in a LinkLabelModern.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "FolderTree", Size = new Size(500, 600) };
            ImageList imageList = new ImageList();
            // 0 root, 1 folder, 2 open folder: blank placeholders, no art ships.
            for (int i = 0; i < 3; i++)
                imageList.Images.Add(new Bitmap(16, 16));
            TreeView tree = new TreeView { Dock = DockStyle.Fill, ImageList = imageList };
            LinkLabelModern label = new LinkLabelModern { Dock = DockStyle.Bottom };
            tree.BeforeExpand += (sender, e) => ShellOperations.ExpandBranch(e.Node, imageList);
            tree.AfterSelect += (sender, e) => label.Text = ShellOperations.GetFilePath(e.Node);
            form.Load += (sender, e) => ShellOperations.PopulateTree(tree, imageList);
            form.Controls.Add(tree);
            form.Controls.Add(label);
            Application.Run(form);
        }
    }
}
