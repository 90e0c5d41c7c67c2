/*
 * Builds a folder tree in a WinForms TreeView from the Windows shell namespace, using Shell32 COM
 * objects. Each node's Tag holds either a Shell32 FolderItem or a plain path string, and
 * GetFilePath, CheckForSubDirs and ExpandBranch each branch on which kind it is. PopulateTree
 * clears the tree, builds the root nodes by the XP or Vista path, and then selects the second
 * root. A node that has subfolders gets one "DUMMYNODE" placeholder child so it shows an expand
 * sign, and ExpandBranch swaps that placeholder for the real children when asked. Icons go into
 * the shared ImageList in pairs, and a running imageCount is passed by ref to give each node its
 * indices.
 */
using Shell32;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QuabeLix.UserControls
{
    public class ShellOperations
    {
        public enum ShellFolder
        {
            Desktop = 0,
            DesktopDirectoryXP = 0x10,
            DesktopDirectory = 0x10,
            MyComputer = 0x11,
            MyDocuments = 5,
            MyPictures = 0x27,
            History = 0x22,
            Favorites = 6,
            Fonts = 20,
            ControlPanel = 3,
            TemporaryInternetFiles = 0x20,
            MyNetworkPlaces = 0x13,
            NetworkNeighborhood = 0x12,
            ProgramFiles = 0x26,
            RecentFiles = 8,
            StartMenu = 11,
            Windows = 0x24,
            Printers = 4,
            RecycleBin = 10,
            Cookies = 0x21,
            ApplicationData = 26,
            SendTo = 9,
            StartUp = 7
        }

        /// <summary>
        /// Returns a directory path for the node's Tag. For a COM FolderItem it returns the item's
        /// Path only when that path is an existing directory, so virtual items give "". For a
        /// string Tag it returns the string itself. A null Tag, any other Tag type, or any
        /// exception gives "".
        /// </summary>
        public static string GetFilePath(TreeNode  tn)
        {
            try
            {
                // The runtime type name "__ComObject" marks the COM wrapper around a FolderItem,
                // and the cast below relies on it.
                if (tn.Tag != null && tn.Tag.GetType().Name == "__ComObject")
                {
                    string sPath = ((FolderItem)(tn.Tag)).Path;
                    if (System.IO.Directory.Exists(sPath))
                        return sPath;
                    else
                        return "";
                }
                else
                {
                    if (tn.Tag != null && tn.Tag.GetType() == typeof(String))
                        return tn.Tag.ToString();
                    else return "";
                }
            }
            catch
            {
                return "";
            }

        }

        public static void PopulateTree(TreeView tree, ImageList imageList)
        {
            // Starts at the index of the last image already in the list, because AddTreeNode
            // increments before it assigns. With 3 images, imageCount is 2, so the first node gets
            // indices 3 and 4.
            int imageCount = imageList.Images.Count - 1;
            tree.Nodes.Clear();
            tree.ItemHeight = 20;
            tree.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10, System.Drawing.FontStyle.Regular);

            // A major version below 6 takes the XP path. Version 6 and above takes the Vista path,
            // with its "Cloud" and computer roots.
            if (Environment.OSVersion.Version.Major < 6)
                AddRootNodeXP(tree, ref imageCount, imageList, ShellFolder.Desktop, true);
            else
                AddRootNode(tree, ref imageCount, imageList, ShellFolder.Desktop, true);
            // On the Vista path, Nodes[0] is the "Cloud" group and Nodes[1] is the computer node.
            // The XP path adds only one root, so this block is skipped there.
            if (tree.Nodes.Count > 1)
            {
                tree.SelectedNode = tree.Nodes[1];
                ExpandBranch(tree.Nodes[1], imageList);
            }
        }

		/// <summary>
		/// Use for Windows XP and below
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="imageCount"></param>
		/// <param name="imageList"></param>
		/// <param name="shellFolder"></param>
		private static void AddRootNodeXP(TreeView tree, ref int imageCount, ImageList imageList, ShellFolder shellFolder, bool getIcons)
		{
			// Lists the items of the requested namespace; PopulateTree passes Desktop.
			FolderItems fis = GetShell32NameSpace(shellFolder).Items();
			tree.Nodes.Clear();
			TreeNode tn = new TreeNode("Desktop", 0, 0);
			// Finds the Desktop directory's own FolderItem by matching its Title among its parent
			// folder's items, so the root carries a FolderItem like the other nodes.
			Folder desktopFolder = GetShell32NameSpace(ShellFolder.DesktopDirectoryXP);
			foreach (FolderItem fi in desktopFolder.ParentFolder.Items())
			{
				if (fi.Name == desktopFolder.Title)
				{
					tn.Tag = fi;
					break;
				}
			}
			// Falls back to a plain path string when no item matched; GetFilePath and ExpandBranch
			// accept either kind of Tag.
			if (tn.Tag == null)
				tn.Tag = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			tree.Nodes.Add(tn);

			foreach (FolderItem fi in fis)
			{
				// Keeps folders but skips items the shell marks as browsable.
				if (fi.IsFolder && !fi.IsBrowsable)
				{
					TreeNode tn1 = AddTreeNode(fi, ref imageCount, imageList, getIcons);
					tn.Nodes.Add(tn1);
					CheckForSubDirs(tn1, imageList);
				}
			}
		}

		/// <summary>
		/// Use for Windows Vista and above
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="imageCount"></param>
		/// <param name="imageList"></param>
		/// <param name="shellFolder"></param>
		private static void AddRootNode(TreeView tree, ref int imageCount, ImageList imageList, ShellFolder shellFolder, bool getIcons)
		{
			FolderItems desktopItems = GetShell32NameSpace(ShellFolder.Desktop).Items();
			FolderItems fis;

			tree.Nodes.Clear();
			// "Cloud" is always added first, even when no connector is found, which keeps the
			// computer node at index 1 for PopulateTree.
			TreeNode cloudNode = new TreeNode("Cloud", 0, 0);
			tree.Nodes.Add(cloudNode);

			bool isCloudConnector = false;

			// Each desktop item's name is upper-cased and checked for any of the listed
			// substrings; a single match sets the flag.
			foreach (FolderItem fi in desktopItems)
			{
				// Win 10 cloud connectors 
				if (fi.Name.ToUpper().Contains("DROPBOX"))
				{
					isCloudConnector = true;
				}
				else if (fi.Name.ToUpper().Contains("ICLOUD"))
				{
					isCloudConnector = true;
				}
				else if (fi.Name.ToUpper().Contains("ONEDRIVE"))
				{
					isCloudConnector = true;
				}
				else if (fi.Name.ToUpper().Contains("GOOGLE DRIVE"))
				{
					isCloudConnector = true;
				}
				else if (fi.Name.ToUpper().Contains("BOX"))
				{
					isCloudConnector = true;
				}

				// Only non-browsable folders whose name matched go under the Cloud node.
				if ((fi.IsFolder && !fi.IsBrowsable) && isCloudConnector)
				{
					TreeNode tn1 = AddTreeNode(fi, ref imageCount, imageList, getIcons);
					cloudNode.Nodes.Add(tn1);
					CheckForSubDirs(tn1, imageList);
				}
				// Reset for every item, so one match does not carry over to the next item.
				isCloudConnector = false;
			}

			fis = GetShell32NameSpace(ShellFolder.MyComputer).Items();
			// The caption comes from the resource lookup, not from the shell.
			TreeNode tn = new TreeNode(UserControls_Ressource.getStringValue("TreeView_MyComputer"), 0, 0);
			tn.Expand();
			tree.Nodes.Add(tn);
			
			foreach (FolderItem fi in fis)
			{
				// IsFileSystem also leaves out virtual items that have no file-system backing.
				if (fi.IsFolder && !fi.IsBrowsable && fi.IsFileSystem)
				{
					TreeNode tn1 = AddTreeNode(fi, ref imageCount, imageList, getIcons);
					tn.Nodes.Add(tn1);
					CheckForSubDirs(tn1, imageList);
				}
			}
			// Expanded again now that the children exist.
			tn.Expand();
		}

		/// <summary>
		/// Creates a new Shell.Application object on every call. It calls NameSpace on it by
		/// reflection with the given argument, such as a ShellFolder value, and casts the result to
		/// Folder.
		/// </summary>
		public static Folder GetShell32NameSpace(object folder)
        {
            Type shellApplicationType;
            try
            {
                // Looks up the COM class by its ProgID. On runtimes without unmanaged activation,
                // this throws and the catch below takes over.
                shellApplicationType = Type.GetTypeFromProgID("Shell.Application");
            }
            catch (NotImplementedException)
            {
                // No unmanaged activation (Mono): take the Shell32 class that carries the ProgID.
                shellApplicationType = typeof(Folder).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(System.Runtime.InteropServices.ProgIdAttribute), false)
                    .Any(a => ((System.Runtime.InteropServices.ProgIdAttribute)a).Value == "Shell.Application"));
            }
            object shell = Activator.CreateInstance(shellApplicationType);
            // Late binding by member name means no typed Shell.Application interface is needed
            // here.
            return (Folder)shellApplicationType.InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { folder });
        }

        /// <summary>
        /// Adds child nodes for the file-system, non-browsable subfolders of a node whose Tag must
        /// be a FolderItem, or the cast throws. Each child is then probed for subfolders of its
        /// own.
        /// </summary>
        private static void FillSubDirectories(TreeNode tn, ref int imageCount, ImageList imageList, bool getIcons)
        {
            FolderItem fi = (FolderItem)tn.Tag;
            Folder folder = (Folder)fi.GetFolder;
            FolderItems fiItems = folder.Items();
            foreach (FolderItem subFi in fiItems)
            {
                if (subFi.IsFileSystem && subFi.IsFolder && !subFi.IsBrowsable )
                {
                    TreeNode tn1 = AddTreeNode(subFi, ref imageCount, imageList,getIcons);
                    tn.Nodes.Add(tn1);
                    CheckForSubDirs(tn1, imageList);
                }
            }
        }

		/// <summary>
		/// Does the same as FillSubDirectories for a string-path Tag, listing with
		/// Directory.GetDirectories and always asking for icons. Exceptions from the listing are
		/// not caught here.
		/// </summary>
		private static void FillSubDirectoriesWinX(TreeNode tn, ref int imageCount, ImageList imageList)
		{
			string[] folders = Directory.GetDirectories((string)tn.Tag);
			foreach (string subPath in folders)
			{
				TreeNode tn1 = AddTreeNode(subPath, ref imageCount, imageList, true);
				tn.Nodes.Add(tn1);
				CheckForSubDirs(tn1, imageList);
			}
		}

		/// <summary>
		/// Runs only on a node that has no children yet. It checks whether at least one subfolder
		/// exists, and if so adds a single placeholder. Any exception, such as access denied or a
		/// null Tag, is swallowed, so the node just shows no expand sign.
		/// </summary>
		private static void CheckForSubDirs(TreeNode tn, ImageList imageList)
        {
            if (tn.Nodes.Count == 0)
            {
                try
                {
                    bool SubDirExists = false;
                    if (tn.Tag.GetType().Name == "__ComObject")
                    {
                        FolderItem fi = (FolderItem)tn.Tag;
                        Folder folder = (Folder)fi.GetFolder;
                        FolderItems fiItems = folder.Items();
                        // Stops at the first qualifying subfolder, since one is enough to decide.
                        foreach (FolderItem subFi in fiItems)
                        {
                            if (subFi.IsFileSystem && subFi.IsFolder && !subFi.IsBrowsable)
                            {
                                SubDirExists = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (tn.Tag.GetType() == typeof(string))
                            SubDirExists = Directory.GetDirectories(tn.Tag.ToString()).Length > 0;
                    }

                    if (SubDirExists)
                    {
                        TreeNode dummyNode = new TreeNode();
                        // ExpandBranch recognises the placeholder by this exact Tag string.
                        dummyNode.Tag = "DUMMYNODE";
                        tn.Nodes.Add(dummyNode);
                    }
                }
                catch
                {
                    //access denied to default return false
                }

            }

        }

		/// <summary>
		/// Acts only when the node's single child is the placeholder. It clears the placeholder and
		/// fills in the real children. Called again on an already filled node, it does nothing.
		/// Unlike CheckForSubDirs, it does not catch exceptions.
		/// </summary>
		public static void ExpandBranch(TreeNode tn, ImageList imageList) 
		{
			if (tn.Nodes.Count == 1 && tn.Nodes[0].Tag.ToString() == "DUMMYNODE")
            {
                tn.Nodes.Clear();
                // Recomputed from the list, so the new nodes' indices follow the images that are
                // already there.
                int imageCount = imageList.Images.Count - 1;

                // Uses the same subfolder filter as CheckForSubDirs, so every node that got a
                // placeholder gets at least one real child.
                if (tn.Tag.GetType().Name == "__ComObject")
                {
                    FolderItem fi = (FolderItem)tn.Tag;
                    Folder folder = (Folder)fi.GetFolder;
                    FolderItems fis = folder.Items();
                    foreach (FolderItem subFi in fis)
                    {
                        if (subFi.IsFileSystem && subFi.IsFolder && !subFi.IsBrowsable)
                        {
                            TreeNode tn1 = AddTreeNode(subFi, ref imageCount, imageList, true);
                            tn.Nodes.Add(tn1);
                            CheckForSubDirs(tn1, imageList);
                        }
                    }
                }
                else
                {
                    if (tn.Tag.GetType() == typeof(string))
                    {
                        string sPath = tn.Tag.ToString();
                        foreach (string subDir in System.IO.Directory.GetDirectories(sPath))
                        {
                            TreeNode tn1 = AddTreeNode(subDir, ref imageCount, imageList, true);
                            tn.Nodes.Add(tn1);
                            CheckForSubDirs(tn1, imageList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a node from a shell item, with the item's Name as its text and the item itself
        /// as its Tag. When getIcons is true, it reserves the next two indices for the normal and
        /// selected icons and appends two images. For example, with imageCount 4 the node gets
        /// ImageIndex 5 and SelectedImageIndex 6, and imageCount ends at 6.
        /// </summary>
        private static TreeNode AddTreeNode(FolderItem item, ref int imageCount, ImageList imageList, bool getIcons)
        {
            TreeNode tn = new TreeNode();
            tn.Text = item.Name;
            tn.Tag = item;

            if (getIcons)
            {
                try
                {
					// The indices are assigned before the images are added. If an Add throws, the
					// catch resets imageCount to the real last index and falls back to indices 1
					// and 2.
					imageCount++;
                    tn.ImageIndex = imageCount;
                    imageCount++;
                    tn.SelectedImageIndex = imageCount;
                    imageList.Images.Add(ExtractIcons.GetIcon(item.Path, false, imageList));
                    imageList.Images.Add(ExtractIcons.GetIcon(item.Path, true, imageList));
                }
                catch
                {
                    // Back in line with the images really added, so later nodes keep their own icons.
                    imageCount = imageList.Images.Count - 1;
                    //default junk directory imageIndex, if images not supplied
                    tn.ImageIndex = 1;
                    tn.SelectedImageIndex = 2;
                }
            }
            else
            {
                // Without icons, the node uses fixed entries 1 and 2, which the ImageList must
                // already hold.
                tn.ImageIndex = 1;
                tn.SelectedImageIndex = 2;
            }
            return tn;
        }


        /// <summary>
        /// Works like the FolderItem overload, but for a path string. The node text is the last
        /// path segment, and the path itself is the Tag.
        /// </summary>
        private static TreeNode AddTreeNode(string item, ref int imageCount, ImageList imageList, bool getIcons)
        {
            TreeNode tn = new TreeNode();
            tn.Text = System.IO.Path.GetFileName(item);
            tn.Tag = item;

            if (getIcons)
            {
                try
                {
					imageCount++;
                    tn.ImageIndex = imageCount;
                    imageCount++;
                    tn.SelectedImageIndex = imageCount;
                    imageList.Images.Add(ExtractIcons.GetIcon(item, false, imageList));
                    imageList.Images.Add(ExtractIcons.GetIcon(item, true, imageList));
                }
                catch
                {
                    // Back in line with the images really added, so later nodes keep their own icons.
                    imageCount = imageList.Images.Count - 1;
                    //default junk directory imageIndex, if images not supplied
                    tn.ImageIndex = 1;
                    tn.SelectedImageIndex = 2;
                }
            }
            else
            {
                tn.ImageIndex = 1;
                tn.SelectedImageIndex = 2;
            }
            return tn;
        }



    }
}
