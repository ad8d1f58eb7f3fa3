using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WelsaRio
{
    public static class PlaylistContextMenuHelper
    {
        /// <summary>
        /// Fills the menu with one item per file of a folder beside the program; each item's Tag is its file.
        /// </summary>
        public static void AddDirectoryFilesToMenu(MenuItem menu, string directory, string searchPattern, EventHandler click)
        {
            // Clearing first keeps repeated calls from stacking items. A missing folder leaves the
            // menu empty.
            menu.MenuItems.Clear();
            string folder = Path.Combine(Application.StartupPath, directory);
            if (!Directory.Exists(folder))
                return;
            // Files are sorted by full path using the default string comparison.
            foreach (string file in Directory.GetFiles(folder, searchPattern).OrderBy(f => f))
            {
                menu.MenuItems.Add(new MenuItem(Path.GetFileNameWithoutExtension(file), click) { Tag = file });
            }
        }
    }
}
