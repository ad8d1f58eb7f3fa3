using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// A row of playlist tabs (TabButtons) that scrolls by whole tabs when they do not fit.
    /// </summary>
    public class CustomTabControl : Control
    {
        /// <summary>
        /// Horizontal gap in pixels between neighbouring tabs. It is also subtracted once when
        /// judging whether the last tab overflows.
        /// </summary>
        private const int TabSpacing = 2;

        public delegate void TabCanGoChangedHandler(bool canGoPrev, bool canGoNext);
        public event TabCanGoChangedHandler TabCanGoChanged;

        /// <summary>
        /// Index of the first tab shown at the left edge. UpdateControlPositions clamps it to
        /// 0..Count-1, or to 0 when there are no tabs.
        /// </summary>
        private int topIndex;

        public void AddItem(TabButton tb)
        {
            Controls.Add(tb);
            UpdateControlPositions();
        }

        public void ClearItems()
        {
            Controls.Clear();
            topIndex = 0;
            UpdateControlPositions();
        }

        public int GetTopIndex()
        {
            return topIndex;
        }

        public bool TrySetTopIndex(int topIndex)
        {
            // Out-of-range indices are rejected so callers can tell nothing moved. For example,
            // PrevItem at index 0 does nothing.
            if (topIndex < 0 || topIndex >= Controls.Count)
                return false;
            this.topIndex = topIndex;
            UpdateControlPositions();
            return true;
        }

        public void NextItem()
        {
            // Scrolls forward only while the last tab still ends past the right edge, so the row
            // never scrolls into empty space.
            if (Controls.Count > 0 && Controls[Controls.Count - 1].Right > Width)
                TrySetTopIndex(topIndex + 1);
        }

        public void PrevItem()
        {
            TrySetTopIndex(topIndex - 1);
        }

        public bool TryEnsureTabVisibility(int index)
        {
            if (index < 0 || index >= Controls.Count)
                return false;
            if (index < topIndex)
                topIndex = index;
            UpdateControlPositions();
            // Shifts one tab at a time and lays out again after each step, because Right is only
            // current after positions are recomputed. Stops when the tab fits or is itself the
            // first visible tab.
            while (Controls[index].Right > Width && topIndex < index)
            {
                topIndex++;
                UpdateControlPositions();
            }
            return true;
        }

        public void SetTabButtonCustomColors(Color foreColor)
        {
            ForeColor = foreColor;
        }

        /// <summary>
        /// Lays the tabs out from the first visible one and tells whether there are more on either side.
        /// </summary>
        public void UpdateControlPositions()
        {
            // With no tabs, Min gives -1 and Max raises it to 0.
            topIndex = Math.Max(0, Math.Min(topIndex, Controls.Count - 1));
            int left = 0;
            // Tabs before topIndex get negative Left values and sit off-screen to the left.
            // Example: widths 50 and 60 with topIndex 2 start the row at -(52 + 62) = -114.
            for (int i = 0; i < topIndex; i++)
                left -= Controls[i].Width + TabSpacing;
            foreach (Control tab in Controls)
            {
                tab.Left = left;
                left += tab.Width + TabSpacing;
            }
            if (TabCanGoChanged != null)
                TabCanGoChanged(topIndex > 0, left - TabSpacing > Width);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateControlPositions();
        }
    }
}
