using System;
using System.IO;
using System.Windows.Forms;

namespace WelsaRio
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Bit of DragEventArgs.KeyState that is set while Ctrl is held.
        /// </summary>
        private const int KeyStateControl = 8;

        /// <summary>
        /// Puts files on the clipboard as Explorer does, marked to be moved (cut) or copied where they are pasted.
        /// </summary>
        public static void CopyFilesToClipboard(bool cut, string[] files)
        {
            // Null or empty input leaves the clipboard untouched.
            if (files == null || files.Length == 0)
                return;
            var data = new DataObject(DataFormats.FileDrop, files);
            // A cut offers only Move; a copy offers Copy and Link, so the paste target may choose
            // either.
            DragDropEffects effect = cut ? DragDropEffects.Move : DragDropEffects.Copy | DragDropEffects.Link;
            // The pasting program reads this four-byte stream to decide between moving and
            // copying, for example in Explorer.
            data.SetData("Preferred DropEffect", new MemoryStream(BitConverter.GetBytes((int)effect)));
            // true keeps the data on the clipboard after this program exits.
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Files are dropped moved, or copied with Ctrl held; anything else is not taken.
        /// </summary>
        public static void SetDragOverDragEventArgs(DragEventArgs e)
        {
            // Ctrl is checked before Move so that Copy wins whenever Ctrl is down; without Move
            // allowed it falls back to Copy, or None.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.None;
            else if ((e.KeyState & KeyStateControl) == KeyStateControl && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                e.Effect = DragDropEffects.Copy;
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = e.AllowedEffect & DragDropEffects.Copy;
        }
    }
}
