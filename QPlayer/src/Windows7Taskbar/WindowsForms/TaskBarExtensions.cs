/*
 * Attach registers the taskbar's announcement message and then waits for the first idle moment
 * with an open form. It subclasses that form's window with a WindowListener. When the announcement
 * arrives, the listener creates the taskbar COM object and records the window handle. Each public
 * call checks that object first and otherwise returns. Thumbnail buttons get ids from a shared
 * list, which the listener uses to turn WM_COMMAND clicks back into the matching button's Click
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Evmevio.Windows7.Native;

namespace Evmevio.Windows7.WindowsForms
{
    /// <summary>
    /// Progress and thumbnail toolbar of the program's taskbar button (Windows 7). It attaches when Windows announces
    /// the button ("TaskbarButtonCreated"); until then, and where there is no such taskbar, its calls do nothing.
    /// </summary>
    public static class TaskBarExtensions
    {
        /// <summary>
        /// WM_COMMAND carries a thumbnail click: THBN_CLICKED in the high word of wParam and the
        /// button id in the low word.
        /// </summary>
        private const int WM_COMMAND = 0x0111;
        private const int THBN_CLICKED = 0x1800;

        /// <summary>
        /// Zero until Attach runs, or if registration fails. WndProc only matches a nonzero value.
        /// </summary>
        private static uint taskbarButtonCreatedMessage;
        private static ITaskbarList3 taskbarList;
        private static IntPtr windowHandle;
        private static WindowListener listener;
        /// <summary>
        /// Buttons are never removed, so an id always maps to the same button.
        /// </summary>
        private static readonly List<ThumbnailBarButton> buttons = new List<ThumbnailBarButton>();

        public static void Attach()
        {
            taskbarButtonCreatedMessage = Win32.RegisterWindowMessage("TaskbarButtonCreated");
            // Waiting for Idle covers the case where Attach runs before any form exists.
            Application.Idle += Application_Idle;
        }

        private static void Application_Idle(object sender, EventArgs e)
        {
            if (Application.OpenForms.Count == 0)
                return;
            // Unsubscribing before creating the listener ensures only one form gets subclassed.
            // Idle ticks with no open form keep waiting.
            Application.Idle -= Application_Idle;
            listener = new WindowListener(Application.OpenForms[0]);
        }

        public static bool IsTaskBarExtensionsAttached()
        {
            return taskbarList != null;
        }

        public static void SetProgressValue(ulong completed, ulong total)
        {
            if (taskbarList != null)
                taskbarList.SetProgressValue(windowHandle, completed, total);
        }

        public static void SetProgressState(ProgressState state)
        {
            if (taskbarList != null)
                taskbarList.SetProgressState(windowHandle, (TBPFLAG)state);
        }

        public static void AddThumbnailBarButtons(Form form, IList<ThumbnailBarButton> thumbnailBarButtons, ImageList images)
        {
            if (taskbarList == null)
                return;
            foreach (ThumbnailBarButton button in thumbnailBarButtons)
            {
                // Ids start at 1 and continue across calls: adding three buttons and then two
                // gives ids 1, 2, 3, then 4 and 5.
                button.Id = (uint)buttons.Count + 1;
                buttons.Add(button);
            }
            taskbarList.ThumbBarSetImageList(form.Handle, images.Handle);
            taskbarList.ThumbBarAddButtons(form.Handle, (uint)thumbnailBarButtons.Count, thumbnailBarButtons.Select(b => b.ToNative()).ToArray());
        }

        public static void UpdateThumbnailBarButton(ThumbnailBarButton button)
        {
            // The taskbar matches the update to an existing button by its Id.
            if (taskbarList != null)
                taskbarList.ThumbBarUpdateButtons(windowHandle, 1, new[] { button.ToNative() });
        }

        /// <summary>
        /// Watches the main window for the taskbar's announcement and for clicks on thumbnail buttons.
        /// </summary>
        private sealed class WindowListener : NativeWindow
        {
            public WindowListener(Form form)
            {
                AssignHandle(form.Handle);
                // Releasing on destruction detaches the NativeWindow from a handle that no longer
                // exists.
                form.HandleDestroyed += (s, e) => ReleaseHandle();
            }

            protected override void WndProc(ref Message m)
            {
                if (taskbarButtonCreatedMessage != 0 && m.Msg == taskbarButtonCreatedMessage)
                {
                    // A fresh taskbar object is made on every announcement, so each repeated
                    // TaskbarButtonCreated message replaces the old one.
                    taskbarList = (ITaskbarList3)new TaskbarList();
                    taskbarList.HrInit();
                    windowHandle = m.HWnd;
                }
                else if (m.Msg == WM_COMMAND && ((m.WParam.ToInt32() >> 16) & 0xFFFF) == THBN_CLICKED)
                {
                    uint id = (uint)(m.WParam.ToInt32() & 0xFFFF);
                    ThumbnailBarButton button = buttons.FirstOrDefault(b => b.Id == id);
                    if (button != null)
                        button.OnClick();
                }
                // The base procedure runs for every message, so the form still sees all of them,
                // the announcement included.
                base.WndProc(ref m);
            }
        }
    }
}
