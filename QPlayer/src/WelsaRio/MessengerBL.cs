/*
 * Sends a text buffer to every top-level window of the Messenger window class through WM_COPYDATA;
 * with no such window, nothing is sent.
 */
using System;

namespace WelsaRio
{
    /// <summary>
    /// The "now playing" text of (Windows Live) Messenger, which it reads from WM_COPYDATA messages.
    /// </summary>
    public class MessengerBL
    {
        private const string MessengerWindowClass = "MsnMsgrUIManager";
        private const int MessengerCopyData = 0x547;

        public void SetMessengerText(string category, string text)
        {
            Send("\\0" + category + "\\01\\0{0}\\0" + text + "\\0\\0\\0\\0\0");
        }

        public void RemoveMessengerText()
        {
            Send("\\0Music\\00\\0{0}\\0\\0\\0\\0\\0\0");
        }

        private static void Send(string buffer)
        {
            // cbData counts UTF-16 bytes plus a two-byte terminator: a 10-character buffer gives
            // 22.
            var data = new Win32.COPYDATASTRUCT { dwData = new IntPtr(MessengerCopyData), lpData = buffer, cbData = buffer.Length * 2 + 2 };
            IntPtr window = IntPtr.Zero;
            // Passing the last found window continues the search after it, visiting each match
            // once.
            while ((window = Win32.FindWindowEx(IntPtr.Zero, window, MessengerWindowClass, null)) != IntPtr.Zero)
            {
                Win32.SendMessage(window, Win32.WM_COPYDATA, IntPtr.Zero, ref data);
            }
        }
    }
}
