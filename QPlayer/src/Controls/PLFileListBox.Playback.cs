/*
 * Part of the playlist control that fills the main list box with a playlist, picks and plays the
 * next file, applies colours and font sizes, and builds the context menu. Both playback and
 * next-file selection check the memory list first and use it when it has a selected item;
 * otherwise they use the playlist. Choosing the next file always moves the list box selection, and
 * playback reads the file from that new selection. Shuffle keeps a pool of not-yet-drawn indexes
 * per list box in shuffledListBoxIndexes; loading a new data source empties the pool and drawing
 * refills it. playlistDataSourceKeys and playlistDataSourceCache are parallel lists, and
 * ShowSettings removes entries from both at the same index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WelsaRio.Properties;
using System.Linq;
using QPlayer;
using WelsaRio;
using System.Diagnostics;
using System.Xml.Linq;
using System.Runtime.CompilerServices;

namespace WelsaRio
{
    public partial class PLFileListBox : UserControl
    {
        #region Private methods: playlistdata settings related

        /// <summary>
        /// Replaces the playlist list box's contents, then restores a selection. Calls from another
        /// thread are re-posted to the UI thread. The list is hidden, disabled and layout-suspended
        /// while the data source is swapped, and all three are undone in reverse order at the end.
        /// keyword must not be null, because it is compared with Equals before any null check.
        /// </summary>
        private void SetPlaylistDataSource(List<PlaylistFile> dataSource, string keyword, bool tryToKeepPosition)
        {
            if (this.listBoxPlaylist.InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, so
                // nothing below runs on the calling thread.
                this.listBoxPlaylist.BeginInvoke(new SetPlaylistDataSourceDelegate(this.SetPlaylistDataSource), new object[] { dataSource, keyword, tryToKeepPosition });
                return;
            }
            this.listBoxPlaylist.Visible = false;
            this.listBoxPlaylist.Enabled = false;
            this.listBoxPlaylist.SuspendLayout();
            // Runs before DataSource is replaced, so anything it reads from the list box still
            // reflects the previous contents.
            this.CopyListBoxSelectionDataToSelectedTabButton();
            this.listBoxPlaylist.DataSource = dataSource;
            // The list box Tag carries the folder of the tab whose data is now shown.
            this.listBoxPlaylist.Tag = this.SelectedTab.playlistData.Folder;
            if (!this.shuffledListBoxIndexes.ContainsKey(this.listBoxPlaylist))
            {
                this.shuffledListBoxIndexes.Add(this.listBoxPlaylist, new List<int>());
            }
            // The shuffle pool is emptied so the next shuffle draw rebuilds it from the new list's
            // indexes instead of drawing indexes from the old list.
            this.shuffledListBoxIndexes[this.listBoxPlaylist].Clear();
            // "[Enter keyword...]" is treated like an empty keyword, so the position-restoring
            // branch runs instead.
            if ((keyword != string.Empty) && !keyword.Equals("[Enter keyword...]"))
            {
                // Only the title is upper-cased, so keyword must already be upper case to match
                // letters. For example, "AB" matches the title "Abba" because "ABBA" starts with
                // "AB", but "ab" matches nothing. FindIndex returns the first match, or -1, which
                // leaves the selection untouched.
                int selectIndex = dataSource.FindIndex((PlaylistFile find) => find.Title.ToUpper().StartsWith(keyword));
                if (selectIndex > -1)
                {
                    this.listBoxPlaylist.ClearSelected();
                    this.listBoxPlaylist.SelectedIndex = selectIndex;
                }
            }
            else if (tryToKeepPosition)
            {
                // With no usable keyword, the selected index and top index saved in the tab's
                // playlist data are reapplied.
                UIHelper.TryToSetListBoxFirstVisibledAndSelectedIndex(this.listBoxPlaylist, this.SelectedTab.playlistData.LastSelectedIndex, this.SelectedTab.playlistData.LastFirstVisibleIndex);
            }
            this.listBoxPlaylist.ResumeLayout();
            this.listBoxPlaylist.Enabled = true;
            this.listBoxPlaylist.Visible = true;
            // The memory list selection is cleared only when the playlist has items, so the
            // playlist becomes the list that PlayNext and PlaySelected act on; they check the
            // memory list selection first.
            if (this.listBoxPlaylist.Items.Count > 0)
            {
                this.listBoxMemory.ClearSelected();
                this.listBoxPlaylist.Focus();
            }
        }

        /// <summary>
        /// Shows the tab's refresh image. From a non-UI thread it posts ShowRefreshImage with
        /// visible set to true to the button's thread.
        /// </summary>
        private void ShowRefreshInvoke(TabButton tb)
        {
            if (tb.InvokeRequired)
            {
                tb.BeginInvoke(new ShowRefreshImageDelegate(ShowRefreshImage), new object[] { tb, true });
            }
            else
            {
                tb.ShowRefreshImage();
            }
        }

        /// <summary>
        /// Hiding clears both the refresh image and the not-exists image, while showing only adds
        /// the refresh image.
        /// </summary>
        private void ShowRefreshImage(TabButton tb, bool visible)
        {
            if (visible)
            {
                tb.ShowRefreshImage();
            }
            else
            {
                tb.HideRefreshImage();
                tb.HideNotExistsImage();
            }
        }

        /// <summary>
        /// Shows or hides only the not-exists image on the tab button; the refresh image is left as
        /// it is.
        /// </summary>
        private void ShowNotExistsImage(TabButton tb, bool visible)
        {
            if (visible)
            {
                tb.ShowNotExistsImage();
            }
            else
            {
                tb.HideNotExistsImage();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// While the player is playing, the player's own current file name is passed back to
        /// BAPlay; otherwise the selection in the lists or tree view is played.
        /// </summary>
        internal void Play()
        {
            if (this.player1.IsPlaying)
            {
                this.player1.BAPlay(this.player1.filename);
            }
            else
            {
                this.PlaySelected();
            }
        }

        /// <summary>
        /// Picks the list to advance: the memory list when it has items and a selection, then the
        /// playlist when it has a selection. If neither applies, playback is stopped when something
        /// is playing.
        /// </summary>
        internal void PlayNext(ShuffleType shuffleType, bool rmbClick)
        {
            if ((this.listBoxMemory.Items.Count > 0) && (this.GetFirstSelectedIndex(this.listBoxMemory) > -1))
            {
                this.PlayNext(this.listBoxMemory, shuffleType, rmbClick);
            }
            else if (this.GetFirstSelectedIndex(this.listBoxPlaylist) > -1)
            {
                this.PlayNext(this.listBoxPlaylist, shuffleType, rmbClick);
            }
            else if (this.player1.IsPlaying)
            {
                this.player1.BAStop();
            }
        }

        /// <summary>
        /// GetNextId moves the selection even when nothing is playing. In that case nothing starts;
        /// a file chosen from the playlist is only recorded in the player's previous-file history,
        /// and a file from the memory list is not recorded at all.
        /// </summary>
        private void PlayNext(ListBox lb, ShuffleType shuffleType, bool rmbClick)
        {
            PlaylistFile next = this.GetNextId(lb, shuffleType, rmbClick);
            if (next == null)
            {
                if (this.player1.IsPlaying)
                {
                    this.player1.BAStop();
                }
            }
            else if (this.player1.IsPlaying)
            {
                // .m3u entries stop playback here instead of being expanded, unlike PlaySelected,
                // which loads an .m3u into the memory list.
                if (!next.Path.ToLowerInvariant().EndsWith(".m3u") && Common.IsPlayableFiletype(next.Path))
                {
                    this.player1.BAPlay(next, true);
                }
                else
                {
                    this.player1.BAStop();
                }
            }
            else if (lb != this.listBoxMemory)
            {
                this.player1.AddToPrevHistory(next.Path, next.RootFolder, next.ListBoxIndex, next.Title);
            }
        }

        /// <summary>
        /// Uses the same list priority as PlayNext but starts no playback. It still moves the
        /// selection, and in remove-played mode it removes the chosen item from the memory list. An
        /// IndexOutOfRangeException raised while choosing is turned into null.
        /// </summary>
        internal PlaylistFile GetNextFile(ShuffleType shuffleType, bool rmbClick)
        {
            try
            {
                if ((this.listBoxMemory.Items.Count > 0) && (this.GetFirstSelectedIndex(this.listBoxMemory) > -1))
                {
                    return this.GetNextId(this.listBoxMemory, shuffleType, rmbClick);
                }
                if (this.GetFirstSelectedIndex(this.listBoxPlaylist) > -1)
                {
                    return this.GetNextId(this.listBoxPlaylist, shuffleType, rmbClick);
                }
                return null;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>
        /// Central next-file chooser. It computes one index by one of three rules, makes that index
        /// the only selection, scrolls the playlist's album into view, and returns the file at that
        /// index. It returns null when the list is empty or the index is out of range. In
        /// remove-played mode it also takes the returned item out of the memory list.
        /// </summary>
        private PlaylistFile GetNextId(ListBox lb, ShuffleType shuffleType, bool rmbClick)
        {
            // Remove-played mode applies only to the memory list, and only while its remove-played
            // button is visible.
            bool removePlayed = this.playListButtonMemorylistRemovePlayed.Visible && (lb == this.listBoxMemory);
            // 0 is the fallback. With an empty list it fails the range check below and the method
            // returns null.
            int nextIndex = 0;
            // A right-button request stays within the current album. The helper never returns -1
            // in the shown code, so its result is always used.
            if ((rmbClick && (this.GetFirstSelectedIndex(lb) > -1)) && (lb.Items.Count > 0))
            {
                int nextFileFromSameAlbum = this.GetNextFileFromSameAlbum(lb);
                if (nextFileFromSameAlbum > -1)
                {
                    nextIndex = nextFileFromSameAlbum;
                }
            }
            else if (lb.Items.Count > 0)
            {
                if (shuffleType == ShuffleType.Off)
                {
                    int selectedIndex = this.GetFirstSelectedIndex(lb);
                    if (!removePlayed)
                    {
                        // Sequential order wraps around. With 5 items, selection 2 gives 3 and
                        // selection 4 gives 0. With no selection (-1), the result is 0.
                        nextIndex = (selectedIndex < (lb.Items.Count - 1)) ? (selectedIndex + 1) : 0;
                    }
                    else
                    {
                        // In remove-played mode the selected item itself is returned, because it
                        // is removed below. For example, with selection 2 of 5, item 2 is returned
                        // and removed, and the item that was at 3 becomes the selection at 2.
                        nextIndex = selectedIndex;
                    }
                }
                else
                {
                    nextIndex = this.GetNextShuffledPlaylistId(lb);
                }
            }
            try
            {
                // A failure to clear the selection is only logged, and the method carries on.
                lb.ClearSelected();
            }
            catch (Exception exception)
            {
                Logging.Log("Error when trying to playnext file (clearselected):" + exception.ToString());
            }
            if ((nextIndex > -1) && (nextIndex < lb.Items.Count))
            {
                lb.SelectedIndex = nextIndex;
            }
            else
            {
                return null;
            }
            // This always works on the playlist list box, even when lb is the memory list.
            this.TryToSetFirstSongOfAlbumToTopOfPlaylist();
            // The file is read before the removal below, while nextIndex still refers to it.
            PlaylistFile playlistFile = this.GetPlaylistFile(lb, nextIndex);
            if (removePlayed)
            {
                this.listBoxMemory.Items.RemoveAt(nextIndex);
                if (this.listBoxMemory.Items.Count > 0)
                {
                    // After removal the same index is reselected, or 0 if it is now past the end.
                    // With 4 items, removing index 3 leaves 3 items and selects 0; removing index
                    // 1 selects the new item 1.
                    this.listBoxMemory.SelectedIndex = (this.listBoxMemory.Items.Count > nextIndex) ? nextIndex : 0;
                }
            }
            return playlistFile;
        }

        /// <summary>
        /// Shuffle without repeats within a round. Indexes are drawn at random from the list box's
        /// pool and removed from it whether they are used or not. Indexes at or beyond the current
        /// item count are skipped. The file the player currently has loaded is also skipped, unless
        /// the list has a single item.
        /// </summary>
        private int GetNextShuffledPlaylistId(ListBox lb)
        {
            if (lb.Items.Count == 0)
            {
                return 0;
            }
            Random random = new Random();
            if (!this.shuffledListBoxIndexes.ContainsKey(lb))
            {
                this.shuffledListBoxIndexes.Add(lb, new List<int>());
            }
            // When the pool runs dry without a usable index, the code below refills it.
            while (this.shuffledListBoxIndexes[lb].Count != 0)
            {
                int index = random.Next(this.shuffledListBoxIndexes[lb].Count);
                int shuffledIndex = this.shuffledListBoxIndexes[lb][index];
                this.shuffledListBoxIndexes[lb].Remove(shuffledIndex);
                if (shuffledIndex < lb.Items.Count)
                {
                    // With a single item there is no other choice, so it is returned even if it is
                    // the file already playing.
                    if (lb.Items.Count <= 1)
                    {
                        return shuffledIndex;
                    }
                    string path = this.player1.filename;
                    PlaylistFile playlistFile = this.GetPlaylistFile(lb, shuffledIndex);
                    // The player's path is compared case-insensitively. A match has already been
                    // removed from the pool, so it counts as drawn for this round.
                    if (!path.Equals(playlistFile.Path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return shuffledIndex;
                    }
                }
            }
            // The pool is refilled with every index 0..Count-1 while the code checks whether any
            // item differs from the current file. For example, with 3 items where item 1 is
            // playing, the pool becomes [0,1,2] and the recursive call keeps drawing until it gets
            // 0 or 2. Since such an item exists, it returns before the pool empties again.
            bool otherFileFound = false;
            for (int i = 0; i < lb.Items.Count; i++)
            {
                this.shuffledListBoxIndexes[lb].Add(i);
                otherFileFound |= !this.player1.filename.Equals(this.GetPlaylistFile(lb, i).Path, StringComparison.InvariantCultureIgnoreCase);
            }
            // If every item has the current file's path, the result is 0, which prevents endless
            // recursion.
            return otherFileFound ? this.GetNextShuffledPlaylistId(lb) : 0;
        }

        /// <summary>
        /// Scrolls the playlist so the selected track's album starts at the top, but only when
        /// everything from the album's first track to the selected track fits in the visible
        /// height. For example, with 20-pixel items, a 200-pixel client area, album start 10 and
        /// selection 15, the span is 120 pixels, so TopIndex becomes 10. Selection 30 would span
        /// 420 pixels, so nothing scrolls. Exceptions from item rectangles are logged.
        /// </summary>
        private void TryToSetFirstSongOfAlbumToTopOfPlaylist()
        {
            int firstSelectedIndex = this.GetFirstSelectedIndex(this.listBoxPlaylist);
            if (firstSelectedIndex == -1)
            {
                return;
            }
            int albumFirstSongIndex = this.GetAlbumFirstSongIndex(firstSelectedIndex);
            try
            {
                Rectangle albumFirstSongRectangle = this.listBoxPlaylist.GetItemRectangle(albumFirstSongIndex);
                Rectangle selectedRectangle = this.listBoxPlaylist.GetItemRectangle(firstSelectedIndex);
                if ((selectedRectangle.Bottom - albumFirstSongRectangle.Top) < this.listBoxPlaylist.ClientRectangle.Height)
                {
                    this.listBoxPlaylist.TopIndex = albumFirstSongIndex;
                }
            }
            catch (Exception exception)
            {
                Logging.Log(exception.ToString());
            }
        }

        /// <summary>
        /// Switches to the tab for rootFolder when it is not current and the folder is among the
        /// loaded keys. It then selects selectedIndex if the current tab matches and the index is
        /// in range. A null or empty folder throws. A folder that is not loaded leaves the
        /// selection unchanged unless the current tab already matches it.
        /// </summary>
        internal void SetPlaylistSelection(string rootFolder, int selectedIndex)
        {
            if (string.IsNullOrEmpty(rootFolder))
            {
                throw new ArgumentException("RootFolder parameter cannot be null.", "RootFolder");
            }
            if ((this.SelectedTab == null) || !this.SelectedTab.playlistData.FolderEquals(rootFolder))
            {
                if (this.playlistDataSourceKeys.Contains(rootFolder))
                {
                    TabButton tabButtonByFolder = this.GetTabButtonByFolder(rootFolder);
                    if (tabButtonByFolder != null)
                    {
                        this.LoadPlaylistByTabButton(tabButtonByFolder, false, false);
                    }
                }
            }
            if (this.SelectedTab != null)
            {
                if (this.SelectedTab.playlistData.FolderEquals(rootFolder))
                {
                    if ((selectedIndex > -1) && (selectedIndex < this.listBoxPlaylist.Items.Count))
                    {
                        this.listBoxPlaylist.ClearSelected();
                        this.listBoxPlaylist.SelectedIndex = selectedIndex;
                        this.TryToSetFirstSongOfAlbumToTopOfPlaylist();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the drawing pens and brushes from the current colour properties, so those
        /// properties must be set before calling; ShowSettings does this. The old pens and brushes
        /// are disposed before being replaced.
        /// </summary>
        internal void UpdatePlaylistColors()
        {
            this.playlistSeparatorLinePen.Dispose();
            this.playlistImageBorderLinePen.Dispose();
            this.playlistSeparatorLinePen = new Pen(this.PlaylistSeparatorLineColor);
            this.playlistImageBorderLinePen = new Pen(this.PlaylistImageBorderColor);
            // The image string format centres text both horizontally and vertically.
            this.sfImageFont.Alignment = StringAlignment.Center;
            this.sfImageFont.LineAlignment = StringAlignment.Center;
            this.playlistSeparatorLinePen.DashStyle = DashStyle.Dot;
            // The tree view and the playlist share the primary colours, while the memory list and
            // both split panels use the secondary ones.
            this.qTreeView1.BackColor = this.listBoxPlaylist.BackColor = this.PlaylistBackColor;
            this.qTreeView1.ForeColor = this.listBoxPlaylist.ForeColor = this.PlaylistForeColor;
            this.listBoxMemory.BackColor = this.PlaylistSecondaryBackColor;
            this.listBoxMemory.ForeColor = this.PlaylistSecondaryForeColor;
            this.splitContainer1.BackColor = this.PlaylistBackColor;
            this.splitContainer1.Panel1.BackColor = this.PlaylistSecondaryBackColor;
            this.splitContainer1.Panel2.BackColor = this.PlaylistSecondaryBackColor;
            this.splitContainer1.Refresh();
            this.playlistForeColorBrush.Dispose();
            this.playlistSelectedForeColorBrush.Dispose();
            this.playlistSecondaryForeColorBrush.Dispose();
            this.playlistForeColorBrush = new SolidBrush(this.PlaylistForeColor);
            // The selected-item text brush is made from the playlist back colour, not from a fore
            // colour.
            this.playlistSelectedForeColorBrush = new SolidBrush(this.PlaylistBackColor);
            this.playlistSecondaryForeColorBrush = new SolidBrush(this.PlaylistSecondaryForeColor);
        }

        /// <summary>
        /// Space left below the playlist, less a fixed 6 pixels and never negative. For example,
        /// control height 500, split container height 450 and list top 30 give 20, and the method
        /// returns 14. Any margin of 6 or less returns 0.
        /// </summary>
        internal int GetPlaylistBottomMargin()
        {
            int margin = (base.Height - this.splitContainer1.Height) - this.listBoxPlaylist.Top;
            if (margin <= 6)
            {
                return 0;
            }
            return (margin - 6);
        }

        internal void FocusList()
        {
            if (this.listBoxPlaylist != null)
            {
                this.listBoxPlaylist.Focus();
            }
        }

        #endregion

        #region Private methods: library related

        /// <summary>
        /// Loads album_thumb.jpg from the given folder as a square ImageSize thumbnail.
        /// </summary>
        private Bitmap GetAlbumThumbImage(string folder)
        {
            return DrawingBL.GetThumbnailImage(folder + @"\album_thumb.jpg", ImageSize, ImageSize, false);
        }

        /// <summary>
        /// Walks backwards from startIndex while items share its Directory string, and returns the
        /// first index of that run. For directories A,A,B,B,B and start 4, the check at i=1 finds
        /// A, so the result is 2. Start -1, a null file or a run reaching the top all give 0.
        /// Directories are compared case-sensitively.
        /// </summary>
        private int GetAlbumFirstSongIndex(int startIndex)
        {
            if (startIndex == -1)
            {
                return 0;
            }
            PlaylistFile playlistFile = this.GetPlaylistFile(this.listBoxPlaylist, startIndex);
            if (playlistFile != null)
            {
                for (int i = startIndex - 1; i >= 0; i--)
                {
                    PlaylistFile previousFile = this.GetPlaylistFile(this.listBoxPlaylist, i);
                    if (previousFile.Directory != playlistFile.Directory)
                    {
                        return (i + 1);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the next later item with the same Directory; it need not be adjacent. When none
        /// exists, it wraps back to the first item of the current run. For A,A,B,B,B with selection
        /// 4, no later item exists, and the backward scan stops at index 1 (A), so the result is 2.
        /// Repeated calls therefore cycle within the album. With no selection the result is 0.
        /// </summary>
        private int GetNextFileFromSameAlbum(ListBox lb)
        {
            int firstSelectedIndex = this.GetFirstSelectedIndex(lb);
            if (firstSelectedIndex == -1)
            {
                return 0;
            }
            PlaylistFile playlistFile = this.GetPlaylistFile(lb, firstSelectedIndex);
            for (int i = firstSelectedIndex + 1; i < lb.Items.Count; i++)
            {
                PlaylistFile nextFile = this.GetPlaylistFile(lb, i);
                if (nextFile.Directory == playlistFile.Directory)
                {
                    return i;
                }
            }
            for (int j = firstSelectedIndex - 1; j >= 0; j--)
            {
                PlaylistFile previousFile = this.GetPlaylistFile(lb, j);
                if (previousFile.Directory != playlistFile.Directory)
                {
                    return (j + 1);
                }
            }
            return 0;
        }

        #endregion

        #region Public methods: library related

        /// <summary>
        /// Same source priority as playback: memory list, then the playlist unless the tab browses
        /// as a tree, then the tree view's selected non-directory item, wrapped in a new
        /// PlaylistFile with an empty second argument. When the playlist has a selection,
        /// SelectedTab must not be null. The result is null when nothing applies.
        /// </summary>
        internal PlaylistFile GetSelectedFile()
        {
            if (this.GetFirstSelectedIndex(this.listBoxMemory) > -1)
            {
                return this.GetSelectedFile(this.listBoxMemory);
            }
            if ((this.GetFirstSelectedIndex(this.listBoxPlaylist) > -1) && (this.SelectedTab.playlistData.BrowseMethod != QPlayer.PlaylistData.BROWSEMETHOD.Tree))
            {
                return this.GetSelectedFile(this.listBoxPlaylist);
            }
            qTreeView.FolderItem selectedFolderItem = this.qTreeView1.GetSelectedFolderItem();
            if ((selectedFolderItem != null) && !selectedFolderItem.IsDirectory)
            {
                return new PlaylistFile(selectedFolderItem.Path, string.Empty);
            }
            return null;
        }

        internal PlaylistFile GetSelectedFile(ListBox listBox)
        {
            if (listBox == null)
            {
                return null;
            }
            return this.GetFirstSelectedPlaylistFile(listBox);
        }

        /// <summary>
        /// Plays the selection from the first source that has one, in the same order as
        /// GetSelectedFile. A tree-view file of a playable type goes to the player; any other file
        /// is launched as an external process.
        /// </summary>
        internal void PlaySelected()
        {
            if (this.GetFirstSelectedIndex(this.listBoxMemory) > -1)
            {
                this.PlaySelected(this.listBoxMemory);
            }
            else if ((this.GetFirstSelectedIndex(this.listBoxPlaylist) > -1) && (this.SelectedTab.playlistData.BrowseMethod != QPlayer.PlaylistData.BROWSEMETHOD.Tree))
            {
                this.PlaySelected(this.listBoxPlaylist);
            }
            else
            {
                qTreeView.FolderItem selectedFolderItem = this.qTreeView1.GetSelectedFolderItem();
                if ((selectedFolderItem != null) && !selectedFolderItem.IsDirectory)
                {
                    if (Common.IsPlayableFiletype(selectedFolderItem.Path))
                    {
                        this.player1.BAPlay(selectedFolderItem.Path);
                    }
                    else
                    {
                        Common.ExecuteProcess(selectedFolderItem.Path, string.Empty, ProcessWindowStyle.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// In remove-played mode the memory list item is removed before the file is handled, and
        /// the item now at the same index (or 0) becomes the selection. The file was already read,
        /// so removal does not affect it.
        /// </summary>
        private void PlaySelected(ListBox listBox)
        {
            bool removePlayed = this.playListButtonMemorylistRemovePlayed.Visible && (listBox == this.listBoxMemory);
            if (listBox == null)
            {
                return;
            }
            PlaylistFile firstSelectedPlaylistFile = this.GetFirstSelectedPlaylistFile(listBox);
            if (firstSelectedPlaylistFile == null)
            {
                return;
            }
            if (removePlayed)
            {
                int index = this.GetFirstSelectedIndex(this.listBoxMemory);
                this.listBoxMemory.Items.RemoveAt(index);
                if (this.listBoxMemory.Items.Count > 0)
                {
                    this.listBoxMemory.SelectedIndex = (this.listBoxMemory.Items.Count > index) ? index : 0;
                }
            }
            if (Common.IsPlayableFiletype(firstSelectedPlaylistFile.Path))
            {
                // This branch is reached only when IsPlayableFiletype accepts the .m3u path. A
                // non-empty playlist replaces the whole memory list, including the item just
                // reselected, with the files read from it, and nothing is played directly.
                if (firstSelectedPlaylistFile.Path.ToUpper().EndsWith(".M3U"))
                {
                    string[] files = Common.ReadPlaylistFilesFromM3U(firstSelectedPlaylistFile.Path);
                    if (files.Length > 0)
                    {
                        this.listBoxMemory.Items.Clear();
                        this.SendFilesToMemoryList(files);
                        return;
                    }
                    // An .m3u that yields no files leaves the memory list as it was and only shows
                    // a message.
                    MessageBox.Show("M3U playlist may be invalid or unsupported.", "QPlayer");
                }
                else
                {
                    // The second argument is true only for files from the playlist, not from the
                    // memory list.
                    this.player1.BAPlay(firstSelectedPlaylistFile, listBox == this.listBoxPlaylist);
                }
            }
            else
            {
                Common.ExecuteProcess(firstSelectedPlaylistFile.Path, string.Empty, ProcessWindowStyle.Normal);
            }
        }

        #endregion

        #region Private methods: memory list visibility

        /// <summary>
        /// Stores the flag and collapses Panel1 of the split container when hidden.
        /// </summary>
        private void ToggleMemoryListVisibility(bool visibled)
        {
            this.memoryListVisible = visibled;
            this.splitContainer1.Panel1Collapsed = !visibled;
        }

        #endregion

        #region Public methods: settings and font size

        /// <summary>
        /// Shows the settings dialog and returns true on OK. On OK it raises the transparency, tab
        /// colour and settings events, copies Color1 to Color7 into the playlist colours, and
        /// reapplies the smooth-scroll setting. It also drops cache entries for playlists that no
        /// longer exist in the settings. The dialog is disposed on both paths.
        /// </summary>
        internal bool ShowSettings()
        {
            frmSettings settings = new frmSettings();
            // The playlist list is captured before the dialog opens, so it can be compared with
            // the list read after the dialog may have changed it.
            List<QPlayer.PlaylistData> playlists = SettingsBL.GetPlaylists();
            if (settings.ShowDialog() == DialogResult.OK)
            {
                if (this.TransparencyChanged != null)
                {
                    this.TransparencyChanged(SettingsBL.Transparency);
                }
                this.PlaylistBackColor = settings.Color1;
                this.PlaylistSecondaryBackColor = settings.Color2;
                this.PlaylistSeparatorLineColor = settings.Color3;
                this.PlaylistForeColor = settings.Color4;
                this.PlaylistSecondaryForeColor = settings.Color5;
                this.PlaylistImageBackColor = settings.Color6;
                this.PlaylistImageBorderColor = settings.Color7;
                this.UpdatePlaylistColors();
                if (this.TabColorsChanged != null)
                {
                    this.TabColorsChanged(settings.Color1, settings.Color4, settings.Color2, settings.Color5,
                        settings.Color3, settings.Color8, settings.Color9);
                }
                if (this.SettingsChanged != null)
                {
                    this.SettingsChanged();
                }
                // The indexer check keeps a missing setting from being read. The value turns list
                // box smooth scrolling on or off through SystemParametersInfo, which changes the
                // setting for the whole system, not just this control.
                int smooth = (WelsaRio.Properties.Settings.Default["UseSmoothScrollListBox"] != null && WelsaRio.Properties.Settings.Default.UseSmoothScrollListBox) ? 1 : 0;
                Win32.SystemParametersInfo(Win32.SystemParameterInfoAction.SPI_SETLISTBOXSMOOTHSCROLLING, 0, smooth, 0);

                List<QPlayer.PlaylistData> newPlaylists = SettingsBL.GetPlaylists();
                foreach (QPlayer.PlaylistData playlist in playlists)
                {
                    bool exists = false;

                    foreach(QPlayer.PlaylistData pd in newPlaylists)
                    {
                        // Folders are matched case-insensitively here, but the removal below needs
                        // the key to equal the old folder string exactly.
                        if (pd.Folder.ToLowerInvariant() == playlist.Folder.ToLowerInvariant())
                        {
                            exists = true;
                            break;
                        }
                    }

                    if(!exists && this.playlistDataSourceKeys.Contains(playlist.Folder))
                    {
                        // Keys and cache are parallel lists, so the same index is removed from
                        // both to keep them aligned.
                        int index = this.playlistDataSourceKeys.IndexOf(playlist.Folder);
                        this.playlistDataSourceKeys.RemoveAt(index);
                        this.playlistDataSourceCache.RemoveAt(index);
                    }
                }

                this.listBoxPlaylist.Refresh();
                settings.Dispose();
                return true;
            }
            settings.Dispose();
            return false;
        }

        /// <summary>
        /// Reports the addition through the ApplicationTitle callback, when one is set, and then
        /// calls ListBoxItemsChanged.
        /// </summary>
        private void DoMemoryListAddEffect(string title)
        {
            if (this.ApplicationTitle != null)
            {
                this.ApplicationTitle(string.Format("Added to memorylist - {0}", title));
            }
            this.ListBoxItemsChanged();
        }

        private void buttonFontSizeSmall_Click(object sender, EventArgs e)
        {
            this.ChangeFontSize(FontSizeStyle.Small);
        }

        private void buttonFontSizeNormal_Click(object sender, EventArgs e)
        {
            this.ChangeFontSize(FontSizeStyle.Normal);
        }

        private void buttonFontSizeLarge_Click(object sender, EventArgs e)
        {
            this.ChangeFontSize(FontSizeStyle.Large);
        }

        /// <summary>
        /// Saves the chosen size by name and applies it to both lists: Small is 9 points, Normal 11
        /// and Large 13. The button for the current size is disabled and the other two are enabled.
        /// Sizes other than these three are saved but change nothing.
        /// </summary>
        private void ChangeFontSize(FontSizeStyle fss)
        {
            WelsaRio.Properties.Settings.Default.FontSizeStyle = fss.ToString();
            WelsaRio.Properties.Settings.Default.Save();
            switch (fss)
            {
                case FontSizeStyle.Small:
                    this.playListButtonFontSizeMinus.Enabled = false;
                    this.playListButtonFontSizeNormal.Enabled = true;
                    this.playListButtonFontSizePlus.Enabled = true;
                    this.ChangeFontSize(this.listBoxMemory, 9f);
                    this.ChangeFontSize(this.listBoxPlaylist, 9f);
                    return;

                case FontSizeStyle.Normal:
                    this.playListButtonFontSizeMinus.Enabled = true;
                    this.playListButtonFontSizeNormal.Enabled = false;
                    this.playListButtonFontSizePlus.Enabled = true;
                    this.ChangeFontSize(this.listBoxMemory, 11f);
                    this.ChangeFontSize(this.listBoxPlaylist, 11f);
                    return;

                case FontSizeStyle.Large:
                    this.playListButtonFontSizeMinus.Enabled = true;
                    this.playListButtonFontSizeNormal.Enabled = true;
                    this.playListButtonFontSizePlus.Enabled = false;
                    this.ChangeFontSize(this.listBoxMemory, 13f);
                    this.ChangeFontSize(this.listBoxPlaylist, 13f);
                    return;
            }
        }

        /// <summary>
        /// Hides the tree view in tree-browse mode and the list box otherwise, then sets the new
        /// font on both. Setting DrawMode back to OwnerDrawVariable recreates the list's handle, so
        /// item heights are measured again with the new font.
        /// </summary>
        private void ChangeFontSize(ListBox listBox, float size)
        {
            if ((this.SelectedTab != null) && (this.SelectedTab.playlistData != null)
                && (this.SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.Tree))
            {
                this.qTreeView1.SuspendLayout();
                this.qTreeView1.Visible = false;
            }
            else
            {
                listBox.SuspendLayout();
                listBox.Visible = false;
            }
            this.qTreeView1.Font = listBox.Font = new Font(listBox.Font.Name, size, FontStyle.Regular, GraphicsUnit.Point, 0);
            listBox.DrawMode = DrawMode.Normal;
            listBox.DrawMode = DrawMode.OwnerDrawVariable;
            if ((this.SelectedTab != null) && (this.SelectedTab.playlistData != null)
                && (this.SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.Tree))
            {
                this.qTreeView1.Visible = true;
                this.qTreeView1.ResumeLayout();
            }
            else
            {
                listBox.Visible = true;
                listBox.ResumeLayout();
            }
        }

        /// <summary>
        /// The memory list when it has a selection, otherwise the playlist.
        /// </summary>
        private ListBox SelectedListBox
        {
            get
            {
                if (this.GetFirstSelectedIndex(this.listBoxMemory) > -1)
                {
                    return this.listBoxMemory;
                }
                return this.listBoxPlaylist;
            }
        }

        #endregion

        #region Private methods: contextmenu handlers

        /// <summary>
        /// Prepares the context menu for the list under the cursor. normalPlaylist records whether
        /// the cursor is over the playlist; the menu handlers read this field later. Tree browsing
        /// has its own fixed set of items. In list mode, right-clicking an unselected item makes it
        /// the only selection in both lists, and item visibility then follows the selection count.
        /// The stream submenu is rebuilt on every popup.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            this.ChangeShortCutKeysEnableState(true);
            this.menuItemOpenFile.Visible = true;
            bool isTabSelected = (this.SelectedTab != null);
            Point pt = this.listBoxPlaylist.PointToClient(Cursor.Position);
            this.normalPlaylist = this.listBoxPlaylist.ClientRectangle.Contains(pt);
            // Tree mode is used only when the cursor is over the playlist area; over the memory
            // list the list branch runs even for tree-browsing tabs.
            bool isTreeViewBrowse = this.normalPlaylist && ((this.SelectedTab != null) && (this.SelectedTab.playlistData.BrowseMethod == QPlayer.PlaylistData.BROWSEMETHOD.Tree));
            if (isTreeViewBrowse)
            {
                qTreeView.FolderItem selectedFolderItem = this.qTreeView1.GetSelectedFolderItem();
                this.menuItemOpen.Visible = (selectedFolderItem != null) && !selectedFolderItem.IsDirectory;
                this.menuItemSendToClipboardList.Visible = false;
                this.menuItemUpdateList.Enabled = true;
                this.menuItemUpdateAll.Visible = false;
                this.menuItemDeleteFile.Visible = false;
                this.menuItemFileCut.Visible = false;
                this.menuItemFileCopy.Visible = selectedFolderItem != null;
                this.menuItemFilePaste.Visible = false;
                this.menuItemFileRename.Visible = false;
                this.menuItemCopyToClipboard.Visible = false;
                this.menuItemRenameDirectory.Visible = false;
                this.menuItemRemoveFileFromPlaylist.Visible = false;
                this.menuItemClearList.Visible = false;
                this.menuItemBatchScripts.Visible = selectedFolderItem != null;
                this.menuItemOpenWith.Visible = (selectedFolderItem != null) && !selectedFolderItem.IsDirectory;
                this.menuItemEditFileInfoText.Visible = (selectedFolderItem != null) && !selectedFolderItem.IsDirectory;
            }
            else
            {
                if (this.listBoxPlaylist.ClientRectangle.Contains(pt))
                {
                    if (!this.listBoxPlaylist.Focused)
                    {
                        this.listBoxPlaylist.Focus();
                    }
                    int index = this.listBoxPlaylist.IndexFromPoint(pt);
                    // Right-clicking an item that is already selected keeps any multi-selection;
                    // only an unselected item replaces it.
                    if (((index > -1) && (index < this.listBoxPlaylist.Items.Count)) && !this.listBoxPlaylist.GetSelected(index))
                    {
                        this.listBoxMemory.ClearSelected();
                        this.listBoxPlaylist.ClearSelected();
                        this.listBoxPlaylist.SelectedIndex = index;
                    }
                }
                // The memory list is checked second. Selecting there clears the playlist
                // selection, so SelectedListBox below reports the list under the cursor.
                pt = this.listBoxMemory.PointToClient(Cursor.Position);
                if (this.listBoxMemory.ClientRectangle.Contains(pt))
                {
                    if (!this.listBoxMemory.Focused)
                    {
                        this.listBoxMemory.Focus();
                    }
                    int memoryIndex = this.listBoxMemory.IndexFromPoint(pt);
                    if (((memoryIndex > -1) && (memoryIndex < this.listBoxMemory.Items.Count)) && !this.listBoxMemory.GetSelected(memoryIndex))
                    {
                        this.listBoxPlaylist.ClearSelected();
                        this.listBoxMemory.ClearSelected();
                        this.listBoxMemory.SelectedIndex = memoryIndex;
                    }
                }
                ListBox selectedListBox = this.SelectedListBox;
                bool hasOneOrMoreSelected = selectedListBox.SelectedIndices.Count > 0;
                // Open and open-directory need exactly one selected item in a non-empty list with
                // a tab selected.
                this.menuItemOpen.Visible = this.menuItemOpenDirectoryToExplorer.Visible = (isTabSelected && (selectedListBox.Items.Count > 0)) &&
                    (selectedListBox.SelectedIndices.Count == 1);
                this.menuItemSendToClipboardList.Visible = (isTabSelected && this.normalPlaylist) && ((selectedListBox.Items.Count > 0) &&
                    (selectedListBox.SelectedIndices.Count > 0));
                this.menuItemUpdateList.Enabled = isTabSelected && this.normalPlaylist;
                this.menuItemUpdateAll.Visible = false;
                this.menuItemDeleteFile.Visible = this.normalPlaylist && isTabSelected && hasOneOrMoreSelected;
                this.menuItemFileCut.Visible = false;
                this.menuItemFileCopy.Visible = hasOneOrMoreSelected;
                this.menuItemFilePaste.Visible = (!this.normalPlaylist && Clipboard.ContainsFileDropList());
                this.menuItemFileRename.Visible = hasOneOrMoreSelected;
                this.menuItemRenameDirectory.Visible = ((this.normalPlaylist && isTabSelected) && (selectedListBox.SelectedIndices.Count == 1));
                this.menuItemCopyToClipboard.Visible = selectedListBox.SelectedIndices.Count == 1;
                this.menuItemMove.Visible = (this.normalPlaylist && isTabSelected) && (selectedListBox.SelectedIndices.Count > 0);
                // Removing from the list and moving to top are offered only over the memory list,
                // where normalPlaylist is false.
                this.menuItemRemoveFileFromPlaylist.Visible = !this.normalPlaylist && isTabSelected && hasOneOrMoreSelected;
                this.menuItemMoveSelectedFilesToTop.Visible = !this.normalPlaylist && hasOneOrMoreSelected;
                this.menuItemClearList.Visible = hasOneOrMoreSelected;
                this.menuItemBatchScripts.Visible = isTabSelected && hasOneOrMoreSelected && this.normalPlaylist;
                this.menuItemOpenWith.Visible = isTabSelected && hasOneOrMoreSelected && this.normalPlaylist;
                this.menuItemEditFileInfoText.Visible = hasOneOrMoreSelected;
                VistaSecurity.AddShieldToMenuItem(this.menuItemSettings);
                if (this.menuItemSendToClipboardList.Visible)
                {
                    this.CreateSendToClipboardListMenu(selectedListBox.SelectedIndices.Count == 1);
                }
                if (this.menuItemMove.Visible)
                {
                    this.CreateMoveClipboardListMenu(selectedListBox.SelectedIndices.Count == 1);
                }
            }
            // These submenus are built after either branch. In tree mode, rename-directory and
            // copy-to-clipboard are hidden, so only the script and open-with menus can be filled.
            if (this.menuItemRenameDirectory.Visible)
            {
                this.CreateRenameDirectoryMenu();
            }
            if (this.menuItemCopyToClipboard.Visible)
            {
                this.CreateCopyToClipboardMenu();
            }
            if (this.menuItemBatchScripts.Visible)
            {
                // Fills the submenu from the *.xml files in the scripts folder; each entry runs
                // the script handler.
                PlaylistContextMenuHelper.AddDirectoryFilesToMenu(this.menuItemBatchScripts, "scripts", "*.xml", new EventHandler(this.menuItemRunScriptToCurrentDirectory_Click));
            }
            if (this.menuItemOpenWith.Visible)
            {
                PlaylistContextMenuHelper.AddDirectoryFilesToMenu(this.menuItemOpenWith, "openwith", "*.xml", new EventHandler(this.menuItemOpenWith_Click));
            }


            // The submenu is cleared first so entries do not pile up across popups. Each saved
            // stream entry containing '|' adds an item whose text and Tag are its second field, so
            // "a|b|c" gives "b".
            menuItemOpenStream.MenuItems.Clear();
            this.menuItemOpenStream.MenuItems.Add(new MenuItem("New stream", new EventHandler(menuItemOpenStream_Click)));

            if (WelsaRio.Properties.Settings.Default["LastStreamUrls"] != null)
            {
                foreach (string lastStreamUrl in WelsaRio.Properties.Settings.Default.LastStreamUrls)
                {
                    if (lastStreamUrl.Contains("|"))
                    {
                        string s = lastStreamUrl.Split(new char[] { '|' })[1];
                        MenuItem m = new MenuItem(s, menuItemOpenRecentStream_Click);
                        m.Tag = s;
                        this.menuItemOpenStream.MenuItems.Add(m);
                    }
                }
            }
        }

        /// <summary>
        /// false selects the memory list and true selects the playlist.
        /// </summary>
        private ListBox GetListBox(bool normalPlaylist)
        {
            if (!normalPlaylist)
            {
                return this.listBoxMemory;
            }
            return this.listBoxPlaylist;
        }

        /// <summary>
        /// Rebuilds the send submenu with a "Selected file(s)" entry. When one file is selected, it
        /// also adds one entry per folder level between the tab's root folder and the file's
        /// directory. For root Music and directory Music\Rock\Album, the remainder \Rock\Album
        /// splits into "", Rock and Album. The empty first part is skipped, and the entries become
        /// ..\\Rock\ and ..\\Rock\Album\, tagged with the full Music\Rock\ and Music\Rock\Album\
        /// paths.
        /// </summary>
        private void CreateSendToClipboardListMenu(bool onlyOneFileSelected)
        {
            if (!this.menuItemSendToClipboardList.Visible)
            {
                return;
            }
            this.menuItemSendToClipboardList.MenuItems.Clear();
            MenuItem item = new MenuItem("Selected file(s)");
            item.Click += new EventHandler(this.menuItemSendSelectedItemsToClipboardList_Click);
            this.menuItemSendToClipboardList.MenuItems.Add(item);
            if (onlyOneFileSelected)
            {
                PlaylistFile firstSelectedPlaylistFile = this.GetFirstSelectedPlaylistFile(this.listBoxPlaylist);
                if (firstSelectedPlaylistFile == null)
                {
                    return;
                }
                string actualDirectory = "";
                string playlistFolder = "";
                // The prefix test ignores case. A directory outside the root leaves the remainder
                // empty, so only the "Selected file(s)" entry is added.
                if (firstSelectedPlaylistFile.Directory.ToLowerInvariant().StartsWith(this.SelectedTab.playlistData.Folder.ToLowerInvariant()))
                {
                    playlistFolder = firstSelectedPlaylistFile.Directory.Substring(this.SelectedTab.playlistData.Folder.Length);
                    actualDirectory = this.SelectedTab.playlistData.Folder;
                }
                string[] folderNames = playlistFolder.Split(new char[] { '\\', '/' });
                if (folderNames.Length > 0)
                {
                    string relativeDirectory = "";
                    if (!actualDirectory.EndsWith(@"\") && !actualDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        actualDirectory = actualDirectory + @"\";
                    }
                    foreach (string folderName in folderNames)
                    {
                        relativeDirectory = relativeDirectory + folderName + @"\";
                        if (relativeDirectory != @"\")
                        {
                            actualDirectory = actualDirectory + folderName + @"\";
                            MenuItem folderItem = new MenuItem(@"..\" + relativeDirectory) {
                                Tag = actualDirectory
                            };
                            folderItem.Click += new EventHandler(this.menuItemSendFilesToClipboardListItem_Click);
                            this.menuItemSendToClipboardList.MenuItems.Add(folderItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reopens a recent stream from the text stored in the item's Tag.
        /// </summary>
        private void menuItemOpenRecentStream_Click(object sender, EventArgs e)
        {
            MenuItem m = (MenuItem)sender;

            if (m.Tag != null)
            {
                OpenStream((string)m.Tag);
            }
        }

        /// <summary>
        /// Adds to the memory list every item in the contiguous run around the playlist selection
        /// whose directory lies within the chosen folder. The folder comes from the menu item's
        /// Tag, with its trailing backslash removed and backslashes mapped to the platform
        /// separator. The selected item is assumed to lie in that folder, as the entries built by
        /// CreateSendToClipboardListMenu do.
        /// </summary>
        private void menuItemSendFilesToClipboardListItem_Click(object sender, EventArgs e)
        {
            string folder = ((string)((MenuItem)sender).Tag).TrimEnd(new char[] { '\\' }).Replace('\\', Path.DirectorySeparatorChar);
            int firstIndex = 0;
            for (int i = this.GetFirstSelectedIndex(this.listBoxPlaylist); i >= 0; i--)
            {
                PlaylistFile playlistFile = this.GetPlaylistFile(this.listBoxPlaylist, i);
                // A separator is appended to both sides, so folder Rock matches Rock\Album but not
                // Rockabilly. If every item back to index 0 matches, firstIndex stays 0.
                if (!(playlistFile.Directory + Path.DirectorySeparatorChar).StartsWith(folder + Path.DirectorySeparatorChar))
                {
                    firstIndex = i + 1;
                    break;
                }
            }
            int count = 0;
            // Adds items forward from the start of the run and stops at the first item outside the
            // folder.
            for (int j = firstIndex; j < this.listBoxPlaylist.Items.Count; j++)
            {
                PlaylistFile item = (PlaylistFile)this.listBoxPlaylist.Items[j];
                if (!(item.Directory + Path.DirectorySeparatorChar).StartsWith(folder + Path.DirectorySeparatorChar))
                {
                    break;
                }
                // A thumbnail is attached only when album_thumb.jpg exists in the item's
                // directory.
                if (File.Exists(item.Directory + @"\album_thumb.jpg"))
                {
                    item.AlbumThumbImage = this.GetAlbumThumbImage(item.Directory);
                }
                this.listBoxMemory.Items.Add(item);
                count++;
            }
            // The message passed on includes the number of files added and the current time.
            this.DoMemoryListAddEffect(count.ToString() + "file(s) / " + DateTime.Now.ToString("HH:mm:ss"));
        }
        #endregion
    }
}
