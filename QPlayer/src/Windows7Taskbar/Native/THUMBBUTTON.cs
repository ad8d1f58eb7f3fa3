/*
 * Managed mirror of the native THUMBBUTTON structure passed in arrays to the thumb bar methods;
 * field order and sizes must match the native layout.
 */
using System.Runtime.InteropServices;
using System;

namespace Evmevio.Windows7.Native
{
    /// <summary>
    /// Defines a toolbar button used in a thumb toolbar.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct THUMBBUTTON
    {
        /// <summary>
        /// Mask tells Windows which of the following fields hold meaningful values.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public THBMASK Mask;

        public UInt32 Id;

        public UInt32 Bitmap;

        public IntPtr IconHandle;

        /// <summary>
        /// The tooltip is stored inline as a fixed 260-character buffer, and longer text is
        /// truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ToolTip;

        [MarshalAs(UnmanagedType.U4)]
        public THBFLAGS Flags;
    }
}
