/*
 * Imports from user32 that free icon handles and get the system-wide id of a named window message,
 * such as TaskbarButtonCreated.
 */
using System;
using System.Runtime.InteropServices;

namespace Evmevio.Windows7.Native
{
    internal static class Win32
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterWindowMessage(string lpString);
    }
}
