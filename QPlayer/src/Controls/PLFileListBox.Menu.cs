/*
 * Runs the playlist control's menu commands: it builds submenus from the first selected file's
 * path and acts on the files, folders, clipboard, memory list, streams and settings they point to.
 * Each Create*Menu method clears its parent item and adds child items whose Tag holds a path or
 * text, and the matching Click handler reads that Tag back, so each Tag must be set when its item
 * is built. The path work depends on SelectedTab.playlistData.Folder as the root, with relative
 * folder segments cut from each file's Directory. After a disk change, most handlers call
 * CopyListBoxSelectionDataToSelectedTabButton and then ReloadSelectedList, and the move handlers
 * first drop matching entries from playlistDataSourceKeys and playlistDataSourceCache at the same
 * index so both lists stay aligned. listBoxPlaylist shows the folder contents, and listBoxMemory
 * is a separate list that users add to by hand.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Un4seen.Bass.AddOn.Tags;
using Un4seen.Bass;
using System.Collections.Generic;
using QPlayer;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Web;
using System.Linq;
using WelsaRio.Properties;

namespace WelsaRio
{
    //The FileListBox Class
    public partial class PLFileListBox : UserControl
    {
        #region "Menu"

        #region "Menu copy to clipboard"

        /// <summary>
        /// Appends the selected playlist entries to the memory list. An entry is skipped when it is
        /// the very same object as the current last memory entry, so sending one item twice in a
        /// row adds it only once. The check compares object references, so a different PlaylistFile
        /// for the same path is still added.
        /// </summary>
        private void menuItemSendSelectedItemsToClipboardList_Click(object sender, EventArgs e)
        {
            // Counts only the entries that were really appended, for the notice shown at the end.
            int count = 0;

            foreach (object selc in listBoxPlaylist.SelectedItems)
            {
                if (listBoxMemory.Items.Count == 0 || listBoxMemory.Items[listBoxMemory.Items.Count - 1] != selc)
                {
                    PlaylistFile temp = (PlaylistFile)selc;

                    // Loads the folder's album_thumb.jpg once and keeps it on the entry, so
                    // entries that already have a thumbnail or whose folder has no such file are
                    // not read again.
                    if (temp.AlbumThumbImage == null && File.Exists(temp.Directory + "\\album_thumb.jpg"))
                    {
                        temp.AlbumThumbImage = GetAlbumThumbImage(temp.Directory);
                    }

                    listBoxMemory.Items.Add(temp);
                    count++;
                }
            }

            // Shows the number of added files together with the current time of day.
            DoMemoryListAddEffect(count.ToString() + "file(s) / " + DateTime.Now.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// Rebuilds the copy-to-clipboard submenu from the first selected file of SelectedListBox,
        /// which can be either list. The items run in this order: full path, directory, the folder
        /// segments and their joined forms, file name, and name without extension. The submenu is
        /// hidden when nothing is selected, and nothing is rebuilt while it is already hidden.
        /// </summary>
        private void CreateCopyToClipboardMenu()
        {
            if (menuItemCopyToClipboard.Visible)
            {
                menuItemCopyToClipboard.MenuItems.Clear();

                PlaylistFile pFile = GetFirstSelectedPlaylistFile(SelectedListBox);

                if (pFile == null)
                {
                    menuItemCopyToClipboard.Visible = false;
                    return;
                }

                string temp = pFile.Path;
                MenuItem mi1 = new MenuItem(temp);
                mi1.Tag = temp;
                mi1.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                menuItemCopyToClipboard.MenuItems.Add(mi1);

                temp = pFile.Directory;
                MenuItem mi2 = new MenuItem(temp);
                mi2.Tag = temp;
                mi2.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                menuItemCopyToClipboard.MenuItems.Add(mi2);

                string playlistFolder = "";

                // Checks case-insensitively that the file lies under the playlist root, then cuts
                // off as many characters as the root has. For example, with root D:\Music and
                // directory D:\Music\Rock\Band, the relative part is \Rock\Band. Outside the root
                // it stays empty and gives no segment items.
                if (pFile.Directory.ToLowerInvariant().StartsWith(SelectedTab.playlistData.Folder.ToLowerInvariant()))
                {
                    playlistFolder = pFile.Directory.Substring(SelectedTab.playlistData.Folder.Length);
                }

                string[] stringSeparators = new string[0];
                stringSeparators = playlistFolder.Split(new char[] { '\\', '/' });
                if (stringSeparators.Length > 0)
                {
                    string artist = string.Empty;
                    foreach (var item in stringSeparators)
                    {
                        // Only segments longer than one character after trimming get items, so the
                        // empty segment before a leading backslash and one-letter folders are left
                        // out. For \Rock\Band the added items are Rock, Rock - Band, Band: the
                        // first segment starts the joined text, and each later one extends it and
                        // adds the joined form before its own item.
                        if (item.Trim(new char[] {'\\', '/', ' ' }).Length > 1)
                        {
                            if (artist != string.Empty)
                            {
                                artist += " - " + item;

                                MenuItem mi21 = new MenuItem(artist);
                                mi21.Tag = artist;
                                mi21.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                                menuItemCopyToClipboard.MenuItems.Add(mi21);
                            }
                            else
                            {
                                artist = item;
                            }

                            MenuItem mi22 = new MenuItem(item);
                            mi22.Tag = item;
                            mi22.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                            menuItemCopyToClipboard.MenuItems.Add(mi22);
                        }
                    }
                }

                // The file name item and the name-without-extension item both copy exactly the
                // text they show, because GetFileName of a bare name returns it unchanged.
                temp = Path.GetFileName(pFile.Path);
                MenuItem mi3 = new MenuItem(temp);
                mi3.Tag = Path.GetFileName(temp);
                mi3.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                menuItemCopyToClipboard.MenuItems.Add(mi3);

                temp = Path.GetFileNameWithoutExtension(pFile.Path);
                MenuItem mi4 = new MenuItem(temp);
                mi4.Tag = Path.GetFileName(temp);
                mi4.Click += new System.EventHandler(menuItemCopyToClipboard_Click);

                menuItemCopyToClipboard.MenuItems.Add(mi4);
            }
        }

        /// <summary>
        /// Copies the Tag text of whichever generated item was clicked, so one handler serves every
        /// entry of the submenu.
        /// </summary>
        private void menuItemCopyToClipboard_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            string text = mi.Tag.ToString();

            Clipboard.SetText(text);
        }

        #endregion

        #region "Menu rename directory"

        /// <summary>
        /// Lists each folder level from the playlist root down to the selected file's folder as a
        /// rename target. Each Tag is an absolute path ending in a backslash, which
        /// menuItemRenameDirectoryItem_Click relies on to find the folder name.
        /// </summary>
        private void CreateRenameDirectoryMenu()
        {
            if (menuItemRenameDirectory.Visible)
            {
                menuItemRenameDirectory.MenuItems.Clear();

                PlaylistFile pFile = GetFirstSelectedPlaylistFile(listBoxPlaylist);

                if (pFile == null)
                {
                    return;
                }

                // Both strings stay empty when the file is outside the playlist root. The single
                // empty segment then only adds a backslash, and no items are created.
                string actualDirectory = "";
                string playlistFolder = "";
                if (pFile.Directory.ToLowerInvariant().StartsWith(SelectedTab.playlistData.Folder.ToLowerInvariant()))
                {
                    playlistFolder = pFile.Directory.Substring(SelectedTab.playlistData.Folder.Length);
                    actualDirectory = SelectedTab.playlistData.Folder;
                }

                string[] stringSeparators = new string[0];
                stringSeparators = playlistFolder.Split(new char[] { '\\', '/' });
                if (stringSeparators.Length > 0)
                {
                    string a = "";

                    // The trailing backslash lets each segment be appended directly to build the
                    // deeper paths.
                    if (!actualDirectory.EndsWith("\\")) actualDirectory += "\\";

                    foreach (var item in stringSeparators)
                    {
                        // a gathers the relative path shown in the item text. The first pass for
                        // \Rock\Band gives just a backslash and is skipped, then ..\Rock\ is added
                        // with Tag D:\Music\Rock\, then ..\Rock\Band\ with Tag
                        // D:\Music\Rock\Band\.
                        a += item + "\\";

                        if (a != "\\")
                        {
                            actualDirectory += item + "\\";

                            MenuItem mi = new MenuItem("..\\" + a);
                            mi.Tag = actualDirectory;
                            mi.Click += new System.EventHandler(menuItemRenameDirectoryItem_Click);

                            menuItemRenameDirectory.MenuItems.Add(mi);
                        }
                    }
                }
                else
                {
                    menuItemRenameDirectory.Visible = false;
                }
            }
        }

        /// <summary>
        /// Renames the folder named by the item's Tag, which ends in a backslash. It checks that
        /// the folder still exists, because the menu was built from playlist data that may no
        /// longer match the disk.
        /// </summary>
        private void menuItemRenameDirectoryItem_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            string text = mi.Tag.ToString();

            if (!Directory.Exists(text))
            {
                MessageBox.Show("Cannot rename directory becouse it does not exist. Update playlist from contextmenu!", "QPlayer");
                return;
            }

            frmInputBox frm = new frmInputBox();
            frm.labelMessage.Text = "Enter new name for directory:";

            // Because the Tag ends in a backslash, the last split element is empty and the one
            // before it is the folder name. For C:\Music\Artist\ the prefilled name is Artist.
            string[] stringSeparators = text.Split(new char[] { '\\' });
            frm.textBoxInput.Text = stringSeparators[stringSeparators.Length - 2];

            // Takes the parent path from the current name before the dialog can change the text
            // box. For C:\Music\Artist\ (16 characters) this drops 6 + 1 characters and leaves
            // C:\Music\.
            string playlistFolder = text.Substring(0, text.Length - frm.textBoxInput.Text.Length - 1);

            if (frm.ShowDialog() == DialogResult.OK)
            {
                string fileNewLocation = playlistFolder + frm.textBoxInput.Text + "\\";

                // An unchanged name does nothing, and an existing target is reported instead of
                // being passed to Directory.Move. Only after a move that succeeded is the list
                // reloaded, because its paths are then out of date.
                if (text != fileNewLocation)
                {
                    if (!Directory.Exists(fileNewLocation))
                    {
                        try
                        {
                            Directory.Move(text, fileNewLocation);

                            CopyListBoxSelectionDataToSelectedTabButton();
                            ReloadSelectedList(true, true);
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Cannot rename directory, directory already exists.", "QPlayer");
                    }
                }
            }

            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // whatever the dialog result.
            frm.Dispose();
            frm = null;
        }

        #endregion

        #region "Menu move"

        /// <summary>
        /// Rebuilds the move submenu. The Selected file(s) entry is added each time the menu is
        /// visible, and folder-level entries, built the same way as in the rename menu, are added
        /// only when exactly one file is selected.
        /// </summary>
        private void CreateMoveClipboardListMenu(bool onlyOneFileSelected)
        {
            if (!menuItemMove.Visible) return;

            menuItemMove.MenuItems.Clear();

            MenuItem mi3 = new MenuItem("Selected file(s)");
            mi3.Click += new System.EventHandler(menuItemMoveSelectedItems_Click);

            menuItemMove.MenuItems.Add(mi3);

            if (onlyOneFileSelected)
            {
                PlaylistFile pFile = GetFirstSelectedPlaylistFile(listBoxPlaylist);

                if (pFile == null)
                {
                    return;
                }

                string actualDirectory = "";
                string playlistFolder = "";
                if (pFile.Directory.ToLowerInvariant().StartsWith(SelectedTab.playlistData.Folder.ToLowerInvariant()))
                {
                    playlistFolder = pFile.Directory.Substring(SelectedTab.playlistData.Folder.Length);
                    actualDirectory = SelectedTab.playlistData.Folder;
                }

                string[] stringSeparators = new string[0];
                stringSeparators = playlistFolder.Split(new char[] { '\\', '/' });
                if (stringSeparators.Length > 0)
                {
                    string a = "";

                    if (!actualDirectory.EndsWith("\\")) actualDirectory += "\\";

                    foreach (var item in stringSeparators)
                    {
                        a += item + "\\";

                        if (a != "\\")
                        {
                            actualDirectory += item + "\\";

                            MenuItem mi = new MenuItem("..\\" + a);
                            mi.Tag = actualDirectory;
                            mi.Click += new System.EventHandler(menuItemMoveDirectoryItem_Click);

                            menuItemMove.MenuItems.Add(mi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every selected playlist file into a chosen folder under its own file name. A
        /// failure on one file shows its message and the loop goes on with the next file, so a
        /// partial move still counts as moved.
        /// </summary>
        private void menuItemMoveSelectedItems_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = SelectedTab.playlistData.Folder;

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // Makes sure the chosen path ends in a backslash so the file name can be appended.
                string directory = folderBrowserDialog1.SelectedPath.EndsWith("\\") ? folderBrowserDialog1.SelectedPath : folderBrowserDialog1.SelectedPath + "\\";

                bool filesMoved = false;

                foreach (object selc in listBoxPlaylist.SelectedItems)
                {
                    PlaylistFile temp = (PlaylistFile)selc;

                    try
                    {
                        string filename = Path.GetFileName(temp.Path);
                        File.Move(temp.Path, directory + filename);
                        filesMoved = true;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        MessageBox.Show(ex.Message, "QPlayer");
                    }
                    catch (IOException ex)
                    {
                        MessageBox.Show(ex.Message, "QPlayer");
                    }
                }

                if (filesMoved)
                {
                    // Removes cached list sources whose key starts with the destination folder
                    // from both parallel lists at the same index. The i-- steps back after
                    // RemoveAt, because otherwise the element that slides into slot i would be
                    // skipped.
                    for (int i = 0; i < playlistDataSourceKeys.Count; i++)
                    {
                        string key = playlistDataSourceKeys[i];

                        if (key.StartsWith(directory))
                        {
                            playlistDataSourceKeys.RemoveAt(i);
                            playlistDataSourceCache.RemoveAt(i);
                            i--;
                        }
                    }

                    CopyListBoxSelectionDataToSelectedTabButton();
                    ReloadSelectedList(true, true);
                }
            }
        }

        /// <summary>
        /// Moves the folder from the item's Tag, which has a trailing backslash, into a chosen
        /// parent folder under its own name, then drops cache entries under that parent and
        /// reloads.
        /// </summary>
        private void menuItemMoveDirectoryItem_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            string directory = mi.Tag.ToString();

            if (!Directory.Exists(directory))
            {
                MessageBox.Show("Cannot move directory, becouse it does not exist. Update playlist from contextmenu!", "QPlayer");
                return;
            }

            folderBrowserDialog1.SelectedPath = SelectedTab.playlistData.Folder;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                string actualDirectory = folderBrowserDialog1.SelectedPath;
                string directoryNewLocation = actualDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folderBrowserDialog1.SelectedPath : folderBrowserDialog1.SelectedPath + Path.DirectorySeparatorChar;

                try
                {
                    string[] stringSeparators = directory.Split('\\', '/');
                    // The trailing backslash makes the last split element empty, so Length - 2 is
                    // the folder's own name.
                    string folderName = stringSeparators[stringSeparators.Length - 2];

                    // Moving a folder onto its own current path is refused. The source without its
                    // trailing backslash is compared case-insensitively with parent plus name, for
                    // example C:\Music\Artist against C:\Music\ + Artist.
                    if (directory.TrimEnd(new char[] { '\\' }).Equals(directoryNewLocation + folderName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        MessageBox.Show("Cannot move directory becouse source and destination is same.", "QPlayer");
                        return;
                    }

                    MoveDirectory(directory, directoryNewLocation + folderName, true);

                    // Same back-stepping removal as for file moves, this time keyed on the
                    // destination parent folder.
                    for (int i = 0; i < playlistDataSourceKeys.Count; i++)
                    {
                        string sourceKey = playlistDataSourceKeys[i];

                        if (sourceKey.StartsWith(directoryNewLocation))
                        {
                            playlistDataSourceKeys.RemoveAt(i);
                            playlistDataSourceCache.RemoveAt(i);
                            i--;
                        }
                    }

                    CopyListBoxSelectionDataToSelectedTabButton();
                    ReloadSelectedList(true, true);
                }
                catch (UnauthorizedAccessException ex)
                {
                    MessageBox.Show(ex.Message, "QPlayer");
                }
                catch (IOException ex)
                {
                    MessageBox.Show(ex.Message, "QPlayer");
                }
            }
        }

        /// <summary>
        /// Moves a folder whether or not the target is on the same drive. When the roots match it
        /// is one Directory.Move. Otherwise it copies the tree recursively and then deletes the
        /// source only if bDelSource is true. Nothing happens when the source does not exist.
        /// </summary>
        public void MoveDirectory(string strSourceDir, string strDestDir, bool bDelSource)
        {
            if (Directory.Exists(strSourceDir))
            {
                // Directory.Move cannot cross volumes, which is why different roots take the copy
                // path.
                if (Directory.GetDirectoryRoot(strSourceDir) == Directory.GetDirectoryRoot(strDestDir))
                    Directory.Move(strSourceDir, strDestDir);
                else
                {
                    try
                    {
                        CopyDirectory(new DirectoryInfo(strSourceDir), new DirectoryInfo(strDestDir));
                        if (bDelSource)
                        {
                            Directory.Delete(strSourceDir, true);
                        }
                    }
                    catch (Exception)
                    {
                        // Rethrows the exception unchanged, so the caller's IOException and
                        // UnauthorizedAccessException handlers report it and the source folder is
                        // not deleted after a failed copy.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the files at this level first, then recurses into each subfolder, creating each
        /// target folder as needed. FileInfo.CopyTo without overwrite throws IOException when a
        /// target file already exists.
        /// </summary>
        private void CopyDirectory(DirectoryInfo diSourceDir, DirectoryInfo diDestDir)
        {
            if (!diDestDir.Exists)
            {
                diDestDir.Create();
            }
            FileInfo[] files = diSourceDir.GetFiles();
            foreach (FileInfo file in files)
                file.CopyTo(Path.Combine(diDestDir.FullName, file.Name));
            DirectoryInfo[] dirs = diSourceDir.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
                CopyDirectory(dir, new DirectoryInfo(Path.Combine(diDestDir.FullName, dir.Name)));
        }

        #endregion

        #region "Menu open directory to explorer.exe"

        /// <summary>
        /// Opens Explorer for the current item. In list modes it uses the first selected file, and
        /// in tree mode the selected tree node.
        /// </summary>
        private void menuItemOpenDirectoryToExplorer_Click(object sender, EventArgs e)
        {
            if (SelectedTab.playlistData.BrowseMethod != PlaylistData.BROWSEMETHOD.Tree)
            {
                ListBox listBox = GetListBox(normalPlaylist);

                if (listBox == null)
                {
                    return;
                }

                PlaylistFile pFile = GetFirstSelectedPlaylistFile(listBox);

                if (pFile == null)
                {
                    return;
                }

                if (Directory.Exists(pFile.Directory))
                {
                    if (File.Exists(pFile.Path))
                    {
                        // The /select, switch opens the folder with the file highlighted. The
                        // quotes keep paths that contain spaces as one argument.
                        ProcessStartInfo psi = new ProcessStartInfo("explorer.exe", "/select,\"" + pFile.Path + "\"");

                        Process.Start(psi);
                    }
                    else
                    {
                        // Falls back to opening just the folder when the file itself has gone but
                        // its folder remains.
                        ProcessStartInfo psi = new ProcessStartInfo("explorer.exe", "\"" + pFile.Directory + "\"");

                        Process.Start(psi);
                    }
                }
                else
                {
                    MessageBox.Show(string.Format("Cannot find current directory '{0}'.", pFile.Directory), "QPlayer");
                }
            }
            else
            {
                qTreeView.FolderItem fItem = qTreeView1.GetSelectedFolderItem();

                if (fItem != null)
                {
                    string focusedDir = "";

                    // A tree node can be a file or a folder, so a file node is reduced to its
                    // containing folder before Explorer is started.
                    if (!fItem.IsDirectory)
                    {
                        focusedDir = Path.GetDirectoryName(fItem.Path);
                    }
                    else
                    {
                        focusedDir = fItem.Path;
                    }

                    if (Directory.Exists(focusedDir))
                    {
                        ProcessStartInfo psi = new ProcessStartInfo("explorer.exe", "\"" + focusedDir + "\"");

                        Process.Start(psi);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Cannot find current directory '{0}'.", focusedDir), "QPlayer");
                    }
                }
            }
        }

        #endregion

        #region "Menu run file by external player program"

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            PlaySelected();
        }

        /// <summary>
        /// The clicked item's Tag names what to run. The file path from the selected entry or tree
        /// node is passed as both the second and third argument of LoadAndRunFiles, and only when
        /// the file still exists.
        /// </summary>
        private void menuItemOpenWith_Click(object sender, EventArgs e)
        {
            string text = ((MenuItem)sender).Tag.ToString();
            string filePath;

            if (SelectedTab.playlistData.BrowseMethod != PlaylistData.BROWSEMETHOD.Tree)
            {
                ListBox listBox = GetListBox(normalPlaylist);

                PlaylistFile pFile = GetFirstSelectedPlaylistFile(listBox);

                if (pFile == null)
                {
                    return;
                }

                filePath = pFile.Path;
            }
            else
            {
                qTreeView.FolderItem fItem = qTreeView1.GetSelectedFolderItem();

                if (fItem == null)
                {
                    return;
                }

                filePath = fItem.Path;
            }

            if (File.Exists(filePath))
            {
                doc.LoadAndRunFiles(text, filePath, filePath);
            }
            else
            {
                MessageBox.Show(string.Format("Cannot find current file '{0}'.", filePath), "QPlayer");
            }
        }

        private void menuItemRunScriptToCurrentDirectory_Click(object sender, EventArgs e)
        {
            string currentDir = "";
            string currentFile = "";

            if (SelectedTab.playlistData.BrowseMethod != PlaylistData.BROWSEMETHOD.Tree)
            {
                ListBox listBox = GetListBox(normalPlaylist);

                PlaylistFile pFile = GetFirstSelectedPlaylistFile(listBox);

                if (pFile == null)
                {
                    return;
                }

                currentDir = pFile.Directory;
                currentFile = pFile.Path;
            }
            else
            {
                qTreeView.FolderItem fItem = qTreeView1.GetSelectedFolderItem();

                if (fItem != null)
                {
                    // For a folder node both values end up being the folder path itself.
                    currentDir = fItem.IsDirectory ? fItem.Path : Path.GetDirectoryName(fItem.Path);
                    currentFile = fItem.Path;
                }
                else
                {
                    return;
                }
            }

            if (Directory.Exists(currentDir))
            {
                string text = ((MenuItem)sender).Tag.ToString();
                // GetFullPath turns a relative Tag into an absolute path based on the process's
                // current working directory.
                string textFullPath = Path.GetFullPath(text);

                doc.LoadAndRunFiles(textFullPath, currentDir, currentFile);
            }
            else
            {
                MessageBox.Show(string.Format("Cannot find current directory '{0}'.", currentDir), "QPlayer");
            }
        }

        #endregion

        #region "Menu update lists/Clear memory list"

        private void menuItemUpdateList_Click(object sender, EventArgs e)
        {
            CopyListBoxSelectionDataToSelectedTabButton();
            ReloadSelectedList(true, true);
        }
        
        /// <summary>
        /// Unlike the single-list update, clears every cached list source in both parallel lists
        /// before reloading.
        /// </summary>
        private void menuItemUpdateAll_Click(object sender, EventArgs e)
        {
            playlistDataSourceKeys.Clear();
            playlistDataSourceCache.Clear();

            ReloadSelectedList(true, false);
        }

        #endregion

        #region "Menu delete/remove/rename"

        /// <summary>
        /// Deletes each selected file after one confirmation, and optionally its same-named .txt
        /// info file. A failure on one file is reported and the rest are still processed.
        /// </summary>
        private void menuItemDeleteFile_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure to delete selected file(s)?", "QPlayer", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                int selectedIndex = GetFirstSelectedIndex(listBoxPlaylist);
                bool somethingDeleted = false;
                bool infoFileDelete = false;
                bool infoFileAsked = false;

                for (int i = 0; i < listBoxPlaylist.SelectedIndices.Count; i++)
                {
                    PlaylistFile pFile = GetPlaylistFile(listBoxPlaylist, listBoxPlaylist.SelectedIndices[i]);

                    if (File.Exists(pFile.Path))
                    {
                        try
                        {
                            // Resetting attributes to Normal clears a read-only flag, which would
                            // otherwise make File.Delete throw UnauthorizedAccessException.
                            File.SetAttributes(pFile.Path, FileAttributes.Normal);
                            File.Delete(pFile.Path);
                            somethingDeleted = true;
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                    }

                    string fileInfoText = pFile.Directory + "\\" + Path.GetFileNameWithoutExtension(pFile.Path) + ".txt";

                    if (File.Exists(fileInfoText))
                    {
                        // The info-file question is asked only for the first file that has one,
                        // and that answer is used for every later file in the same delete.
                        if (!infoFileAsked)
                        {
                            if (MessageBox.Show("Do you want delete info file(s)?", "QPlayer", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                infoFileDelete = true;
                            }

                            infoFileAsked = true;
                        }

                        if (infoFileDelete)
                        {
                            try
                            {
                                File.Delete(fileInfoText);
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                MessageBox.Show("Error: " + ex.Message);
                            }
                            catch (IOException ex)
                            {
                                MessageBox.Show("Error: " + ex.Message);
                            }
                        }
                    }
                }

                if (somethingDeleted)
                {
                    // Reselects the former first selected index when it is still within the list,
                    // before reloading.
                    if (listBoxPlaylist.Items.Count > selectedIndex && selectedIndex > -1)
                    {
                        listBoxPlaylist.SelectedIndex = selectedIndex;
                    }

                    CopyListBoxSelectionDataToSelectedTabButton();
                    ReloadSelectedList(true, true);
                }
            }
        }
        
        private void menuItemToggleMemoryList_Click(object sender, EventArgs e)
        {
            memoryListVisible = !memoryListVisible;

            ToggleMemoryListVisibility(memoryListVisible);
        }        

        /// <summary>
        /// Removes the selected entries from the memory list and then selects the item that now
        /// sits at the old first position, if there is one.
        /// </summary>
        private void menuItemRemoveFileFromPlaylist_Click(object sender, EventArgs e)
        {
            int selectedIndex = GetFirstSelectedIndex(listBoxMemory);

            if (selectedIndex > -1 && listBoxMemory.SelectedIndices.Count > 0)
            {
                // Goes from the highest selected index down, so each removal leaves the lower
                // indices still to be removed where they were. For selected indices 1 and 3, index
                // 3 is removed first, then 1.
                for (int i = listBoxMemory.SelectedIndices.Count; i > 0 ; i--)
                {
                    listBoxMemory.Items.RemoveAt(listBoxMemory.SelectedIndices[i-1]);
                }

                if (selectedIndex > -1 && selectedIndex < listBoxMemory.Items.Count)
                {
                    listBoxMemory.SelectedIndex = selectedIndex;
                }

                ListBoxItemsChanged();
            }
        }

        private void menuItemClearList_Click(object sender, EventArgs e)
        {
            listBoxMemory.Items.Clear();

            ListBoxItemsChanged();
        }

        /// <summary>
        /// Asks for a new name for each selected file in turn, one dialog per file. The old
        /// extension is added back after the typed name.
        /// </summary>
        private void menuItemFileRename_Click(object sender, EventArgs e)
        {
            ListBox listBox = GetListBox(normalPlaylist);

            bool somethingDeleted = false;

            foreach (int index in listBox.SelectedIndices)
            {
                PlaylistFile pFile = (PlaylistFile)listBox.Items[index];

                if (!File.Exists(pFile.Path))
                {
                    MessageBox.Show("Cannot rename file, sourcefile doesn't exist.", "QPlayer");
                    continue;
                }

                frmInputBox frm = new frmInputBox();
                frm.labelMessage.Text = "Enter new name for file:";

                string fileExtension = Path.GetExtension(pFile.Path);

                frm.textBoxInput.Text = Path.GetFileNameWithoutExtension(pFile.Path);

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    string fileNewLocation = pFile.Directory + "\\" + frm.textBoxInput.Text + fileExtension;

                    // The extension is appended, so this check fires only when the file had no
                    // extension and the typed name adds one, for example "a.txt".
                    if (Path.GetExtension(pFile.Path) != Path.GetExtension(fileNewLocation))
                    {
                        MessageBox.Show("Cannot change file extension.", "QPlayer");
                    }
                    else if (pFile.Path.ToLowerInvariant() != fileNewLocation.ToLowerInvariant() && File.Exists(fileNewLocation))
                    {
                        MessageBox.Show("Cannot rename file, file already exists '" + fileNewLocation + "'.", "QPlayer");
                    }
                    else
                    {
                        try
                        {
                            if (pFile.Path != fileNewLocation)
                            {
                                File.Move(pFile.Path, fileNewLocation);
                                somethingDeleted = true;
                            }
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            MessageBox.Show("Error: " + ex.Message);
                        }
                    }
                }

                frm.Dispose();
                frm = null;
            }

            // Reloads only when at least one rename succeeded and the renamed entries came from
            // listBoxPlaylist.
            if (somethingDeleted && listBoxPlaylist == listBox)
            {
                CopyListBoxSelectionDataToSelectedTabButton();
                ReloadSelectedList(true, true);
            }
        }
        
        private void menuItemEditFileInfoText_Click(object sender, EventArgs e)
        {
            PlaylistFile pFile = GetFirstSelectedPlaylistFile(SelectedListBox);

            if (pFile == null)
            {
                return;
            }

            // The info file is the media file's name with a .txt extension, in the same folder.
            string textFile = pFile.Directory + "\\" + Path.GetFileNameWithoutExtension(pFile.Path) + ".txt";

            if (!File.Exists(textFile))
            {
                if (MessageBox.Show("Cannot find infofile. Do you want create it?", "QPlayer", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Creates the file as UTF-8 holding a single empty line, so the process
                    // started next has an existing file to open.
                    using (StreamWriter sw = new StreamWriter(textFile, false, System.Text.Encoding.UTF8))
                    {
                        sw.WriteLine("");
                    }
                }
                else
                {
                    return;
                }
            }

            Common.ExecuteProcess(textFile, string.Empty, ProcessWindowStyle.Normal);
        }
        #endregion

        #region "Menu open / options / update / exit"
       
        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }

        private void menuItemOpenFile_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            openFileDialog1.DefaultExt = ".mp3";
            openFileDialog1.Filter = Common.PlayableFileTypeFilterText();

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // A file ending in .M3U, in any letter case, replaces the memory list with the
                // playlist's entries. Any other file is played at once without changing either
                // list.
                if (openFileDialog1.FileName.ToUpper().EndsWith(".M3U"))
                {
                    string[] files = Common.ReadPlaylistFilesFromM3U(openFileDialog1.FileName);

                    if (files.Length > 0)
                    {
                        listBoxMemory.Items.Clear();
                        SendFilesToMemoryList(files);
                    }
                    else
                    {
                        MessageBox.Show("M3U playlist may be invalid or unsupported.", "QPlayer");
                    }
                }
                else
                {
                    player1.BAPlay(openFileDialog1.FileName);
                }
            }
        }

        private void menuItemFullscreen_Click(object sender, EventArgs e)
        {
            // Does nothing when no handler is attached to ToggleFullscreenMode.
            if (ToggleFullscreenMode != null) ToggleFullscreenMode();
        }
                
        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            frmAbout frm = new frmAbout();
            frm.ShowDialog();
        }

        private void menuItemOpenStream_Click(object sender, EventArgs e)
        {
            frmInputBox frm = new frmInputBox();
            frm.Text = "QPlayer";
            frm.labelMessage.Text = "Stream url:";
            // Prefills the box with the last stream address, or an empty string if that setting is
            // missing.
            frm.textBoxInput.Text = Settings.Default["LastStreamUrl"] != null ? Settings.Default.LastStreamUrl : string.Empty;

            if (frm.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.LastStreamUrl = frm.textBoxInput.Text;

                StringCollection streamList = Settings.Default["LastStreamUrls"] != null ? Settings.Default.LastStreamUrls : new StringCollection();

                // History entries are stored as a time stamp, a vertical bar and the address,
                // lower-cased and without trailing slashes. The normalized form is used here for
                // comparison and storage.
                string newStream = frm.textBoxInput.Text.ToLowerInvariant().TrimEnd(new char[] { '/' });

                // CLEAN STREAMLIST (Remove invalid records)
                for (int i = 0; i < streamList.Count; i++)
                {
                    // Drops entries that have no bar, and entries whose address part matches the
                    // new one ignoring case. The new address then appears only once, with a fresh
                    // time stamp.
                    if (!streamList[i].Contains("|"))
                    {
                        streamList.RemoveAt(i);
                        i--;
                    }
                    else 
                    {
                        string stream = streamList[i].Split(new char[] { '|' })[1];
                        if (stream.Equals(newStream, StringComparison.InvariantCultureIgnoreCase))
                        {
                            streamList.RemoveAt(i);
                            i--;
                        }
                    }
                }

                if (!streamList.Contains(newStream))
                {
                    // New entries go to the end, so the cap that follows removes from the front
                    // and keeps the 20 most recent addresses.
                    streamList.Add(DateTime.Now.ToString("yyyy.MM.dd HH:mm.ss") + "|" + newStream);
                }                                


                while (streamList.Count > 20) streamList.RemoveAt(0);

                Settings.Default.LastStreamUrls = streamList;

                Settings.Default.Save();

                // Plays the address exactly as typed, not the normalized form kept in the history.
                OpenStream(frm.textBoxInput.Text);
            }
            frm.Dispose();
        }

        /// <summary>
        /// For an address ending in .M3U it reads the playlist and plays only its first entry. Any
        /// other address goes straight to the player.
        /// </summary>
        private void OpenStream(string url)
        {
            if (url.ToUpper().EndsWith(".M3U"))
            {
                string[] files = Common.ReadPlaylistFilesFromM3U(url);

                if (files.Length > 0)
                {
                    player1.BAPlay(files[0]);
                }
                else
                {
                    MessageBox.Show("M3U playlist may be invalid or unsupported.", "QPlayer");
                }
            }
            else
            {
                player1.BAPlay(url);
            }
        }

        private void menuItemCheckForUpdates_Click(object sender, EventArgs e)
        {
            // Does nothing when no handler is attached to CheckForUpdates.
            if (CheckForUpdates != null) CheckForUpdates();
        }
               
        #endregion

        #endregion

        #region "Listbox events"

        /// <summary>
        /// Both list boxes share the same play and key handling, each passing itself as the list to
        /// act on.
        /// </summary>
        private void listBoxPlaylist_DoubleClick(object sender, EventArgs e)
        {
            PlaySelected(listBoxPlaylist);
        }

        private void listBoxMemory_DoubleClick(object sender, EventArgs e)
        {
            PlaySelected(listBoxMemory);
        }

        private void listBoxPlaylist_KeyDown(object sender, KeyEventArgs e)
        {
            ListBoxKeyDown(listBoxPlaylist, e);
        }

        private void listBoxMemory_KeyDown(object sender, KeyEventArgs e)
        {
            ListBoxKeyDown(listBoxMemory, e);
        }
        #endregion
    }
}
