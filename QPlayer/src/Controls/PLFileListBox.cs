/*
 * Loads media files into a playlist list box per tab folder, keeps a second "memory" list box,
 * searches playlists and saves layout settings. LoadPlaylistByFolder selects the tab and then
 * either redraws a folder's cached file list or starts a background fetch for it. The fetch's
 * FileFetchFinished callback moves to the UI thread, replaces the folder's entry in the paired
 * key/cache lists and shows the files only if that tab is still selected. Playlist search and
 * memory-list reading share the searchThread field, so starting either one aborts whichever is
 * running. Both deliver items through events that post back to the UI thread. The constructor
 * wires these events, so it runs before any worker starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QPlayer;

namespace WelsaRio
{
    public partial class PLFileListBox : UserControl
    {
        /// <summary>
        /// Default playlist colors. LoadPlaylistColors replaces each one with its Color1 to Color7
        /// setting when that setting exists.
        /// </summary>
        internal Color PlaylistSecondaryBackColor = Color.Black;
        internal Color PlaylistBackColor = Color.FromArgb(14, 14, 14);
        internal Color PlaylistSeparatorLineColor = Color.FromArgb(34, 34, 34);
        internal Color PlaylistForeColor = Color.White;
        internal Color PlaylistSecondaryForeColor = Color.FromArgb(110, 110, 110);
        internal Color PlaylistImageBackColor = Color.Black;
        internal Color PlaylistImageBorderColor = Color.White;

        private Random random = new Random();        
        /// <summary>
        /// LoadPlaylistColors rebuilds the fore, secondary fore and image border objects from the
        /// loaded colors. The selected fore brush and the separator pen keep these initial colors.
        /// </summary>
        Brush playlistForeColorBrush = new SolidBrush(Color.White);
        Brush playlistSelectedForeColorBrush = new SolidBrush(Color.Black);
        Brush playlistSecondaryForeColorBrush = new SolidBrush(Color.White);
        Pen playlistSeparatorLinePen = new Pen(Color.FromArgb(34, 34, 34));
        Pen playlistImageBorderLinePen = new Pen(Color.FromArgb(24, 24, 24));
        StringFormat sfImageFont = new StringFormat();
        
        /// <summary>
        /// Set in the constructor from ShowMemoryListOnStartup. It is true when that setting is
        /// missing.
        /// </summary>
        bool memoryListVisible = true;

        /// <summary>
        /// One worker object serves every folder, and its properties are overwritten each time a
        /// fetch starts. playlistUpdateThreads maps each folder to its running fetch thread, so a
        /// new fetch for a folder can abort the old one.
        /// </summary>
        PlaylistUpdateThread playlistUpdateThread = new PlaylistUpdateThread();
        Hashtable playlistUpdateThreads = new Hashtable();
        PlaylistSearchThread playlistSearchThread = new PlaylistSearchThread();
        MemoryListReadThread memoryListReadThread = new MemoryListReadThread();
        Dictionary<ListBox, List<int>> shuffledListBoxIndexes = new Dictionary<ListBox, List<int>>();        // For shuffle mode, these are used to keep the order when moving to prev and next items.

        bool normalPlaylist = true;

        /// <summary>
        /// Holds the keyword of the last F3 search. KeyDown runs an incremental search only when
        /// the box text differs from it. Entering the box resets it to empty.
        /// </summary>
        private string lastKeyword = string.Empty;

        /// <summary>
        /// Parallel lists: the folder at index i in the keys list owns the file list at index i in
        /// the cache. Every removal takes the same index from both lists so they stay aligned.
        /// </summary>
        private List<string> playlistDataSourceKeys = new List<string>();
        private ArrayList playlistDataSourceCache = new ArrayList();

        private string lastRootFolder = "";
        private string LastMemoryListSearchKeyword = string.Empty;

        #region Search in playlist
        /// <summary>
        /// Puts the keyword on the search worker before the thread starts, because the worker reads
        /// it from there. A running search or memory-list read is aborted first, since both use
        /// searchThread. Results come back through SearchResult and are appended to the memory
        /// list. With appendResults false, the list is emptied first. With appendResults true, new
        /// hits follow the existing items.
        /// </summary>
        private void StartSearchFromPlaylists(string keyword, bool appendResults)
        {
            playlistSearchThread.Keyword = keyword;

            if (searchThread != null)
            {
                searchThread.Abort();
                searchThread = null;
            }

            if (!appendResults)
            {
                listBoxMemory.Items.Clear();
            }

            searchThread = new Thread(playlistSearchThread.SearchFiles);
            searchThread.Name = "QPlayer search playlist files thread";
            searchThread.Start();

            playListButtonAbortSearch.Location = playListButtonSearch.Location; // Mono does not anchor a hidden control
            playListButtonSearch.Visible = false;
            playListButtonAbortSearch.Visible = true;
        }

        /// <summary>
        /// Restores the buttons by calling the completion handler directly, because an aborted
        /// search may not raise SearchCompleted itself.
        /// </summary>
        private void AbortSearch()
        {
            if (searchThread != null)
            {
                searchThread.Abort();
                searchThread = null;
            }

            playlistSearchThread_SearchCompleted();
        }

        private void playlistSearchThread_SearchResult(PlaylistFile playlistFile)
        {
            AddPlaylistFileToMemoryList(playlistFile);
        }

        /// <summary>
        /// Called from worker threads. It posts itself to the list box's UI thread with BeginInvoke
        /// and returns without waiting. On the UI thread it adds the item and calls
        /// ListBoxItemsChanged.
        /// </summary>
        private void AddPlaylistFileToMemoryList(PlaylistFile playlistFile)
        {
            if (listBoxMemory.InvokeRequired)
            {
                listBoxMemory.BeginInvoke(new AddPlaylistFileToMemoryListDelegate(AddPlaylistFileToMemoryList), playlistFile);
            }
            else
            {
                listBoxMemory.Items.Add(playlistFile);
                ListBoxItemsChanged();
            }
        }

        /// <summary>
        /// Same marshalling pattern as AddPlaylistFileToMemoryList, so a worker thread can hide or
        /// show buttons.
        /// </summary>
        private void SetControlVisibility(Control c, bool visibled)
        {
            if (c.InvokeRequired)
            {
                c.BeginInvoke(new SetControlVisibilityDelegate(SetControlVisibility), c, visibled);
            }
            else
            {
                c.Visible = visibled;
            }
        }

        /// <summary>
        /// May run on the search thread when raised by the worker, so it changes visibility through
        /// SetControlVisibility and not directly.
        /// </summary>
        private void playlistSearchThread_SearchCompleted()
        {
            SetControlVisibility(playListButtonAbortSearch, false);
            SetControlVisibility(playListButtonSearch, true);
        }

        #endregion

        #region Memory list save and restore

        /// <summary>
        /// Stores only each item's Path in the settings object and does not persist it.
        /// SaveSettings calls Save afterwards.
        /// </summary>
        private void SaveMemoryList()
        {
            StringCollection col = new StringCollection();

            foreach (PlaylistFile pf in listBoxMemory.Items)
            {
                col.Add(pf.Path);
            }

            Properties.Settings.Default.MemoryListFiles = col;
        }

        /// <summary>
        /// Empties the list and starts a read with an empty Path. Items arrive through ReadedItem.
        /// Because the read shares searchThread, it cancels any running playlist search.
        /// </summary>
        internal void ReadMemoryList()
        {
            listBoxMemory.Items.Clear();
            memoryListReadThread.Path = String.Empty;

            if (searchThread != null)
            {
                searchThread.Abort();
                searchThread = null;
            }

            searchThread = new Thread(memoryListReadThread.ReadList);
            searchThread.Name = "QPlayer playlist reading thread";
            searchThread.Start();
        }

        /// <summary>
        /// Same as the parameterless overload, except fileToPlay is handed to the reader as its
        /// Path.
        /// </summary>
        internal void ReadMemoryList(String fileToPlay)
        {
            listBoxMemory.Items.Clear();
            memoryListReadThread.Path = fileToPlay;

            if (searchThread != null)
            {
                searchThread.Abort();
                searchThread = null;
            }

            searchThread = new Thread(memoryListReadThread.ReadList);
            searchThread.Name = "QPlayer playlist reading thread";
            searchThread.Start();
        }

        private void memoryListReadThread_ReadedItem(PlaylistFile playlistFile)
        {
            AddPlaylistFileToMemoryList(playlistFile);
        }

        #endregion

        /// <summary>
        /// Every setting is checked through the indexer first, so a missing setting falls back to a
        /// default instead of being read. If any step throws, the exception is logged and the
        /// remaining steps are skipped.
        /// </summary>
        internal void LoadSettings()
        {
            try
            {
                bool removePlayedFiles = (Properties.Settings.Default["RemovePlayedFilesFromMemoryList"] != null && Properties.Settings.Default.RemovePlayedFilesFromMemoryList);
                playListButtonMemorylistRemovePlayed.Visible = removePlayedFiles;
                playListButtonMemorylistDoNotRemovePlayed.Visible = !removePlayedFiles;

                // Example: a Height of 400 and a SplitterWidth of 4 give 200 - 2 = 198.
                int defaultDistance = splitContainer2.Height / 2 - splitContainer2.SplitterWidth / 2;   // Just split container in the middle;

                int memoryListSplitterDistance = Properties.Settings.Default["MemoryListSplitterDistance"] != null ? Properties.Settings.Default.MemoryListSplitterDistance : defaultDistance;
                // A saved distance is used only if it is over 15 and under Height - 15. For a
                // Height of 400 that is 16 to 384, which keeps both panels at least 15 pixels
                // tall. Anything else falls back to the middle.
                splitContainer2.SplitterDistance = (memoryListSplitterDistance > 15 && memoryListSplitterDistance < splitContainer2.Height - 15) ? memoryListSplitterDistance : defaultDistance;

                // The memory list panel collapses only when the setting exists and is false, so a
                // missing setting shows it.
                splitContainer1.Panel1Collapsed = (Properties.Settings.Default["ShowMemoryListOnStartup"] != null && !Properties.Settings.Default.ShowMemoryListOnStartup);
            }
            catch (Exception ex)
            {
                Logging.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Reload rereads the stored settings first, which drops any unsaved in-memory changes.
        /// Then the splitter, the memory list visibility and the memory list paths are written, and
        /// everything is saved in one Save call.
        /// </summary>
        internal void SaveSettings()
        {
            Properties.Settings.Default.Reload();
            Properties.Settings.Default.MemoryListSplitterDistance = splitContainer2.SplitterDistance;
            Properties.Settings.Default.ShowMemoryListOnStartup = !splitContainer1.Panel1Collapsed;

            SaveMemoryList();

            Properties.Settings.Default.Save();
        }

        public PLFileListBox()
        {
            InitializeComponent();

            string fontName = "Verdana";
            float fontSize;

            Rectangle scr = Screen.FromControl(this).WorkingArea;

            // Screens whose working area is wider than 1600 pixels get 10-point text, all others
            // 9-point.
            if (scr.Width > 1600)
            {
                fontSize = 10;
            }
            else
            {
                fontSize = 9;
            }

            listBoxMemory.Font = listBoxPlaylist.Font = new Font(fontName, fontSize, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));   // some settings cannot be set during design, like the sizes of the fonts in the playlist

            // A missing or empty FontSizeStyle counts as "Normal". Any value other than "Small" or
            // "Large", compared without case, also ends up as Normal.
            string fontSizeStyle = (Properties.Settings.Default["FontSizeStyle"] != null && !String.IsNullOrEmpty(Properties.Settings.Default.FontSizeStyle)) ? Properties.Settings.Default.FontSizeStyle : "Normal";

            if (fontSizeStyle.Equals("Small", StringComparison.InvariantCultureIgnoreCase))
            {
                ChangeFontSize(FontSizeStyle.Small);
            }
            else if (fontSizeStyle.Equals("Large", StringComparison.InvariantCultureIgnoreCase))
            {
                ChangeFontSize(FontSizeStyle.Large);
            }
            else
            {
                ChangeFontSize(FontSizeStyle.Normal);
            }

            SetListBoxSmoothScroll();
            LoadMessageFilters();

            // Shown unless the setting exists and is false.
            memoryListVisible = (Properties.Settings.Default["ShowMemoryListOnStartup"] == null || Properties.Settings.Default.ShowMemoryListOnStartup);            
            ToggleMemoryListVisibility(memoryListVisible);

            LoadPlaylistColors();

            // These handlers must be attached before any fetch, search or read thread starts, or
            // that thread's results would not reach the lists.
            playlistUpdateThread.FileFetchFinished += new PlaylistUpdateThread.FileFetchFinishedHandler(playlistUpdateThread_FileFetchFinished);
            playlistSearchThread.SearchCompleted += new PlaylistSearchThread.SearchCompletedHandler(playlistSearchThread_SearchCompleted);
            playlistSearchThread.SearchResult += new PlaylistSearchThread.SearchResultFoundHandler(playlistSearchThread_SearchResult);
            memoryListReadThread.ReadedItem += new MemoryListReadThread.ReadedItemHandler(memoryListReadThread_ReadedItem);
            
            // The second panel starts collapsed. LoadPlaylistByFolder and ReloadSelectedList
            // collapse it again on every load.
            splitContainer2.Panel2Collapsed = true;

            doc = new QPScriptDocument();
            doc.ScriptError += new QPScriptDocument.ScriptErrorHandler(doc_ScriptError);
        }

        void doc_ScriptError(Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("Error: Exception when launching batch script:\r\n\r\n" + ex.ToString(), "QPlayer");
        }

        /// <summary>
        /// Each color falls back to its current field value when its setting is missing. The
        /// brushes and pen are rebuilt afterwards because they were created from the older colors.
        /// </summary>
        private void LoadPlaylistColors()
        {
            PlaylistBackColor = (Properties.Settings.Default["Color1"] != null) ? Properties.Settings.Default.Color1 : PlaylistBackColor;
            PlaylistSecondaryBackColor = (Properties.Settings.Default["Color2"] != null) ? Properties.Settings.Default.Color2 : PlaylistSecondaryBackColor;
            PlaylistSeparatorLineColor = (Properties.Settings.Default["Color3"] != null) ? Properties.Settings.Default.Color3 : PlaylistSeparatorLineColor;
            PlaylistForeColor = (Properties.Settings.Default["Color4"] != null) ? Properties.Settings.Default.Color4 : PlaylistForeColor;
            PlaylistSecondaryForeColor = (Properties.Settings.Default["Color5"] != null) ? Properties.Settings.Default.Color5 : PlaylistSecondaryForeColor;
            PlaylistImageBackColor = (Properties.Settings.Default["Color6"] != null) ? Properties.Settings.Default.Color6 : PlaylistImageBackColor;
            PlaylistImageBorderColor = (Properties.Settings.Default["Color7"] != null) ? Properties.Settings.Default.Color7 : PlaylistImageBorderColor;

            playlistForeColorBrush = new SolidBrush(PlaylistForeColor);
            playlistSecondaryForeColorBrush = new SolidBrush(PlaylistSecondaryForeColor);
            playlistImageBorderLinePen = new Pen(PlaylistImageBorderColor);

            UpdatePlaylistColors();
        }
        /// <summary>
        /// When the setting is missing, smooth scrolling is off. The value goes through
        /// SystemParametersInfo as the Windows list box smooth scrolling parameter, which is a
        /// system-wide setting. The playlist is then refreshed to redraw with it.
        /// </summary>
        private void SetListBoxSmoothScroll()
        {
            Boolean useSmoothScroll;

            if (Properties.Settings.Default["UseSmoothScrollListBox"] == null)
            {
                useSmoothScroll = false;
            }
            else
            {
                useSmoothScroll = Properties.Settings.Default.UseSmoothScrollListBox;
            }

            Int32 enabledFlag = (useSmoothScroll) ? 1 : 0;

            Win32.SystemParametersInfo(Win32.SystemParameterInfoAction.SPI_SETLISTBOXSMOOTHSCROLLING, 0, enabledFlag, 0);
            listBoxPlaylist.Refresh();
        }

        /// <summary>
        /// Registers one filter per list box with Application, so each filter sees this
        /// application's messages before they are dispatched.
        /// </summary>
        private void LoadMessageFilters()
        {
            listBoxDragAndDropFilter = new ListBoxDragAndDropFilter(listBoxPlaylist);
            memoryListBoxDragAndDropFilter = new ListBoxDragAndDropFilter(listBoxMemory);

            Application.AddMessageFilter(listBoxDragAndDropFilter);
            Application.AddMessageFilter(memoryListBoxDragAndDropFilter);
        }

        #region Events

        internal event ToggleFullscreenModeHandler ToggleFullscreenMode;

        internal event SelectedTabChangedHandler SelectedTabChanged;

        internal event TransparencyChangedHandler TransparencyChanged;

        internal event SettingsChangedHandler SettingsChanged;

        internal event ApplicationTitleHandler ApplicationTitle;

        internal event TabColorsChangedHandler TabColorsChanged;

        internal event CheckForUpdatesHandler CheckForUpdates;

        #endregion

        internal void SetPlayerInstanceAndEvents(Player player)
        {
            player1 = player;
        }

        /// <summary>
        /// Turns shortcut keys off while the box has focus, and Leave turns them back on. The
        /// placeholder text is cleared, and lastKeyword is emptied so the first typed text triggers
        /// a search.
        /// </summary>
        private void textBoxSearch_Enter(object sender, EventArgs e)
        {
            ChangeShortCutKeysEnableState(false);

            textBoxSearch.BackColor = Color.FromArgb(255, 255, 255);
            textBoxSearch.ForeColor = Color.Black;
            textBoxSearch.Text = "";
            lastKeyword = "";
        }

        /// <summary>
        /// Puts the placeholder text back and turns shortcut keys on again.
        /// </summary>
        private void textBoxSearch_Leave(object sender, EventArgs e)
        {
            ChangeShortCutKeysEnableState(true);

            textBoxSearch.BackColor = Color.FromArgb(227, 221, 224);
            textBoxSearch.ForeColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
            textBoxSearch.Text = "[Enter keyword...]";
        }

        /// <summary>
        /// Escape and Return move focus to the playlist, which fires Leave. F3 searches with the
        /// current text and records it as lastKeyword. Any other key searches only when the text
        /// differs from lastKeyword. In KeyDown the text does not yet include the key being
        /// pressed. Each match replaces the selection with a single selected item.
        /// </summary>
        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                listBoxPlaylist.Focus();
            }
            else if (e.KeyCode == Keys.F3)
            {
                e.Handled = true;

                lastKeyword = textBoxSearch.Text;
                int index = FindString(textBoxSearch.Text, true);

                if (index > -1)
                {
                    listBoxPlaylist.ClearSelected();
                    listBoxPlaylist.SelectedIndex = index;
                }

            }
            else if (lastKeyword != textBoxSearch.Text)
            {
                int index = FindString(textBoxSearch.Text, false);

                if (index > -1)
                {
                    listBoxPlaylist.ClearSelected();
                    listBoxPlaylist.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// With more than one item selected, it returns the first entry of SelectedIndices.
        /// Otherwise it returns SelectedIndex only if it lies within Items. Anything else,
        /// including an exception, gives -1.
        /// </summary>
        internal int GetFirstSelectedIndex(ListBox listBox)
        {
            try
            {
                if (listBox.SelectedIndices != null && listBox.SelectedIndices.Count > 1)
                {
                    return listBox.SelectedIndices[0];
                }
                else if (listBox.SelectedIndex > -1 && listBox.SelectedIndex < listBox.Items.Count)
                {
                    return listBox.SelectedIndex;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Stores the index on the item object itself, so callers can find where the item sits in
        /// the list box. Returns null when nothing is selected.
        /// </summary>
        internal PlaylistFile GetFirstSelectedPlaylistFile(ListBox listBox)
        {
            Int32 firstIndex = GetFirstSelectedIndex(listBox);

            if (firstIndex == -1)
            {
                return null;
            }

            PlaylistFile pf = (PlaylistFile)listBox.Items[firstIndex];
            pf.ListBoxIndex = firstIndex;

            return pf;
        }

        /// <summary>
        /// Returns null for -1 or for an index at or past Items.Count. Otherwise it stamps
        /// ListBoxIndex on the item, like GetFirstSelectedPlaylistFile.
        /// </summary>
        internal PlaylistFile GetPlaylistFile(ListBox listBox, Int32 index)
        {
            if (index == -1 || index >= listBox.Items.Count)
            {
                return null;
            }

            PlaylistFile pf = (PlaylistFile)listBox.Items[index];
            pf.ListBoxIndex = index;

            return pf;
        }

        internal void LoadPlaylistByTabButton(TabButton tabButton, bool clearCache, bool doNotUpdateTabSelections)
        {
            if (tabButton == null)
            {
                throw new Exception("TabButton cannot be null.");
            }

            LoadPlaylistByFolder(tabButton.playlistData.Folder, clearCache, doNotUpdateTabSelections);
        }

        /// <summary>
        /// Always raises SelectedTabChanged when the tab changes, and then gives the playlist
        /// focus.
        /// </summary>
        internal void LoadPlaylistByFolder(String folder, bool clearCache)
        {
            LoadPlaylistByFolder(folder, clearCache, false);
            listBoxPlaylist.Focus();
        }

        /// <summary>
        /// Does nothing when no tab matches the folder. SelectedTabChanged fires only when the
        /// selected tab actually changes and doNotUpdateTabSelections is false. List-based tabs
        /// reuse their cached files unless clearCache is set or there is no cache, in which case a
        /// background fetch starts. Tree tabs unbind the playlist, load the folder into the tree
        /// view and show the not-exists image when the folder is missing.
        /// </summary>
        internal void LoadPlaylistByFolder(String folder, bool clearCache, bool doNotUpdateTabSelections)
        {
            TabButton tb = GetTabButtonByFolder(folder);

            if (tb == null)
            {
                return;
            }

            bool tryToKeepPosition = true;

            lastRootFolder = "";

            if (SelectedTab != tb)
            {
                SelectedTab = tb;

                if (!doNotUpdateTabSelections && SelectedTabChanged != null)
                {
                    SelectedTabChanged(SelectedTab);
                }
            }

            splitContainer2.Panel2Collapsed = true;

            if (tb.playlistData.BrowseMethod != PlaylistData.BROWSEMETHOD.Tree)
            {
                if (!clearCache && playlistDataSourceKeys.Contains(tb.playlistData.Folder))
                {
                    // SelectedTab is already tb at this point, so ReloadSelectedList works on the
                    // tab just chosen.
                    ReloadSelectedList(tryToKeepPosition, clearCache);
                }
                else
                {
                    StartPlaylistUpdateThread(tb, tryToKeepPosition);
                }

                qTreeView1.Visible = false;
            }
            else
            {
                listBoxPlaylist.DataSource = null;

                qTreeView1.Visible = true;
                bool folderExists = qTreeView1.LoadFolder(tb.playlistData.Folder, tb.playlistData.FileTypes);

                if (folderExists)
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new ShowRefreshImageDelegate(ShowRefreshImage), tb, false);
                    }
                    else
                    {
                        tb.HideRefreshImage();
                        tb.HideNotExistsImage();
                    }
                }
                else
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new ShowRefreshImageDelegate(ShowNotExistsImage), tb, true);
                    }
                    else
                    {
                        tb.ShowNotExistsImage();
                    }
                }
            }
        }

        /// <summary>
        /// Works on SelectedTab. Tree tabs reload the tree view. List tabs with clearCache drop
        /// their cache entry first, so the lookup below fails and a fresh fetch starts. A cache hit
        /// is rebound with the current search text when the search box is visible and not empty.
        /// </summary>
        private void ReloadSelectedList(bool tryToKeepPosition, bool clearCache)
        {
            splitContainer2.Panel2Collapsed = true;

            if (SelectedTab.playlistData.BrowseMethod == PlaylistData.BROWSEMETHOD.Tree)
            {
                bool folderExists = qTreeView1.LoadFolder(SelectedTab.playlistData.Folder, SelectedTab.playlistData.FileTypes);

                if (folderExists)
                {
                    if (SelectedTab.InvokeRequired)
                    {
                        SelectedTab.BeginInvoke(new ShowRefreshImageDelegate(ShowRefreshImage), SelectedTab, false);
                    }
                    else
                    {
                        SelectedTab.HideRefreshImage();
                        SelectedTab.HideNotExistsImage();
                    }
                }
                else
                {
                    if (SelectedTab.InvokeRequired)
                    {
                        SelectedTab.BeginInvoke(new ShowRefreshImageDelegate(ShowNotExistsImage), SelectedTab, true);
                    }
                    else
                    {
                        SelectedTab.ShowNotExistsImage();
                    }
                }
            }
            else
            {
                if (clearCache && playlistDataSourceKeys.Contains(SelectedTab.playlistData.Folder))
                {
                    // Removes the same index from both lists to keep them aligned.
                    int index = playlistDataSourceKeys.IndexOf(SelectedTab.playlistData.Folder);
                    playlistDataSourceKeys.RemoveAt(index);
                    playlistDataSourceCache.RemoveAt(index);
                }

                if (SelectedTab == null || SelectedTab.playlistData == null)
                {
                    return;
                }

                if (playlistDataSourceKeys.Contains(SelectedTab.playlistData.Folder))
                {
                    var searchKeyword = (textBoxSearch.Visible && textBoxSearch.Text.Length > 0) ? textBoxSearch.Text : String.Empty;
                    SetPlaylistDataSource((List<PlaylistFile>)playlistDataSourceCache[playlistDataSourceKeys.IndexOf(SelectedTab.playlistData.Folder)], searchKeyword, tryToKeepPosition);
                }
                else
                {
                    this.StartPlaylistUpdateThread(SelectedTab, tryToKeepPosition);
                }
            }
        }

        /// <summary>
        /// Sets folder, file types, position flag and image size on the shared worker before the
        /// thread starts. Movie tabs use separate width and height, TV tabs a square TVImageSize,
        /// and all other tabs a square ImageSize.
        /// </summary>
        private void StartPlaylistUpdateThread(TabButton tb, Boolean tryKeepPosition)
        {
            playlistUpdateThread.RootFolder = tb.playlistData.Folder;
            playlistUpdateThread.FileTypes = tb.playlistData.FileTypes;
            playlistUpdateThread.TryKeepPosition = tryKeepPosition;

            if (tb.playlistData.BrowseMethod == PlaylistData.BROWSEMETHOD.ListBox_Movie)
            {
                playlistUpdateThread.ImageSizeH = MovieImageSizeH;
                playlistUpdateThread.ImageSizeW = MovieImageSizeW;
            }
            else if (tb.playlistData.BrowseMethod == PlaylistData.BROWSEMETHOD.ListBox_TV)
            {
                playlistUpdateThread.ImageSizeH = TVImageSize;
                playlistUpdateThread.ImageSizeW = TVImageSize;
            }
            else
            {
                playlistUpdateThread.ImageSizeH = ImageSize;
                playlistUpdateThread.ImageSizeW = ImageSize;
            }

            ShowRefreshInvoke(tb);

            ThreadStart tsPlaylistUpdateThread = new ThreadStart(playlistUpdateThread.GetFiles);
            Thread oldThread;

            // An older fetch for the same folder is aborted and removed before the new one is
            // added. Hashtable.Add throws on a key that already exists.
            if (playlistUpdateThreads.ContainsKey(tb.playlistData.Folder))
            {
                oldThread = (Thread)playlistUpdateThreads[tb.playlistData.Folder];
                playlistUpdateThreads.Remove(tb.playlistData.Folder);

                if (oldThread != null)
                {
                    oldThread.Abort();
                    oldThread = null;
                }
            }

            Thread t = new Thread(tsPlaylistUpdateThread);
            t.Name = "QPlayer get playlist files thread";

            playlistUpdateThreads.Add(tb.playlistData.Folder, t);
            t.Start();
        }

        /// <summary>
        /// Finds the tab through the first item's RootFolder, not through SelectedTab, so the data
        /// goes to the tab whose files are shown. It saves the first selected index, and the item
        /// at point (5, 5) as the first visible row. An empty list or an unmatched folder changes
        /// nothing.
        /// </summary>
        private void CopyListBoxSelectionDataToSelectedTabButton()
        {
            if (listBoxPlaylist.Items.Count == 0)
            {
                return;
            }

            PlaylistFile pfFile = (PlaylistFile)listBoxPlaylist.Items[0];
            TabButton tb = GetTabButtonByFolder(pfFile.RootFolder);

            if (tb == null)
            {
                return;
            }

            tb.playlistData.LastSelectedIndex = GetFirstSelectedIndex(listBoxPlaylist);
            tb.playlistData.LastFirstVisibleIndex = listBoxPlaylist.IndexFromPoint(5, 5);
        }

        /// <summary>
        /// Returns the first tab whose FolderEquals accepts the folder, or null. Cast requires
        /// every control in Tabs to be a TabButton.
        /// </summary>
        private TabButton GetTabButtonByFolder(string folder)
        {
            return Tabs.Controls.Cast<TabButton>().Where(tb => tb.playlistData.FolderEquals(folder)).FirstOrDefault();
        }

        /// <summary>
        /// Raised on the fetch thread. It re-posts itself to the UI thread and returns, so
        /// everything below runs on the UI thread. The old cache entry is dropped. A new entry is
        /// added only when the tab still exists and the folder exists, so a missing folder is
        /// fetched again next time. The files are shown only when the tab is still selected, so
        /// fetches for background tabs just fill the cache.
        /// </summary>
        private void playlistUpdateThread_FileFetchFinished(List<PlaylistFile> files, string rootFolder, bool folderExists, bool tryToKeepPosition, bool recursive)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PlaylistUpdateThread.FileFetchFinishedHandler(playlistUpdateThread_FileFetchFinished), files, rootFolder, folderExists, tryToKeepPosition, recursive);
                return;
            }

            if (playlistDataSourceKeys.Contains(rootFolder))
            {
                // Takes the index before removing the key, so the same position is removed from
                // the cache.
                playlistDataSourceCache.RemoveAt(playlistDataSourceKeys.IndexOf(rootFolder));
                playlistDataSourceKeys.Remove(rootFolder);
            }

            TabButton tb = GetTabButtonByFolder(rootFolder);
            
            if (tb != null)
            {
                if(folderExists)
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new ShowRefreshImageDelegate(ShowRefreshImage), tb, false );
                    }
                    else
                    {
                        tb.HideRefreshImage();
                        tb.HideNotExistsImage();
                    }
                }
                else
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new ShowRefreshImageDelegate(ShowNotExistsImage), tb, true);
                    }
                    else
                    {
                        tb.ShowNotExistsImage();
                    }
                }

                if(folderExists)
                {
                    playlistDataSourceKeys.Add(rootFolder);
                    playlistDataSourceCache.Add(files);
                }

                if (tb == SelectedTab)
                {
                    var searchKeyword = (textBoxSearch != null && textBoxSearch.Visible && textBoxSearch.Text.Length > 0) ? textBoxSearch.Text : String.Empty;
                    SetPlaylistDataSource(files, searchKeyword, tryToKeepPosition);
                }
            }

            // Clears this folder's thread entry so the next load starts a new thread. Any
            // exception from Abort is ignored, so the entry is still removed.
            if (playlistUpdateThreads.ContainsKey(rootFolder))
            {
                Thread oldThread = (Thread)playlistUpdateThreads[rootFolder];

                if (oldThread != null)
                {
                    try
                    {
                        oldThread.Abort();
                    }
                    catch
                    {
                    }

                    oldThread = null;
                }

                playlistUpdateThreads.Remove(rootFolder);
            }
        }
    }
}
