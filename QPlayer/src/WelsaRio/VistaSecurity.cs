/*
 * Draws the shield icon beside menu items that need elevation. It does this only on Windows with
 * major version above 5 and only when the process is not in the Administrators role. The item is
 * switched to owner-draw, and the two handlers then size it and paint the icon and text
 * themselves.
 */
using System;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;

namespace WelsaRio
{
    public static class VistaSecurity
    {
        public static bool IsVistaOrHigher()
        {
            // Major version 6 and later covers Vista onward; XP and older report 5.
            return Environment.OSVersion.Version.Major > 5;
        }

        /// <summary>
        /// Marks a menu item whose action needs the administrator with the shield, unless the user is one.
        /// </summary>
        public static void AddShieldToMenuItem(MenuItem item)
        {
            // An item that is already owner-drawn is skipped, so the handlers are never attached
            // twice.
            if (item.OwnerDraw || !IsVistaOrHigher() || IsAdmin())
                return;
            item.OwnerDraw = true;
            item.MeasureItem += ShieldMenuItem_MeasureItem;
            item.DrawItem += ShieldMenuItem_DrawItem;
        }

        private static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static void ShieldMenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            Size text = TextRenderer.MeasureText(((MenuItem)sender).Text, SystemInformation.MenuFont);
            // The 24 extra pixels hold the 16-pixel icon with margins. Text 60 wide makes an item
            // 84 wide.
            e.ItemWidth = text.Width + 24;
            // The height is at least the icon's 16 pixels, plus 4 of padding.
            e.ItemHeight = Math.Max(text.Height, 16) + 4;
        }

        private static void ShieldMenuItem_DrawItem(object sender, DrawItemEventArgs e)
        {
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            e.DrawBackground();
            using (Icon shield = new Icon(SystemIcons.Shield, 16, 16))
                e.Graphics.DrawIcon(shield, e.Bounds.Left + 2, e.Bounds.Top + (e.Bounds.Height - 16) / 2);
            TextRenderer.DrawText(e.Graphics, ((MenuItem)sender).Text, SystemInformation.MenuFont, new Rectangle(e.Bounds.Left + 22, e.Bounds.Top, e.Bounds.Width - 22, e.Bounds.Height),
                selected ? SystemColors.HighlightText : SystemColors.MenuText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
