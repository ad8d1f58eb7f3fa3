/*
 * Finds another running process with the same name and can restore and focus its main window. It
 * can also hand that process text as a series of posted messages, one character per wParam, ended
 * by a zero character, for AppMessageFilter to reassemble. Both public methods look the earlier
 * instance up again on each call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// One running QPlayer: finds an earlier instance, shows it, and hands it a file or a folder to refresh.
    /// </summary>
    public class WindowAPI
    {
        /// <summary>
        /// A private message number that sender and receiver must agree on. It is also sent as
        /// lParam in every message.
        /// </summary>
        private const int WM_QPLAYER_APP_MESSAGE = 0x666;

        public bool HandleRunningInstance(bool showExisting)
        {
            Process earlier = GetEarlierInstance();
            if (earlier == null)
                return false;
            // True is returned whenever another instance exists, even if it has no main window
            // handle to restore.
            if (showExisting && earlier.MainWindowHandle != IntPtr.Zero)
            {
                Win32.ShowWindow(earlier.MainWindowHandle, Win32.SW_RESTORE);
                Win32.SetForegroundWindow(earlier.MainWindowHandle);
            }
            return true;
        }

        public bool PostTextToEarlierInstance(AppMessageFilter.AppMessageType type, string text)
        {
            Process earlier = GetEarlierInstance();
            if (earlier == null || earlier.MainWindowHandle == IntPtr.Zero)
                return false;
            foreach (Message m in CreateAppMessages(earlier.MainWindowHandle, type, text))
            {
                // Sending stops at the first failed post, and false is returned. The characters
                // already posted stay delivered.
                if (!Win32.PostMessage(m.HWnd, m.Msg, m.WParam, m.LParam))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The messages that AppMessageFilter decodes: one character of "Type:text" each, then an empty one.
        /// </summary>
        internal static IEnumerable<Message> CreateAppMessages(IntPtr hWnd, AppMessageFilter.AppMessageType type, string text)
        {
            // The enum's name comes before the colon. For text "ab", the characters name, ':', 'a'
            // and 'b' each go out as a wParam, then the zero wParam ends the text.
            foreach (char ch in type + ":" + text)
                yield return Message.Create(hWnd, WM_QPLAYER_APP_MESSAGE, new IntPtr(ch), new IntPtr(WM_QPLAYER_APP_MESSAGE));
            yield return Message.Create(hWnd, WM_QPLAYER_APP_MESSAGE, IntPtr.Zero, new IntPtr(WM_QPLAYER_APP_MESSAGE));
        }

        private static Process GetEarlierInstance()
        {
            Process current = Process.GetCurrentProcess();
            // When several other instances run, whichever the process list returns first is used.
            return Process.GetProcessesByName(current.ProcessName).FirstOrDefault(p => p.Id != current.Id);
        }
    }
}
