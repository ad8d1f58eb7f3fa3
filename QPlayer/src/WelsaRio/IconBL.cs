/*
 * Asks the Windows shell for the icon of a file type and hands back a managed copy, so the shell's
 * icon handle can be freed at once.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WelsaRio
{
    public static class IconBL
    {
        public enum IconSize
        {
            /// <summary>
            /// OR'd into the SHGetFileInfo flags as the small-icon request.
            /// </summary>
            Small = 0x1
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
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

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// The icon that Windows shows for the file's type.
        /// </summary>
        public static Icon IconFromExtensionShell(string path, IconSize size)
        {
            var info = new SHFILEINFO();
            // With SHGFI_USEFILEATTRIBUTES the shell goes by the name and the given attributes
            // alone, so the path need not exist.
            SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (uint)size);
            if (info.hIcon == IntPtr.Zero)
                return null;
            // FromHandle does not own the handle; the clone is a copy the caller owns, so the
            // original can be destroyed.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            Evmevio.Windows7.Native.Win32.DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
