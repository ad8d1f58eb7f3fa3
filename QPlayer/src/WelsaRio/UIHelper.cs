using System.Windows.Forms;

namespace WelsaRio
{
    public static class UIHelper
    {
        /// <summary>
        /// Selects an item and scrolls the list to a first visible item, each only when the list holds it.
        /// </summary>
        public static void TryToSetListBoxFirstVisibledAndSelectedIndex(ListBox lb, int selectedIndex, int firstVisibleIndex)
        {
            // An index outside the list, such as -1 or one past a list that has shrunk, is
            // ignored.
            if (selectedIndex > -1 && selectedIndex < lb.Items.Count)
            {
                // Clearing first leaves a multi-select list with only this item selected.
                lb.ClearSelected();
                lb.SelectedIndex = selectedIndex;
            }
            if (firstVisibleIndex > -1 && firstVisibleIndex < lb.Items.Count)
            {
                lb.TopIndex = firstVisibleIndex;
            }
        }
    }
}
