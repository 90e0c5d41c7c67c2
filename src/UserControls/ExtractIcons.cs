/*
 * Gets the shell's own icon for a file or folder path as a managed Icon that the caller can keep.
 * GetIcon turns the image list's size and the selected flag into SHGetFileInfo flags, asks the
 * shell for an icon handle, copies it into an Icon and then frees the native handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuabeLix.UserControls
{
    /// <summary>
    /// Gets the icon that the Windows shell shows for a path.
    /// </summary>
    public class ExtractIcons
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_OPENICON = 0x2;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The open-folder icon when selected is true; small or large to fit the image list.
        /// </summary>
        public static Icon GetIcon(string path, bool selected, ImageList imageList)
        {
            // A list wider than 16 pixels asks for the large shell icon. For example, a width of
            // 32 gives SHGFI_ICON | SHGFI_LARGEICON, and a width of 16 gives SHGFI_ICON |
            // SHGFI_SMALLICON.
            uint flags = SHGFI_ICON | (imageList.ImageSize.Width > 16 ? SHGFI_LARGEICON : SHGFI_SMALLICON);
            if (selected)
                flags |= SHGFI_OPENICON;
            SHFILEINFO info = new SHFILEINFO();
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags);
            // Icon.FromHandle only wraps the handle, so Clone makes an icon that stays valid after
            // DestroyIcon frees that handle on the next line.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
