/*
 * Handles keyboard, selection, drag-and-drop, clipboard and painting events for a control built
 * around two list boxes: the main playlist list and a memory list that collects chosen files. Key
 * presses in either list do several things: move between tabs, play the selection, copy selected
 * playlist items into the memory list, toggle the memory list, or move focus between the two
 * lists. An image dropped onto an item's album thumbnail is scaled to the current browse method's
 * size and saved as album_thumb.jpg in that item's directory, and the list is then reloaded. Plain
 * text dropped elsewhere on an item is written to a .txt file beside it. The memory list accepts
 * reordering drops of its own items and drops of outside files or .m3u playlists.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Imaging;
using System.IO.Compression;
using QPlayer;

#endregion Using

namespace WelsaRio
{
    public partial class PLFileListBox : UserControl
    {
        #region ListBox methods

        #region Event handlers

        /// <summary>
        /// Shared key handler for both lists, so it receives the list that raised the event. Ctrl
        /// combinations are handled first, and any Ctrl combination that is not handled there is
        /// swallowed. Left and Right load the neighbouring tab in Tabs.Controls order. Return plays
        /// the selection. Add copies playlist items into the memory list. Multiply toggles the
        /// memory list. Subtract moves focus to the other list.
        /// </summary>
        private void ListBoxKeyDown(System.Windows.Forms.ListBox selectedPlaylist, System.Windows.Forms.KeyEventArgs e)
        {

            #region Ctrl press
            if (e.Control)
            {
                // Cntl-a select all
                if (e.KeyCode == System.Windows.Forms.Keys.A && selectedPlaylist.Items.Count < 100)
                {
                    // Select-all applies only to lists with fewer than 100 items; in a longer list
                    // Ctrl+A drops to the generic Ctrl branch below and does nothing. BeginUpdate
                    // and SuspendLayout batch the per-item SetSelected calls into one repaint.
                    // TopIndex is saved because selecting items can scroll the list.
                    selectedPlaylist.BeginUpdate();
                    selectedPlaylist.SuspendLayout();
                    int topIndex = selectedPlaylist.TopIndex;

                    try
                    {
                        for (int i = 0; i < selectedPlaylist.Items.Count; i++)
                        {
                            selectedPlaylist.SetSelected(i, true);
                        }
                    }
                    finally
                    {
                        // Restored in finally so the scroll position, layout and painting come
                        // back even if a SetSelected call throws.
                        selectedPlaylist.TopIndex = topIndex;
                        selectedPlaylist.ResumeLayout(); // explicitly suspend the layout before modifying the selection, then resume it after
                        selectedPlaylist.EndUpdate();
                    }
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    return;
                }
                if (e.KeyCode == System.Windows.Forms.Keys.F)
                {
                    // Ctrl+F clears and shows the search box and gives it focus. Suppressing the
                    // key press stops the list from also treating the F as typed input.
                    textBoxSearch.Text = "";
                    textBoxSearch.Visible = true;
                    textBoxSearch.Focus();
                    e.SuppressKeyPress = true;
                    e.Handled = true;
                    return;
                }
            }
            #endregion

            // avoid playing these keys
            if (e.Control)
            {
                // Any Ctrl combination not handled above is marked handled so the list's default
                // key handling never sees it.
                e.SuppressKeyPress = true;
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.Left)
            {
                // The Contains check keeps IndexOf from returning -1 when SelectedTab is not among
                // the tab controls. The cast assumes each control in Tabs is a TabButton. Example:
                // with tabs [A, B, C] and B selected, Left loads A; with A selected nothing loads,
                // but the key is still consumed.
                if (Tabs.Controls.Count > 0 && Tabs.Controls.Contains(SelectedTab))
                {
                    int selectedTabIndex = Tabs.Controls.IndexOf(SelectedTab);
                    if (selectedTabIndex > 0)
                    {
                        TabButton tBtn = (TabButton)Tabs.Controls[selectedTabIndex - 1];

                        LoadPlaylistByTabButton(tBtn, false, false);
                    }
                }
                e.SuppressKeyPress = e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (Tabs.Controls.Count > 0 && Tabs.Controls.Contains(SelectedTab))
                {
                    int selectedTabIndex = Tabs.Controls.IndexOf(SelectedTab);
                    // Right loads the next tab only when the current one is not the last. With
                    // tabs [A, B, C] and C selected, index 2 is not below Count - 1 = 2, so
                    // nothing changes.
                    if (selectedTabIndex > -1 && selectedTabIndex < Tabs.Controls.Count - 1)
                    {
                        TabButton tBtn = (TabButton)Tabs.Controls[selectedTabIndex + 1];

                        LoadPlaylistByTabButton(tBtn, false, false);
                    }
                }
                e.SuppressKeyPress = e.Handled = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Plays the selection of whichever list raised the key, so Return works in both
                // the playlist and the memory list.
                PlaySelected(selectedPlaylist);
                e.SuppressKeyPress = e.Handled = true;
            }
            else if (e.KeyCode == Keys.Add && selectedPlaylist == listBoxPlaylist)
            {
                // Only the playlist feeds the memory list. Each selected item is appended unless
                // it is the same object as the memory list's current last item (== on object
                // compares references). Pressing + twice on one item therefore adds it once, but
                // the same file can still appear at non-adjacent positions. The thumbnail is
                // loaded only if it has not been loaded yet and album_thumb.jpg exists.
                e.SuppressKeyPress = e.Handled = true;
                int count = 0;
                foreach (int i in listBoxPlaylist.SelectedIndices)
                {
                    if (listBoxMemory.Items.Count > 0 && listBoxMemory.Items[listBoxMemory.Items.Count - 1] == listBoxPlaylist.Items[i])
                        continue;
                    PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[i];

                    if (f.AlbumThumbImage == null && File.Exists(f.Directory + "\\album_thumb.jpg"))
                        f.AlbumThumbImage = GetAlbumThumbImage(f.Directory);

                    this.listBoxMemory.Items.Add(f);
                    count++;
                }
                // move selection to next item if there is one
                int firstSelectedIndex = GetFirstSelectedIndex(listBoxPlaylist);
                // When exactly one item is selected and it is not the last one, the selection
                // moves down by one so repeated + presses queue consecutive tracks. Example: with
                // item 4 of 10 selected, + adds item 4 and selects item 5.
                if (listBoxPlaylist.SelectedIndices.Count == 1 && firstSelectedIndex > -1 && firstSelectedIndex < listBoxPlaylist.Items.Count - 1)
                {
                    listBoxPlaylist.ClearSelected();
                    listBoxPlaylist.SelectedIndex = firstSelectedIndex + 1;
                }
                // count holds the number of items actually added, so it can be 0 when the only
                // candidate matched the memory list's last item.
                DoMemoryListAddEffect(count.ToString() + "file(s) / " + DateTime.Now.ToString("HH:mm:ss"));
            }
            else if (e.KeyCode == Keys.Multiply)
            {
                // The field is flipped before it is passed on, so the stored flag and the shown
                // state stay in step.
                memoryListVisible = !memoryListVisible;
                ToggleMemoryListVisibility(memoryListVisible);
                e.SuppressKeyPress = e.Handled = true;
            }
            else if (e.KeyCode == Keys.Subtract || (e.KeyCode == Keys.Tab && e.Control))
            {
                e.SuppressKeyPress = e.Handled = true;
                if (listBoxPlaylist == selectedPlaylist) //playlingvisible
                {
                    // Focus goes to whichever list did not raise the key, letting one key jump
                    // back and forth between them.
                    listBoxMemory.Select();
                }
                else
                {
                    listBoxPlaylist.Select();
                }
            }
        }

        /// <summary>
        /// Returns the index of a playlist item whose title matches val, or -1 if none does. Both
        /// sides are upper-cased, so matching ignores case. Terms shorter than 3 characters must
        /// match the start of the title; longer terms may match anywhere in it. With
        /// continueFromSelectedIndex the scan starts just after the first selected item. If nothing
        /// is found there, it rescans from 0. Example: titles [Alpha, Beta, Alps], item 0 selected,
        /// "AL" returns 2.
        /// </summary>
        private int FindString(string val, bool continueFromSelectedIndex)
        {
            val = val.ToUpper();
            // One past the first selected index. If GetFirstSelectedIndex reports
            // ListBox.NoMatches (-1), this becomes 0 and the continued scan starts at the top.
            int firstSelectedIndex = GetFirstSelectedIndex(listBoxPlaylist) + 1;

            if (val.Length < 3)
            {
                if (continueFromSelectedIndex && firstSelectedIndex < listBoxPlaylist.Items.Count)
                {
                    for (int i = firstSelectedIndex; i < listBoxPlaylist.Items.Count; i++)
                    {
                        PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[i];
                        if (f.Title.ToUpper().StartsWith(val))
                        {
                            return i;
                        }
                    }
                }

                for (int i = 0; i < listBoxPlaylist.Items.Count; i++)
                {
                    PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[i];
                    if (f.Title.ToUpper().StartsWith(val))
                    {
                        return i;
                    }
                }
            }
            else
            {
                if (continueFromSelectedIndex && firstSelectedIndex < listBoxPlaylist.Items.Count)
                {
                    for (int i = firstSelectedIndex; i < listBoxPlaylist.Items.Count; i++)
                    {
                        PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[i];
                        if (f.Title.ToUpper().IndexOf(val) > -1)
                        {
                            return i;
                        }
                    }
                }

                for (int i = 0; i < listBoxPlaylist.Items.Count; i++)
                {
                    PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[i];
                    if (f.Title.ToUpper().IndexOf(val) > -1)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private void listBoxPlaylist_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {            
            // e.X and e.Y are screen coordinates; IndexFromPoint and the thumbnail rectangle test
            // need list client coordinates.
            System.Drawing.Point point = listBoxPlaylist.PointToClient(new Point(e.X, e.Y));

            bool OverAlbumThumb = isMouseOverAlbumThumb(point);

            if (e.Data.GetDataPresent(DataFormats.Html))
            {
                if (OverAlbumThumb)
                {
                    // Captures the quoted src value of the first img tag in the HTML fragment.
                    // Only the first match is examined.
                    System.Text.RegularExpressions.Regex regex =
                        new System.Text.RegularExpressions.Regex
                    (@"<img[^>]* src=[\""|\']([^\""\']*)[\""|\'][^>]*>",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    System.Text.RegularExpressions.Match match = (regex.Match(e.Data.GetData(DataFormats.Html).ToString()));

                    if (match.Success)
                    {
                        System.Text.RegularExpressions.Capture capture = match.Groups[1].Captures[0];
                        string s = capture.Value;
                        if (s.StartsWith("http://"))
                        {
                            int index = listBoxPlaylist.IndexFromPoint(point);
                            // IndexFromPoint gives NoMatches away from any item. The Count check
                            // also covers an index beyond the current items.
                            if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                            {
                                e.Effect = DragDropEffects.None;

                                return;
                            }

                            e.Effect = DragDropEffects.Copy;

                        }
                    }
                    return;
                }
            }

            if (e.Data.GetDataPresent(DataFormats.Text))
            {

                {
                    if (OverAlbumThumb)
                    {
                        int index = listBoxPlaylist.IndexFromPoint(point);
                        if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                        {
                            e.Effect = DragDropEffects.None;

                            return;
                        }

                        string strInternetFilePath = e.Data.GetData(DataFormats.Text).ToString().ToLowerInvariant();

                        // if the file dropped onto the album art is an http link then show copy cursor
                        if (strInternetFilePath.StartsWith("http://"))
                        {
                            if (strInternetFilePath.EndsWith(".jpg") || strInternetFilePath.EndsWith(".gif") || strInternetFilePath.EndsWith(".bmp") || strInternetFilePath.EndsWith(".png"))
                            {
                                e.Effect = DragDropEffects.Copy;
                                return;
                            }
                        }
                        e.Effect = DragDropEffects.None;
                        return;
                    }


                }

            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop) && OverAlbumThumb)
            {
                string[] filenames = (string[])(e.Data.GetData(DataFormats.FileDrop));
                // Only the first dropped file is considered. filename stays empty unless its
                // lower-cased extension is in types; for example "C:\\x\\Cover.JPG" gives ".jpg"
                // and is accepted.
                string ext = Path.GetExtension(filenames[0]).ToLowerInvariant();
                string types = ".jpg;.jpeg;.gif;.png;.bmp";
                string filename = ((filenames.Length > 0) && (types.Split(';').Contains(ext))) ? filenames[0] : "";

                if (!string.IsNullOrEmpty(filename))
                {
                    int index = listBoxPlaylist.IndexFromPoint(point);
                    if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }
            else
            {
                // Text that is not over a thumbnail gets All, which the drop handler turns into
                // writing the text to a .txt file beside the item.
                if (!OverAlbumThumb && e.Data.GetDataPresent(DataFormats.Text))
                {

                    e.Effect = DragDropEffects.All;
                    return;
                }

                e.Effect = DragDropEffects.None;
            }

        }

        /// <summary>
        /// Mirrors the DragOver branches. The first three handle an image dropped on a thumbnail.
        /// Each branch gets the image, either downloaded to a temporary path or read from a local
        /// file. It then picks the target size from the browse method and replaces album_thumb.jpg
        /// in the item's directory with a JPEG thumbnail. Finally it pushes the selection data to
        /// the tab button and reloads the list so the new image is drawn. The last branch stores
        /// dropped text in a .txt file.
        /// </summary>
        private void listBoxPlaylist_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {

            System.Drawing.Point point = listBoxPlaylist.PointToClient(new Point(e.X, e.Y));
            bool OverAlbumThumb = isMouseOverAlbumThumb(point);

            if (e.Data.GetDataPresent(DataFormats.Html) && OverAlbumThumb)
            {
                System.Text.RegularExpressions.Regex regex =
                    new System.Text.RegularExpressions.Regex
                (@"<img[^>]* src=[\""|\']([^\""\']*)[\""|\'][^>]*>",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.Match match = (regex.Match(e.Data.GetData(DataFormats.Html).ToString()));

                if (match.Success)
                {
                    System.Text.RegularExpressions.Capture capture = match.Groups[1].Captures[0];
                    string s = capture.Value;
                    if (s.StartsWith("http://"))
                    {
                        int index = listBoxPlaylist.IndexFromPoint(point);
                        if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                        {
                            return;
                        }

                        try
                        {
                            // Downloads the URL to a temporary file that Image.FromFile then
                            // loads. A download or decode failure ends in the catch below, and the
                            // existing thumbnail is left untouched.
                            string temp = WebHelperBL.DownloadFileToTemporaryPath(s);
                            PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[index];
                            string possibleAlbumThumbFilePath = Path.Combine(f.Directory, "album_thumb.jpg");


                            int imw;
                            int imh;
                            // The thumbnail size follows the same per-browse-method sizes used by
                            // isMouseOverAlbumThumb and MeasureItem. TV uses a TVImageSize square,
                            // Movie uses MovieImageSizeW by MovieImageSizeH, and anything else
                            // uses an ImageSize square.
                            if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV)
                            {
                                imw = TVImageSize;
                                imh = TVImageSize;
                            }
                            else if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie)
                            {
                                imw = MovieImageSizeW;
                                imh = MovieImageSizeH;
                            }
                            else
                            {
                                imw = ImageSize;
                                imh = ImageSize;
                            }
                            // Both images are disposed by the using blocks. An existing
                            // album_thumb.jpg is deleted and the new one is written as JPEG,
                            // whatever the source format.
                            using (Image droppedImage = Image.FromFile(temp))
                            using (Bitmap thumbnail = DrawingBL.GetThumbnailImage(droppedImage, imw, imh, false))
                            {
                                if (File.Exists(possibleAlbumThumbFilePath))
                                    File.Delete(possibleAlbumThumbFilePath);
                                thumbnail.Save(possibleAlbumThumbFilePath, ImageFormat.Jpeg);
                            }
                            // The selection state goes to the selected tab button before
                            // ReloadSelectedList rebuilds the list. Every drop branch in this
                            // handler uses this order.
                            CopyListBoxSelectionDataToSelectedTabButton();
                            ReloadSelectedList(true, true);

                        }
                        catch (Exception ex)
                        {
                        }




                    }
                }
                return;
            }
            else if (e.Data.GetDataPresent(DataFormats.Text) && OverAlbumThumb)
            {
                int index = listBoxPlaylist.IndexFromPoint(point);
                if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                {
                    return;
                }

                try
                {
                    string strInternetFilePath = e.Data.GetData(DataFormats.Text).ToString();
                    string lowerInternetFilePath = strInternetFilePath.ToLowerInvariant();
                    // Effect is reset here and set to Copy only for a qualifying image link. The
                    // check that follows uses it as a flag to decide whether to download.
                    e.Effect = DragDropEffects.None;

                    // if the file dropped onto the album art is an http link then show copy cursor
                    if (lowerInternetFilePath.StartsWith("http://"))
                    {
                        if (lowerInternetFilePath.EndsWith(".jpg") || lowerInternetFilePath.EndsWith(".gif") || lowerInternetFilePath.EndsWith(".bmp") || lowerInternetFilePath.EndsWith(".png"))
                        {

                            e.Effect = DragDropEffects.Copy;


                        }
                    }
                    if (e.Effect != DragDropEffects.Copy)
                        return;

                    // The original-case URL is downloaded; the lower-cased copy was only for the
                    // scheme and extension tests.
                    string temp = WebHelperBL.DownloadFileToTemporaryPath(strInternetFilePath);
                    PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[index];
                    string possibleAlbumThumbFilePath = Path.Combine(f.Directory, "album_thumb.jpg");



                    int imw;
                    int imh;
                    if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV)
                    {
                        imw = TVImageSize;
                        imh = TVImageSize;
                    }
                    else if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie)
                    {
                        imw = MovieImageSizeW;
                        imh = MovieImageSizeH;
                    }
                    else
                    {
                        imw = ImageSize;
                        imh = ImageSize;
                    }
                    using (Image droppedImage = Image.FromFile(temp))
                    using (Bitmap thumbnail = DrawingBL.GetThumbnailImage(droppedImage, imw, imh, false))
                    {
                        if (File.Exists(possibleAlbumThumbFilePath))
                            File.Delete(possibleAlbumThumbFilePath);
                        thumbnail.Save(possibleAlbumThumbFilePath, ImageFormat.Jpeg);
                    }
                    CopyListBoxSelectionDataToSelectedTabButton();
                    ReloadSelectedList(true, true);

                }
                catch (Exception ex)
                {
                }


            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop) && OverAlbumThumb)
            {
                string[] filenames = (string[])(e.Data.GetData(DataFormats.FileDrop));
                string ext = Path.GetExtension(filenames[0]).ToLowerInvariant();
                string types = ".jpg;.jpeg;.gif;.png;.bmp";
                string filename = ((filenames.Length > 0) && (types.Split(';').Contains(ext))) ? filenames[0] : "";

                // Besides the extension check, the drag source must allow Copy.
                if (!string.IsNullOrEmpty(filename) && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    int index = listBoxPlaylist.IndexFromPoint(point);
                    if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                    {
                        return;
                    }
                    PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[index];
                    string possibleAlbumThumbFilePath = Path.Combine(f.Directory, "album_thumb.jpg");


                    int imw;
                    int imh;
                    if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV)
                    {
                        imw = TVImageSize;
                        imh = TVImageSize;
                    }
                    else if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie)
                    {
                        imw = MovieImageSizeW;
                        imh = MovieImageSizeH;
                    }
                    else
                    {
                        imw = ImageSize;
                        imh = ImageSize;
                    }
                    try
                    {
                        // A local image is read directly from its own path, without a temporary
                        // copy.
                        using (Image droppedImage = Image.FromFile(filename))
                        using (Bitmap thumbnail = DrawingBL.GetThumbnailImage(droppedImage, imw, imh, false))
                        {
                            if (File.Exists(possibleAlbumThumbFilePath))
                                File.Delete(possibleAlbumThumbFilePath);
                            thumbnail.Save(possibleAlbumThumbFilePath, ImageFormat.Jpeg);
                        }
                        CopyListBoxSelectionDataToSelectedTabButton();
                        ReloadSelectedList(true, true);
                    }
                    catch (Exception ex)
                    {
                    }

                }
            }
            else if (!OverAlbumThumb && e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.Html))
            {
                if (e.Data.GetDataPresent(DataFormats.Text))
                {
                    try
                    {
                        int index = listBoxPlaylist.IndexFromPoint(point);
                        if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
                        {
                            return;
                        }
                        PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[index];
                        // The info file sits beside the media file with the same base name;
                        // "D:\\Music\\A\\01 Song.mp3" gives "D:\\Music\\A\\01 Song.txt".
                        string possibleAlbumArtistMBIDFilePath = f.Directory + "\\" + Path.GetFileNameWithoutExtension(f.Path) + ".txt";

                        if (File.Exists(possibleAlbumArtistMBIDFilePath))
                        {
                            // Asks before replacing an existing info file. Any answer but Yes
                            // leaves it as it is and ends the drop.
                            if (MessageBox.Show("File info already exists. Do you want to overwrite?", "QPlayer", MessageBoxButtons.YesNo) != DialogResult.Yes)
                                return;
                            File.Delete(possibleAlbumArtistMBIDFilePath);
                        }
                        // Writes the dropped text as UTF-8 followed by a line break, replacing the
                        // file's contents.
                        using (StreamWriter sw = new StreamWriter(possibleAlbumArtistMBIDFilePath, false, Encoding.UTF8))
                        {
                            sw.WriteLine(e.Data.GetData(DataFormats.Text));
                        }
                        CopyListBoxSelectionDataToSelectedTabButton();
                        ReloadSelectedList(true, true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: " + ex.ToString(), "QPlayer");
                    }
                }
            }
        }

        /// <summary>
        /// True only when the point lies inside the thumbnail area of the item under it. Only items
        /// flagged FirstAlbumFile carry a thumbnail, so every other item returns false. The area
        /// starts ImageMargin in from the item's top-left corner and is sized by browse method. The
        /// comparisons are strict, so edge pixels do not count. Example: item rectangle at (0,
        /// 100), ImageMargin 4 and ImageSize 64 give a test area with X between 4 and 68 and Y
        /// between 104 and 168; a point at (10, 110) is inside, while one at (4, 110) is not.
        /// </summary>
        private bool isMouseOverAlbumThumb(System.Drawing.Point location)
        {
            int index = listBoxPlaylist.IndexFromPoint(location);
            if ((index == ListBox.NoMatches) || (listBoxPlaylist.Items.Count <= index))
            {
                return false;
            }

            PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[index];
            if (f.FirstAlbumFile)
            {
                System.Drawing.Rectangle rec = listBoxPlaylist.GetItemRectangle(index);
                Rectangle AlbumImageRect;

                if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV)
                {
                    AlbumImageRect = new System.Drawing.Rectangle(rec.Left + ImageMargin, rec.Y + ImageMargin, TVImageSize, TVImageSize);
                }
                else if (SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie)
                {
                    AlbumImageRect = new System.Drawing.Rectangle(rec.Left + ImageMargin, rec.Y + ImageMargin, MovieImageSizeW, MovieImageSizeH);
                }
                else
                {
                    AlbumImageRect = new System.Drawing.Rectangle(rec.Left + ImageMargin, rec.Y + ImageMargin, ImageSize, ImageSize);
                }

                if ((AlbumImageRect.Left < location.X) && (AlbumImageRect.Top < location.Y) && (AlbumImageRect.Bottom > location.Y) && (AlbumImageRect.Right > location.X))
                {
                    return true;
                }

            }
            return false;
        }

        private void playListButtonMemoryListClear_DragDrop(object sender, DragEventArgs e)
        {
            // Dragging memory-list data onto the clear button removes items through the same
            // handler as the remove menu item. Other data is ignored.
            if (this.memoryListBoxDragAndDropFilter.IsDragAndDropDataMatch(e.Data))
            {
                this.menuItemRemoveFileFromPlaylist_Click(sender, e);
            }
        }

        private void playListButtonMemoryListClear_DragOver(object sender, DragEventArgs e)
        {
            // Copy is shown only for data the memory-list filter recognises, matching what the
            // drop handler accepts.
            e.Effect = memoryListBoxDragAndDropFilter.IsDragAndDropDataMatch(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        #region Memory list methods

        

        private void listBoxMemory_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // The cursor effect for the memory list is decided by ClipboardHelper.
            ClipboardHelper.SetDragOverDragEventArgs(e);
        }

        /// <summary>
        /// Accepts only FileDrop data. Data that matches the memory-list filter is treated as a
        /// drag of the list's own items and reorders them. Other file drops are added when Copy or
        /// Move is allowed. Each .m3u is expanded and added as soon as it is met, and the remaining
        /// files are added together afterwards, so playlist contents come before loose files.
        /// Exceptions are logged, not shown.
        /// </summary>
        private void listBoxMemory_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                    return;

                if (this.memoryListBoxDragAndDropFilter.IsDragAndDropDataMatch(e.Data))
                {
                    Point p = this.listBoxMemory.PointToClient(new Point(e.X, e.Y));

                    // May equal Items.Count, meaning the drop goes after the last item.
                    int dropIndex = GetSelectedIndexByClientPoint(p);

                    if (this.listBoxMemory.Items.Count > 0)
                    {
                        int firstSelectedIndex = GetFirstSelectedIndex(this.listBoxMemory);

                        if(firstSelectedIndex == ListBox.NoMatches)
                            return;

                        // Indices are sorted ascending. Items are captured by their original index
                        // before any move, so the shifting positions during the loop cannot change
                        // which objects are moved.
                        int[] indicies = (this.listBoxMemory.SelectedIndices.Count > 0 ? this.listBoxMemory.SelectedIndices.OfType<int>().ToArray<int>() : new int[] { firstSelectedIndex });
                        Array.Sort<int>(indicies);

                        Dictionary<int, object> itemDictionary = new Dictionary<int, object>();

                        for (int i = 0; i < indicies.Length; i++)
                        {
                            itemDictionary.Add(indicies[i], this.listBoxMemory.Items[indicies[i]]);
                        }

                        // Works from the last selected item to the first, removing each and
                        // inserting it at dropIndex, so the block keeps its original order. A
                        // moved item that sat above the drop point shifts the slot up by one when
                        // removed, hence the decrement. Example: [A, B, C, D, E] with B and C
                        // selected, dropped at 4. C gives 3 and [A, B, D, C, E]. Then B gives 2
                        // and [A, D, B, C, E].
                        for (int x = indicies.Length; x > 0; x--)
                        {
                            int i = indicies[x - 1];

                            if (i < dropIndex)
                            {
                                if (dropIndex > 0)
                                    dropIndex--;
                            }

                            //Remove the list item that was selected for the drag
                            this.listBoxMemory.Items.Remove(itemDictionary[i]);
                            //Insert the item at the mouse position.
                            this.listBoxMemory.Items.Insert(dropIndex, itemDictionary[i]);
                        }

                        itemDictionary.Clear();
                    }

                }
                else if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy || (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    string[] filenames = (string[])(e.Data.GetData(DataFormats.FileDrop));

                    List<string> filesFirst = new List<string>();
                    string[] files2;
                    foreach (string s in filenames)
                    {
                        if (s.ToUpper().EndsWith(".M3U"))
                        {
                            files2 = Common.ReadPlaylistFilesFromM3U(s);
                            if (files2.Length > 0)
                                SendFilesToMemoryList(files2);
                        }
                        else
                        {
                            filesFirst.Add(s);
                        }
                    }
                    if (filesFirst.Count > 0)
                        SendFilesToMemoryList(filesFirst.ToArray());
                }


            }
            catch (Exception ex)
            {
                Logging.Log(ex.ToString());
            }
        }


        /// <summary>
        /// Turns a client point into an insertion index for the memory list. A negative hit becomes
        /// 0, the top. A point on the last item but below its rectangle's bottom becomes
        /// Items.Count, which appends. The result never exceeds Items.Count. Example: with 5 items,
        /// a point under item 4's rectangle gives 5.
        /// </summary>
        private int GetSelectedIndexByClientPoint(System.Drawing.Point sp)
        {
            int index = this.listBoxMemory.IndexFromPoint(sp);

            if (index < 0)
            {
                index = 0;
            }
            else if (index == this.listBoxMemory.Items.Count - 1)
            {
                if (this.listBoxMemory.GetItemRectangle(this.listBoxMemory.Items.Count - 1).Bottom < sp.Y)
                {
                    index = this.listBoxMemory.Items.Count;
                }
            }

            if (index > this.listBoxMemory.Items.Count)
            {
                index = this.listBoxMemory.Items.Count;
            }

            return index;
        }


        /// <summary>
        /// Adds each path to the memory list. A local or share path to an existing file is added
        /// with its thumbnail if album_thumb.jpg exists. An existing directory adds every playable
        /// file found below it. A local path that is neither is skipped. Paths that are not local
        /// or share paths are added without any existence or thumbnail check. The number added is
        /// reported at the end.
        /// </summary>
        private void SendFilesToMemoryList(string[] files)
        {

            int countAdded = 0;
            foreach (string filename1 in files)
            {

                if (Common.IsLocalFileOrShare(filename1))
                {
                    if (File.Exists(filename1))
                    {
                        PlaylistFile f = new PlaylistFile(filename1, Common.GetPlaylistRootFolderForFile(filename1));

                        if (File.Exists(f.Directory + "\\album_thumb.jpg"))
                            f.AlbumThumbImage = GetAlbumThumbImage(f.Directory);

                        listBoxMemory.Items.Add(f);
                        countAdded++;
                    }
                    else if (Directory.Exists(filename1))
                    {
                        try
                        {
                            // If listing or reading a folder fails on access or I/O, the error is
                            // logged. Files already added from that folder stay, and the remaining
                            // paths are still processed.
                            string[] files2 = PlaylistUpdateThread.GetFiles(filename1, "*.*");
                            foreach (string filename2 in files2)
                            {
                                if (Common.IsPlayableFiletype(filename2))
                                {
                                    PlaylistFile f = new PlaylistFile(filename2, Common.GetPlaylistRootFolderForFile(filename2));

                                    if (File.Exists(f.Directory + "\\album_thumb.jpg"))
                                        f.AlbumThumbImage = GetAlbumThumbImage(f.Directory);

                                    listBoxMemory.Items.Add(f);
                                    countAdded++;
                                }
                            }
                        }
                        catch (UnauthorizedAccessException uaEx)
                        {
                            Logging.Log(uaEx.ToString());
                        }
                        catch (IOException ioEx)
                        {
                            Logging.Log(ioEx.ToString());
                        }
                    }
                }
                else
                {
                    PlaylistFile f = new PlaylistFile(filename1, Common.GetPlaylistRootFolderForFile(filename1));
                    listBoxMemory.Items.Add(f);
                    countAdded++;
                }
            }
            DoMemoryListAddEffect(countAdded.ToString() + "file(s) / " + DateTime.Now.ToString("HH:mm:ss"));
        }

        private void listBoxPlaylist_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Nothing happens when the playlist has no selection.
            int firstSelectedIndex = GetFirstSelectedIndex(listBoxPlaylist);

            if (firstSelectedIndex == ListBox.NoMatches)
                return;

            // Clearing the memory list's selection keeps only one list selected at a time. This is
            // skipped while the search box has focus so that typing a search is not interrupted by
            // focus moving to the list. The memory list's own SelectedIndexChanged handler returns
            // early when it has no selection.
            if (!(textBoxSearch.Focused))
            {
                listBoxMemory.ClearSelected();
                listBoxPlaylist.Focus();
            }

            try
            {
                PlaylistFile f = GetFirstSelectedPlaylistFile(listBoxPlaylist);
                if (f != null)
                {
                    // Shows the first selected file in the preview area and passes its path and
                    // object to the player when one exists. A NullReferenceException along the way
                    // is logged, not raised.
                    LoadFilePreviewInfo(f);
                    if (player1 != null)
                    {
                        player1.SetSelectedFileInfo(f.Path, f);
                    }
                }
            }
            catch (System.NullReferenceException nEx)
            {
                Logging.Log(nEx.ToString());
            }
        }

        private void listBoxMemory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int firstSelectedIndex = GetFirstSelectedIndex(listBoxMemory);

            if (firstSelectedIndex == ListBox.NoMatches)
                return;

            // Mirror of the playlist handler, except that the memory list always clears the
            // playlist's selection and takes focus, with no search-box exception.
            listBoxPlaylist.ClearSelected();
            listBoxMemory.Focus();

            try
            {
                PlaylistFile f = GetFirstSelectedPlaylistFile(listBoxMemory);

                if (f != null)
                {
                    LoadFilePreviewInfo(f);
                    if (player1 != null)
                    {
                        player1.SetSelectedFileInfo(f.Path, f);
                    }
                }
            }
            catch (System.NullReferenceException nEx)
            {
                Logging.Log(nEx.ToString());
            }


        }

        private void listBoxPlaylist_MouseEnter(object sender, System.EventArgs e)
        {
            // Hovering gives the list keyboard focus unless it already has it or one of the text
            // boxes is in use, so typing in them is not interrupted.
            if (!(this.textBoxMemoryListKeyword.Focused || this.listBoxPlaylist.Focused || this.textBoxSearch.Focused))
            { this.listBoxPlaylist.Focus(); }
        }

        private void listBoxMemory_MouseEnter(object sender, System.EventArgs e)
        {
            if (!(this.textBoxMemoryListKeyword.Focused || this.listBoxMemory.Focused || this.textBoxSearch.Focused))
            { this.listBoxMemory.Focus(); }
        }

        #endregion "Memory list methods"
        #region Cut and Paste

        private void menuItemFileCut_Click(object sender, System.EventArgs e)
        {
            // Cut passes true and Copy passes false to the same helper. GetSelectedFiles can
            // return null when nothing is selected in list mode.
            ClipboardHelper.CopyFilesToClipboard(true, GetSelectedFiles());
        }

        private void menuItemFileCopy_Click(object sender, System.EventArgs e)
        {
            ClipboardHelper.CopyFilesToClipboard(false, GetSelectedFiles());
        }

        /// <summary>
        /// In any list browse method it returns the paths of the selected items of the list box
        /// that GetListBox gives for normalPlaylist, or null when none are selected. In Tree mode
        /// it returns the selected folder's path, or an empty array when no folder is selected.
        /// </summary>
        private string[] GetSelectedFiles()
        {
            if (SelectedTab.playlistData.BrowseMethod != PlaylistData.BROWSEMETHOD.Tree)
            {
                ListBox LstBox = GetListBox(this.normalPlaylist);

                if (LstBox.SelectedItems.Count == 0)
                    return null;
                else
                {
                    string[] sFiles = new string[LstBox.SelectedItems.Count];
                    int i = 0;
                    foreach (int sIdx in LstBox.SelectedIndices)
                    {
                        sFiles[i++] = GetPlaylistFile(LstBox, sIdx).Path;
                    }

                    return sFiles;
                }
            }
            else
            {
                qTreeView.FolderItem fi = qTreeView1.GetSelectedFolderItem();

                if (fi != null)
                    return new string[] { fi.Path };
                else
                    return new string[] { };
            }
        }

        private void menuItemFilePaste_Click(object sender, System.EventArgs e)
        {
            // Only file-list clipboard data is used. Each path is added to the memory list as is,
            // with no existence check and no folder expansion, unlike SendFilesToMemoryList.
            // ListBoxItemsChanged runs once after all are added.
            IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
            if (!data.GetDataPresent(DataFormats.FileDrop))
                return;
            string[] filenames = (string[])(data.GetData(DataFormats.FileDrop));
            foreach (string filename in filenames)
            {
                PlaylistFile f = new PlaylistFile(filename, Common.GetPlaylistRootFolderForFile(filename));
                if (File.Exists(f.Directory + "\\album_thumb.jpg"))
                    f.AlbumThumbImage = GetAlbumThumbImage(f.Directory);

                listBoxMemory.Items.Add(f);
            }

            ListBoxItemsChanged();
        }

        #endregion
        #endregion
        #endregion

        private void splitContainer1_Paint(object sender, PaintEventArgs e)
        {
            // Paints the vertical splitter between the lists. It clears the splitter with the
            // background colour, draws dotted lines down both edges, and writes the " ::
            // MemoryList :: " label vertically 25 pixels below the top. The pen and format are
            // disposed at the end.
            Pen dpen = new Pen(PlaylistSeparatorLineColor);
            dpen.DashStyle = DashStyle.Dot;

            e.Graphics.Clear(PlaylistBackColor);
            e.Graphics.DrawLine(dpen, this.splitContainer1.SplitterRectangle.Right - 1, this.splitContainer1.SplitterRectangle.Top + 1, this.splitContainer1.SplitterRectangle.Right - 1, this.splitContainer1.SplitterRectangle.Bottom);
            e.Graphics.DrawLine(dpen, this.splitContainer1.SplitterRectangle.Left, this.splitContainer1.SplitterRectangle.Top + 1, this.splitContainer1.SplitterRectangle.Left, this.splitContainer1.SplitterRectangle.Bottom);
            StringFormat frmt = new StringFormat();
            frmt.FormatFlags = StringFormatFlags.DirectionVertical;
            using (SolidBrush textBrush = new System.Drawing.SolidBrush(this.splitContainer1.ForeColor))
                e.Graphics.DrawString(" :: MemoryList :: ", this.splitContainer1.Font, textBrush, this.splitContainer1.SplitterRectangle.Left - 1, this.splitContainer1.SplitterRectangle.Top + 25, frmt);
            frmt.Dispose();
            dpen.Dispose();
        }

        private void splitContainer1_MouseUp(object sender, MouseEventArgs e)
        {
            // After a splitter drag, focus goes back to the playlist so the keyboard handlers keep
            // working.
            this.listBoxPlaylist.Focus();
        }

        private void splitContainer1_SizeChanged(object sender, EventArgs e)
        {
            // Forces a full repaint so the splitter lines and label are redrawn at the new size.
            this.splitContainer1.Refresh();
        }

        private void splitContainer2_Paint(object sender, PaintEventArgs e)
        {
            // Paints the horizontal splitter above the info area with dotted lines along its top
            // and bottom edges and the " :: Info :: " label. The label brush is a field and is not
            // disposed here.
            Pen dpen = new Pen(PlaylistSeparatorLineColor);
            dpen.DashStyle = DashStyle.Dot;

            e.Graphics.Clear(PlaylistBackColor);

            e.Graphics.DrawLine(dpen, this.splitContainer2.SplitterRectangle.Left + 1, this.splitContainer2.SplitterRectangle.Top, this.splitContainer2.SplitterRectangle.Right - 1, this.splitContainer2.SplitterRectangle.Top);
            e.Graphics.DrawLine(dpen, this.splitContainer2.SplitterRectangle.Left + 1, this.splitContainer2.SplitterRectangle.Bottom - 1, this.splitContainer2.SplitterRectangle.Right - 1, this.splitContainer2.SplitterRectangle.Bottom - 1);

            StringFormat frmt = new StringFormat();

            e.Graphics.DrawString(" :: Info :: ", this.splitContainer2.Font, this.playlistSecondaryForeColorBrush, this.splitContainer2.SplitterRectangle.Left + 2, this.splitContainer2.SplitterRectangle.Top, frmt);
            frmt.Dispose();
            dpen.Dispose();
        }

        private void splitContainer2_MouseUp(object sender, MouseEventArgs e)
        {
            this.listBoxPlaylist.Focus();
        }

        private void splitContainer2_SizeChanged(object sender, EventArgs e)
        {
            this.splitContainer2.Refresh();
        }

        /// <summary>
        /// Gives owner-drawn playlist items their heights. The first file of an album reserves room
        /// for its thumbnail plus a text line, and every other item gets one text line. The browse
        /// method is cached in lastBrowseMethod and looked up again only when an item's RootFolder
        /// differs from lastRootFolder and a tab button exists for it. Example in Movie mode, with
        /// MovieImageSizeH 150, ImageMargin 4 and font height 13: (150 + 4) + 15 + 1 = 170 for a
        /// first file, 14 for the rest.
        /// </summary>
        private void listBoxPlaylist_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            PlaylistFile f = (PlaylistFile)listBoxPlaylist.Items[e.Index];

            if (lastRootFolder != f.RootFolder && GetTabButtonByFolder(f.RootFolder) != null) // Mono measures again the items of a removed playlist
            {
                lastBrowseMethod = GetTabButtonByFolder(f.RootFolder).playlistData.BrowseMethod;
                lastRootFolder = f.RootFolder;
            }

            if (lastBrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_Movie)
            {
                if (f.FirstAlbumFile)
                    e.ItemHeight = (MovieImageSizeH + ImageMargin) + (listBoxPlaylist.Font.Height + 2) + 1;
                else
                    e.ItemHeight = listBoxPlaylist.Font.Height + 1;
            }
            else if (lastBrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.ListBox_TV)
            {
                // TV items add 5 below the text for a first file, and other items get exactly one
                // font height with no extra pixel.
                if (f.FirstAlbumFile)
                    e.ItemHeight = TVImageSize + ImageMargin + (listBoxPlaylist.Font.Height) + 5;
                else
                    e.ItemHeight = listBoxPlaylist.Font.Height;
            }
            else
                e.ItemHeight = (f.FirstAlbumFile) ? ImageSize + ImageMargin + listBoxPlaylist.Font.Height + 2 + 1 : listBoxPlaylist.Font.Height + 1;
        }
    }
}
