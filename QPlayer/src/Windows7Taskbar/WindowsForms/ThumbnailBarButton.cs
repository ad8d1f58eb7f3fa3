/*
 * Holds one thumbnail-toolbar button: its image index, its tooltip and four flags fixed at
 * construction. TaskBarExtensions assigns its Id when it is added, passes ToNative's THUMBBUTTON
 * to the taskbar, and calls OnClick when Windows reports a click with that id.
 */
using System;
using Evmevio.Windows7.Native;

namespace Evmevio.Windows7.WindowsForms
{
    /// <summary>
    /// A button of the thumbnail toolbar that Windows 7 shows under the taskbar preview of a window.
    /// </summary>
    public class ThumbnailBarButton
    {
        /// <summary>
        /// The flags cannot change after construction. Only ImageIndex and Tooltip can be changed
        /// and pushed again through UpdateThumbnailBarButton.
        /// </summary>
        private readonly bool hidden;
        private readonly bool disabled;
        private readonly bool dismissOnClick;
        private readonly bool noBackground;

        public ThumbnailBarButton(uint imageIndex, string tooltip, bool hidden, bool disabled, bool dismissOnClick, bool noBackground)
        {
            ImageIndex = imageIndex;
            Tooltip = tooltip;
            this.hidden = hidden;
            this.disabled = disabled;
            this.dismissOnClick = dismissOnClick;
            this.noBackground = noBackground;
        }

        public event EventHandler Click;

        public string Tooltip { get; set; }
        public uint ImageIndex { get; set; }
        /// <summary>
        /// Zero until AddThumbnailBarButtons numbers the button. A click id is never zero, so an
        /// unadded button never receives clicks.
        /// </summary>
        internal uint Id { get; set; }

        internal void OnClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        internal THUMBBUTTON ToNative()
        {
            // The mask tells the taskbar which fields to read. Unset options add 0, so a disabled
            // button with no background gets THBF_DISABLED | THBF_NOBACKGROUND, and all false
            // means visible and enabled.
            return new THUMBBUTTON
            {
                Mask = THBMASK.THB_BITMAP | THBMASK.THB_TOOLTIP | THBMASK.THB_FLAGS,
                Id = Id,
                Bitmap = ImageIndex,
                ToolTip = Tooltip,
                Flags = (hidden ? THBFLAGS.THBF_HIDDEN : 0) | (disabled ? THBFLAGS.THBF_DISABLED : 0)
                    | (dismissOnClick ? THBFLAGS.THBF_DISMISSONCLICK : 0) | (noBackground ? THBFLAGS.THBF_NOBACKGROUND : 0)
            };
        }
    }
}
