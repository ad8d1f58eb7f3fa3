/*
 * Declares the user32 calls and constants the player uses to activate windows, post or send
 * messages between instances, read key state and change a system scroll setting. Typed wrappers
 * sit over the private imports.
 */
using System;
using System.Runtime.InteropServices;

namespace WelsaRio
{
    /// <summary>
    /// The Windows API calls of QPlayer (user32).
    /// </summary>
    public static class Win32
    {
        public enum SystemParameterInfoAction
        {
            SPI_SETLISTBOXSMOOTHSCROLLING = 0x1007
        }

        public enum VirtualKey
        {
            VK_LSHIFT = 0xA0,
            VK_RSHIFT = 0xA1,
            VK_LCONTROL = 0xA2
        }

        public const int WM_COPYDATA = 0x004A;
        public const int SW_RESTORE = 9;

        /// <summary>
        /// Sequential layout matches the native struct for WM_COPYDATA. lpData is marshalled as a
        /// pointer to a UTF-16 string, and cbData must give its length in bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        public static bool SystemParametersInfo(SystemParameterInfoAction action, int uiParam, int pvParam, int fWinIni)
        {
            // The ints are cast to uint, so a negative argument reaches the API as a large
            // unsigned value.
            return SystemParametersInfo((uint)action, (uint)uiParam, new IntPtr(pvParam), (uint)fWinIni);
        }

        public static bool IsKeydown(VirtualKey key)
        {
            // The high bit (0x8000) of GetAsyncKeyState is set while the key is held down at the
            // moment of the call. The low bit is ignored.
            return (GetAsyncKeyState((int)key) & 0x8000) != 0;
        }

        public static int LOWORD(int value)
        {
            // Keeps the low 16 bits: 0x12345678 gives 0x5678.
            return value & 0xFFFF;
        }
    }
}
