// Stands in for the Windows shell's Shell32 automation library (the "Shell.Application" object)
// where there is none, as under Mono: it shows this machine's file system through the members
// that ShellOperations calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Shell32
{
    public interface Folder
    {
        string Title { get; }
        Folder ParentFolder { get; }
        FolderItems Items();
    }

    public interface FolderItems : System.Collections.IEnumerable
    {
    }

    public interface FolderItem
    {
        string Name { get; }
        string Path { get; }
        bool IsFolder { get; }
        bool IsBrowsable { get; }
        bool IsFileSystem { get; }
        object GetFolder { get; }
    }

    [ProgId("Shell.Application")]
    public class ShellApplication
    {
        private const int Desktop = 0;
        private const int MyComputer = 0x11;

        /// <summary>
        /// The folder of a path, or of a ShellFolder number; null where there is no such folder.
        /// The desktop namespace root is the user's home folder, and the computer is a virtual
        /// folder of the ready drives.
        /// </summary>
        public Folder NameSpace(object vDir)
        {
            string path = vDir as string;
            if (path == null)
            {
                int id = Convert.ToInt32(vDir);
                if (id == MyComputer)
                    return new ItemsFolder("Computer", null, DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => new __ComObject(d.RootDirectory.FullName, d.Name)));
                path = Environment.GetFolderPath(id == Desktop ? Environment.SpecialFolder.UserProfile : (Environment.SpecialFolder)id);
            }
            if (!Directory.Exists(path))
                return null;
            DirectoryInfo dir = new DirectoryInfo(path);
            return new ItemsFolder(dir.Name, dir.Parent == null ? null : dir.Parent.FullName,
                dir.EnumerateFileSystemInfos().Select(e => new __ComObject(e.FullName, e.Name)));
        }
    }

    internal class ItemsFolder : Folder
    {
        private readonly string parentPath;
        private readonly IEnumerable<FolderItem> items;

        public ItemsFolder(string title, string parentPath, IEnumerable<FolderItem> items)
        {
            Title = title;
            this.parentPath = parentPath;
            this.items = items;
        }

        public string Title { get; private set; }

        public Folder ParentFolder
        {
            get { return parentPath == null ? null : new ShellApplication().NameSpace(parentPath); }
        }

        public FolderItems Items()
        {
            return new ItemList(items.OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase));
        }
    }

    internal class ItemList : List<FolderItem>, FolderItems
    {
        public ItemList(IEnumerable<FolderItem> items) : base(items)
        {
        }
    }

    /// <summary>
    /// A shell item. It carries the runtime type name of the COM wrapper, by which ShellOperations
    /// tells shell items from path strings.
    /// </summary>
    internal class __ComObject : FolderItem
    {
        public __ComObject(string path, string name)
        {
            Path = path;
            Name = name;
        }

        public string Name { get; private set; }
        public string Path { get; private set; }

        public bool IsFolder
        {
            get { return Directory.Exists(Path) || IsBrowsable; }
        }

        /// <summary>
        /// The shell shows a .zip archive as a folder that can be browsed.
        /// </summary>
        public bool IsBrowsable
        {
            get { return File.Exists(Path) && string.Equals(System.IO.Path.GetExtension(Path), ".zip", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsFileSystem
        {
            get { return File.Exists(Path) || Directory.Exists(Path); }
        }

        public object GetFolder
        {
            get { return new ShellApplication().NameSpace(Path); }
        }
    }
}
