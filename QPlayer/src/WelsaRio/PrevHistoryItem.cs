/*
 * Holds four public values set by its constructor: a path, a root folder, a selected list index
 * and a title.
 */
using System.Windows.Forms;

namespace WelsaRio
{
    public class PrevHistoryItem
    {
        public string Path;
        public string RootFolder;
        public int SelectedIndex;
        public string Title;

        public PrevHistoryItem(string path, string rootFolder, int selectedIndex, string title)
        {
            this.Path = path;
            this.RootFolder = rootFolder;
            this.SelectedIndex = selectedIndex;
            this.Title = title;
        }
    }
}
