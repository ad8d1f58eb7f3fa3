/*
 * Exercises the playlist side of the player through xUnit facts: a folder read that groups audio
 * files by album, tab refresh and not-found marks, the new and edit playlist dialogs, tab
 * reordering and folder drops, tab scrolling, the tree browse method, refresh, export and import,
 * search and font size. Each fact builds a music library and playlist settings with the Music
 * helpers, opens a QPlayerWindow inside Ui.Run and drives handlers by their names through Ui.Call,
 * reading fields by name with Ui.Get. Background reads are awaited with Ui.WaitFor before their
 * results are asserted. Dialogs are answered ahead of time through Ui.AnswerDialogs, so a handler
 * that opens one can return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QPlayer;
using WelsaRio;
using WelsaRio.Properties;
using Xunit;

namespace Tests
{
    public class QPlayerPlaylistTests
    {
        /// <summary>
        /// Gives each tab's caption in the strip's control order, which the assertions treat as the
        /// playlist order; Cast throws if any child of Tabs is not a TabButton.
        /// </summary>
        private static string[] TabNames(QPlayerWindow window)
        {
            return window.List.Tabs.Controls.Cast<TabButton>().Select(t => t.Text).ToArray();
        }

        /// <summary>
        /// Calls the tab's drop handler with a built DragEventArgs, so no real mouse drag is
        /// needed: key state and coordinates are zero, allowed effects All, chosen effect Move. The
        /// data object decides what the drop means, a TabButton to reorder or a FileDrop of folder
        /// paths to add a playlist.
        /// </summary>
        private static void DropOnTab(TabButton tab, DataObject data)
        {
            Ui.Call(tab, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
        }

        [Fact]
        public void AFolderIsReadAlbumByAlbumWithTheAlbumPicture()
        {
            // The assertions expect three songs in a fresh library: 01 First and 02 Second under
            // Artist/Album One, and 03 Third under Other.
            string music = Music.Library();
            // The song list below stays at three, so this extra file in Album One is not read as a
            // song, and only that album ends with a thumbnail.
            Music.Wav(music, "Artist/Album One/cover.txt", 0);
            // The root ends in a backslash, the patterns cover both letter cases of the extension,
            // and ImageSizeW and ImageSizeH set the thumbnail size checked below.
            var thread = new PlaylistUpdateThread { RootFolder = music + "\\", FileTypes = new[] { "*.wav", "*.WAV" }, TryKeepPosition = true, ImageSizeW = 98, ImageSizeH = 145 };
            List<PlaylistFile> files = null;
            bool exists = false;
            // The handler only records the results; they are asserted right after GetFiles
            // returns, so the event must have fired by then.
            thread.FileFetchFinished += (found, root, folderExists, keep, recursive) => { files = found; exists = folderExists; };
            thread.GetFiles();
            Assert.True(exists);
            Assert.Equal(new[] { "01 First", "02 Second", "03 Third" }, files.Select(f => f.SongTitle));
            // FirstAlbumFile marks where an album starts: true for 01 First, false for 02 Second
            // in the same album, true again for 03 Third under Other.
            Assert.Equal(new[] { true, false, true }, files.Select(f => f.FirstAlbumFile));
            // Title joins the folders below the root and the file name with " - ", and AlbumTitle
            // is that path without the file, so a file one level deep gets only the Other prefix.
            Assert.Equal(new[] { "Artist - Album One - 01 First.wav", "Other - 03 Third.wav" }, new[] { files[0].Title, files[2].Title });
            Assert.Equal(new[] { "Artist - Album One", "Other" }, new[] { files[0].AlbumTitle, files[2].AlbumTitle });
            Assert.Equal(new System.Drawing.Size(98, 145), files[0].AlbumThumbImage.Size);
            // The Other album has no picture file, so its thumbnail stays null.
            Assert.Null(files[2].AlbumThumbImage);

            // The same thread object is reused with a folder that does not exist; the event still
            // fires, with folderExists false and an empty list rather than null.
            thread.RootFolder = Path.Combine(music, "gone");
            thread.GetFiles();
            Assert.False(exists);
            Assert.Empty(files);
        }

        [Fact]
        public void TheTabShowsItsRefreshMarkWhileReadingAndItsNotFoundMarkForAFolderThatIsGone()
        {
            string music = Music.Library();
            // A path under the temp folder that is never created, so the second playlist points at
            // a folder that is gone.
            string gone = Path.Combine(Ui.TempFolder(), "gone");
            Music.UsePlaylists(music, gone);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var tab = (TabButton)window.List.Tabs.Controls[0];
                    // The refreshing mark is set by hand first, so the wait below proves the
                    // update command clears it once its read ends.
                    Ui.Call(window.List, "ShowRefreshInvoke", tab);
                    Assert.True(Ui.Get<bool>(tab, "refreshing"));
                    Ui.Call(window.List, "menuItemUpdateList_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => !Ui.Get<bool>(tab, "refreshing")));

                    var missing = (TabButton)window.List.Tabs.Controls[1];
                    // Loading the missing folder's tab sets notExists instead of leaving the
                    // refresh mark on, and no files are shown.
                    window.List.LoadPlaylistByTabButton(missing, false, false);
                    Assert.True(Ui.WaitFor(() => Ui.Get<bool>(missing, "notExists")));
                    Assert.False(Ui.Get<bool>(missing, "refreshing"));
                    Assert.Empty(window.Files);
                }
            });
        }

        [Fact]
        public void NewPlaylistAddsAndSelectsItsTabAndCancelAddsNothing()
        {
            string music = Music.Library();
            string other = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // Cancel is answered first, so the new-playlist dialog closes with only the
                    // original tab left.
                    Ui.AnswerDialogs(DialogResult.Cancel);
                    Ui.Call(window.Playlist, "labelPlaylistNew_Click", null, EventArgs.Empty);
                    Assert.Single(TabNames(window));

                    // The OK answer fills name and folder, then awaits the file-type finder
                    // filling in *.wav from the library's .wav files before it sets the browse
                    // method, turns search off and presses OK.
                    Ui.AnswerDialogs(DialogResult.OK, dialog =>
                    {
                        Ui.Get<TextBox>(dialog, "textBoxName").Text = "Other music";
                        Ui.Get<TextBox>(dialog, "textBoxFolder").Text = other;
                        Ui.Call(dialog, "buttonFindFileTypes_Click", null, EventArgs.Empty);
                        Assert.True(Ui.WaitFor(() => Ui.Get<TextBox>(dialog, "textBoxFileTypes").Text == "*.wav"));
                        Ui.Get<ComboBox>(dialog, "comboBoxBrowseMethod").SelectedItem = PlaylistData.BROWSEMETHOD.ListBox_TV;
                        Ui.Get<CheckBox>(dialog, "checkBoxAllowSearch").Checked = false;
                        Ui.Call(dialog, "buttonOk_Click", null, EventArgs.Empty);
                    });
                    Ui.Call(window.Playlist, "labelPlaylistNew_Click", null, EventArgs.Empty);
                    // The new tab is appended after the existing one, whose caption is its
                    // folder's name, and it becomes selected, so its three files are read into the
                    // list.
                    Assert.Equal(new[] { Path.GetFileName(music), "Other music" }, TabNames(window));
                    Assert.Equal("Other music", window.List.SelectedTab.Text);
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 3 && window.Files[0].RootFolder == other));
                    // The new playlist is the last saved entry and keeps the file types, browse
                    // method and search flag from the dialog.
                    PlaylistData saved = SettingsBL.GetPlaylists().Last();
                    Assert.Equal(new[] { "*.wav" }, saved.FileTypes);
                    Assert.Equal(PlaylistData.BROWSEMETHOD.ListBox_TV, saved.BrowseMethod);
                    Assert.False(saved.AllowSearch);
                }
            });
        }

        [Fact]
        public void TabsAreEditedDeletedReorderedDroppedAndScrolled()
        {
            string first = Music.Library();
            string second = Music.Library();
            string dropped = Music.Library();
            Music.UsePlaylists(first, second);
            // Search is turned off for the second playlist before the window opens, so the reorder
            // below can show each playlist carrying its own settings.
            List<PlaylistData> playlists = SettingsBL.GetPlaylists();
            playlists[1].AllowSearch = false;
            SettingsBL.SavePlaylists(playlists);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var tabs = window.List.Tabs;
                    // Edit and delete act on the tab the context menu was opened for, so that
                    // field is set by hand to pick the tab.
                    Ui.Set(window.Playlist, "contextMenuSelectedButton", tabs.Controls[0]);
                    Ui.AnswerDialogs(DialogResult.OK, dialog =>
                    {
                        Ui.Get<TextBox>(dialog, "textBoxName").Text = "Renamed";
                        Ui.Call(dialog, "buttonOk_Click", null, EventArgs.Empty);
                    });
                    Ui.Call(window.Playlist, "editPlaylistToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "Renamed", Path.GetFileName(second) }, TabNames(window));

                    // Dropping the first tab onto the second moves it behind; both the captions
                    // and the saved list swap, and AllowSearch false moves to the front with its
                    // playlist.
                    DropOnTab((TabButton)tabs.Controls[1], new DataObject(tabs.Controls[0]));
                    Assert.Equal(new[] { Path.GetFileName(second), "Renamed" }, TabNames(window));
                    Assert.Equal(new[] { second, first }, SettingsBL.GetPlaylists().Select(p => p.Folder));
                    Assert.Equal(new[] { false, true }, SettingsBL.GetPlaylists().Select(p => p.AllowSearch));

                    // A folder dropped from outside adds a third playlist; its folder gains a
                    // trailing backslash and its types are found from the files in it.
                    DropOnTab((TabButton)tabs.Controls[0], new DataObject(DataFormats.FileDrop, new[] { dropped }));
                    Assert.Equal(3, tabs.Controls.Count);
                    PlaylistData added = SettingsBL.GetPlaylists().Last();
                    Assert.Equal(dropped + "\\", added.Folder);
                    Assert.Equal(new[] { "*.wav" }, added.FileTypes);

                    // Picks the dropped playlist at index 2 for deletion, leaving two saved
                    // playlists.
                    Ui.Set(window.Playlist, "contextMenuSelectedButton", tabs.Controls[2]);
                    Ui.Call(window.Playlist, "deletePlaylistToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.Equal(2, SettingsBL.GetPlaylists().Count);

                    // Narrows the strip to just over one tab's width, so the tabs overflow and the
                    // next arrow shows.
                    tabs.Width = tabs.Controls[0].Width + 10;
                    Assert.True(Ui.Get<Label>(window.Playlist, "labelPlaylistNext").Visible);
                    // MouseDown then MouseUp on the next arrow scrolls one tab: top index 1, the
                    // second tab at or past the left edge and the first pushed out to the left;
                    // the previous arrow's MouseDown alone brings it back to 0.
                    Ui.Call(window.Playlist, "labelPlaylistNext_MouseDown", null, null);
                    Ui.Call(window.Playlist, "labelPlaylistNext_MouseUp", null, null);
                    Assert.Equal(1, tabs.GetTopIndex());
                    Assert.True(tabs.Controls[1].Left >= 0 && tabs.Controls[0].Right <= 0);
                    Assert.True(Ui.Get<Label>(window.Playlist, "labelPlaylistPrev").Visible);
                    Ui.Call(window.Playlist, "labelPlaylistPrev_MouseDown", null, null);
                    Assert.Equal(0, tabs.GetTopIndex());
                }
            });
        }

        [Fact]
        public void TheTreeBrowseMethodShowsTheFolderAndPlaysADoubleClickedFile()
        {
            string music = Music.Library();
            // A single playlist saved with the Tree browse method, so the window shows the tree
            // view.
            SettingsBL.SavePlaylists(new List<PlaylistData> { new PlaylistData { Name = "Tree", Folder = music, FileTypes = new[] { "*.wav" }, BrowseMethod = PlaylistData.BROWSEMETHOD.Tree } });
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var tree = Ui.Get<qTreeView>(window.List, "qTreeView1");
                    Assert.True(tree.Visible);
                    // Top nodes are the library's subfolders, and Other holds 03 Third.wav as its
                    // first child.
                    Assert.Equal(new[] { "Artist", "Other" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    TreeNode file = tree.Nodes[1].Nodes[0];
                    Assert.Equal("03 Third.wav", file.Text);
                    tree.SelectedNode = file;
                    // Selecting a node writes a status line starting with the file name in upper
                    // case followed by its creation details.
                    Assert.StartsWith("03 THIRD.WAV :: CREATED", window.Status);
                    // Double-clicking plays the selected node's file; playback is stopped before
                    // the window is disposed.
                    Ui.Call(window.List, "qTreeView1_DoubleClick", null, EventArgs.Empty);
                    Assert.Equal("03 Third.wav", window.Playing);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void RefreshingAListReadsTheFolderAgainAndKeepsTheSelection()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // A fourth file is added to the first album after 02 Second is selected; after
                    // the update the list holds four files and the selected index is still 1.
                    window.Select("02 Second.wav");
                    Music.Wav(music, "Artist/Album One/00 Zero.wav", 1);
                    Ui.Call(window.List, "menuItemUpdateList_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 4));
                    Assert.Equal(1, window.List.listBoxPlaylist.SelectedIndex);

                    Music.Wav(music, "Other/04 Fourth.wav", 1);
                    // Update-all reads the folder again as well, picking up the fifth file.
                    Ui.Call(window.List, "menuItemUpdateAll_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 5));
                }
            });
        }

        [Fact]
        public void PlaylistsAreExportedAndImportedAndAnInvalidFileIsReported()
        {
            string music = Music.Library();
            string other = Music.Library();
            Music.UsePlaylists(music, other);
            // Path given to the export dialog; both imports below read the same file.
            string export = Path.Combine(Ui.TempFolder(), "playlists.qml");
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // The file dialog answer picks the export path, and the written XML holds one
                    // Playlist element per playlist, two here.
                    Ui.AnswerDialogs(DialogResult.OK, TestHome.FileDialogAnswer(export));
                    Ui.Call(window.Playlist, "buttonExport_Click", null, EventArgs.Empty);
                    Assert.Equal(2, System.Xml.Linq.XElement.Load(export).Elements("Playlist").Count());

                    // Settings are cut to one playlist; the import then leaves both folders in
                    // export order and both tabs back.
                    Music.UsePlaylists(music);
                    Ui.Call(window.Playlist, "buttonImport_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { music, other }, SettingsBL.GetPlaylists().Select(p => p.Folder));
                    Assert.Equal(2, window.List.Tabs.Controls.Count);

                    // A root with no Playlist elements is reported as invalid, and the two saved
                    // playlists stay.
                    File.WriteAllText(export, "<Playlists><Other /></Playlists>");
                    var messages = Ui.AnswerDialogs(DialogResult.OK, TestHome.FileDialogAnswer(export));
                    Ui.Call(window.Playlist, "buttonImport_Click", null, EventArgs.Empty);
                    Assert.Contains("Invalid import playlist.", messages);
                    Assert.Equal(2, SettingsBL.GetPlaylists().Count);
                }
            });
        }

        [Fact]
        public void TheSearchBoxJumpsToTheFirstMatchAndF3ToTheNext()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var search = Ui.Get<TextBox>(window.List, "textBoxSearch");
                    // A key in the search box jumps to the first title containing Album, index 0,
                    // and F3 to the next match, index 1; ot finds Other only because case is
                    // ignored, landing on 03 Third.
                    search.Text = "Album";
                    Ui.Call(window.List, "textBoxSearch_KeyDown", search, new KeyEventArgs(Keys.M));
                    Assert.Equal(0, window.List.listBoxPlaylist.SelectedIndex);
                    Ui.Call(window.List, "textBoxSearch_KeyDown", search, new KeyEventArgs(Keys.F3));
                    Assert.Equal(1, window.List.listBoxPlaylist.SelectedIndex);
                    search.Text = "ot";
                    Ui.Call(window.List, "textBoxSearch_KeyDown", search, new KeyEventArgs(Keys.T));
                    Assert.Equal(window.IndexOf("03 Third.wav"), window.List.listBoxPlaylist.SelectedIndex);
                }
            });
        }

        [Fact]
        public void FontSizeButtonsRedrawTheListsAtThatSizeAndKeepIt()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // Plus switches to Large: the list and the memory view go to 13 points, the
                    // style is saved and the plus button is disabled; Normal returns to 11 points.
                    Ui.Call(window.List, "playListButtonFontSizePlus_Click", null, EventArgs.Empty);
                    Assert.Equal(13f, window.List.listBoxPlaylist.Font.Size);
                    Assert.Equal(13f, window.Memory.Font.Size);
                    Assert.Equal("Large", Settings.Default.FontSizeStyle);
                    Assert.False(Ui.Get<Control>(window.List, "playListButtonFontSizePlus").Enabled);
                    Ui.Call(window.List, "playListButtonFontSizeNormal_Click", null, EventArgs.Empty);
                    Assert.Equal(11f, window.List.listBoxPlaylist.Font.Size);
                    Assert.Equal("Normal", Settings.Default.FontSizeStyle);
                }
            });
        }
    }
}
