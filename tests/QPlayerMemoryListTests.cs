/*
 * Exercises the memory list of a QPlayerWindow and the file commands of its playlist menu by
 * calling private handlers by name through Ui.Call and reading private fields through Ui.Get. Each
 * test first builds a fresh music library with Music.Library and points the playlists at it, then
 * works inside Ui.Run and disposes the window at the end. A dialog is answered by Ui.AnswerDialogs
 * before the call that opens it. Refreshes and searches finish later, so those results are polled
 * with Ui.WaitFor. The helpers build drag data that carries a source marker and drop arguments in
 * screen coordinates, which the drop handlers expect.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WelsaRio;
using WelsaRio.Properties;
using Xunit;

namespace Tests
{
    public class QPlayerMemoryListTests
    {
        /// <summary>
        /// Returns only the file names, so the assertions do not depend on the temporary library
        /// root; the cast expects every memory list item to be a PlaylistFile.
        /// </summary>
        private static string[] MemoryNames(QPlayerWindow window)
        {
            return window.Memory.Items.Cast<PlaylistFile>().Select(f => Path.GetFileName(f.Path)).ToArray();
        }

        /// <summary>
        /// DragEventArgs take screen coordinates, so the client point is converted against the
        /// target first; a keyState of 0 means no key or mouse button is held, Copy and Move are
        /// allowed and Move is the chosen effect.
        /// </summary>
        private static DragEventArgs Drop(Control target, IDataObject data, Point clientPoint)
        {
            Point screen = target.PointToScreen(clientPoint);
            return new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.Move);
        }

        /// <summary>
        /// Tags the file drop with the id of the named ListBoxDragAndDropFilter of the playlist
        /// control, stored under the filter class's DragSourceFormat key, so the drop handler can
        /// tell which list the drag started in. Given no paths, the FileDrop entry holds an empty
        /// array.
        /// </summary>
        private static DataObject DragFrom(QPlayerWindow window, string filterName, params string[] paths)
        {
            var data = new DataObject(DataFormats.FileDrop, paths);
            var filter = Ui.Get<ListBoxDragAndDropFilter>(window.List, filterName);
            data.SetData(Ui.Get<string>(typeof(ListBoxDragAndDropFilter), "DragSourceFormat"), Ui.Get<string>(filter, "id"));
            return data;
        }

        /// <summary>
        /// Clears the selection first so that only the given indexes end up selected.
        /// </summary>
        private static void SelectMemory(QPlayerWindow window, params int[] indexes)
        {
            window.Memory.ClearSelected();
            foreach (int index in indexes)
                window.Memory.SetSelected(index, true);
        }

        [Fact]
        public void FilesComeToTheMemoryListFromTheMenuAndFromDrops()
        {
            string music = Music.Library();
            // The playlist root is given here with a trailing separator, and the files below are
            // still found under it.
            Music.UsePlaylists(music + Path.DirectorySeparatorChar);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("03 Third.wav");
                    // One selected file is sent, and the title reports the count as "1file(s)".
                    Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                    Assert.Contains("Added to memorylist - 1file(s)", window.Title);

                    window.Select("01 First.wav");
                    // Builds the send-to submenu for the current selection. Its last entry adds
                    // the rest of the album, so 01 and 02 follow the 03 that is already there.
                    Ui.Call(window.List, "CreateSendToClipboardListMenu", true);
                    MenuItem album = Ui.Get<MenuItem>(window.List, "menuItemSendToClipboardList").MenuItems.Cast<MenuItem>().Last();
                    album.PerformClick();
                    Assert.Equal(new[] { "03 Third.wav", "01 First.wav", "02 Second.wav" }, MemoryNames(window));
                    // Files added through the album entry carry an album thumbnail.
                    Assert.NotNull(window.Memory.Items.Cast<PlaylistFile>().ElementAt(1).AlbumThumbImage);

                    // A drag that starts in the main playlist and holds the Other folder is
                    // dropped at the top left of the memory list. The folder's file is appended,
                    // so the count goes from 3 to 4.
                    var fromList = DragFrom(window, "listBoxDragAndDropFilter", Path.Combine(music, "Other"));
                    Ui.Call(window.List, "listBoxMemory_DragDrop", window.Memory, Drop(window.Memory, fromList, Point.Empty));
                    Assert.Equal("03 Third.wav", MemoryNames(window).Last());
                    Assert.Equal(4, window.Memory.Items.Count);
                }
            });
        }

        [Fact]
        public void MemoryListItemsAreMovedRemovedClearedAndPlayedOut()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // Sending the three files one at a time fills the memory list as First,
                    // Second, Third.
                    foreach (string name in new[] { "01 First.wav", "02 Second.wav", "03 Third.wav" })
                    {
                        window.Select(name);
                        Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                    }
                    // The selected item 2 (Third) is dragged within the memory list, marked by its
                    // own filter, onto the first item. It moves to the top without being copied,
                    // so there are still three entries.
                    SelectMemory(window, 2);
                    var own = DragFrom(window, "memoryListBoxDragAndDropFilter", Path.Combine(music, "Other", "03 Third.wav"));
                    Point first = window.Memory.GetItemRectangle(0).Location;
                    // The 2-pixel offset puts the drop point inside the first item's rectangle
                    // rather than on its edge.
                    Ui.Call(window.List, "listBoxMemory_DragDrop", window.Memory, Drop(window.Memory, own, new Point(first.X + 2, first.Y + 2)));
                    Assert.Equal(new[] { "03 Third.wav", "01 First.wav", "02 Second.wav" }, MemoryNames(window));

                    SelectMemory(window, 2);
                    // Selected item 2 (Second) goes to the top: Second, Third, First.
                    Ui.Call(window.List, "menuItemMoveSelectedFilesToTop_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "02 Second.wav", "03 Third.wav", "01 First.wav" }, MemoryNames(window));

                    SelectMemory(window, 1);
                    // This remove handler acts on the memory list selection, so item 1 (Third) is
                    // dropped.
                    Ui.Call(window.List, "menuItemRemoveFileFromPlaylist_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "02 Second.wav", "01 First.wav" }, MemoryNames(window));

                    SelectMemory(window, 0);
                    // A memory list drag dropped on the clear button removes only the selected
                    // item 0 (Second), not the whole list.
                    Ui.Call(window.List, "playListButtonMemoryListClear_DragDrop", null, Drop(window.Memory, DragFrom(window, "memoryListBoxDragAndDropFilter"), Point.Empty));
                    Assert.Equal(new[] { "01 First.wav" }, MemoryNames(window));

                    // After this click the setting is on. Double-clicking an item then plays it
                    // and takes it out of the list, which leaves the list empty.
                    Ui.Call(window.List, "playListButtonMemorylistDoNotRemovePlayed_Click", null, EventArgs.Empty);
                    Assert.True(Settings.Default.RemovePlayedFilesFromMemoryList);
                    SelectMemory(window, 0);
                    Ui.Call(window.List, "listBoxMemory_DoubleClick", null, EventArgs.Empty);
                    Assert.Equal("01 First.wav", window.Playing);
                    Assert.Empty(window.Memory.Items);
                    window.Player.BAStop();
                    // The other button turns the setting back off.
                    Ui.Call(window.List, "playListButtonMemorylistRemovePlayed_Click", null, EventArgs.Empty);
                    Assert.False(Settings.Default.RemovePlayedFilesFromMemoryList);

                    window.Select("01 First.wav");
                    Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                    // A plain click on the clear button empties the whole list.
                    Ui.Call(window.List, "playListButtonMemoryListClear_Click", null, EventArgs.Empty);
                    Assert.Empty(window.Memory.Items);
                }
            });
        }

        [Fact]
        public void TheMemoryListIsSavedToAndLoadedFromM3uAndKeptWhenTheProgramCloses()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            string m3u = Path.Combine(music, "Artist", "saved.m3u");
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("02 Second.wav");
                    Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                    // The save dialog is pre-answered with the target m3u path in the Artist
                    // folder.
                    Ui.AnswerDialogs(DialogResult.OK, TestHome.FileDialogAnswer(m3u));
                    Ui.Call(window.List, "playListButtonMemoryListSave_Click", null, EventArgs.Empty);
                    // A file below the playlist's folder is written as a relative path with
                    // forward slashes, while the one in Other is written as an absolute path.
                    Assert.Equal(new[] { "Album One/02 Second.wav", Path.Combine(music, "Other", "03 Third.wav") }, File.ReadAllLines(m3u));

                    // Loading skips the "#comment" line and resolves "../Other" against the m3u's
                    // folder, which gives three entries.
                    File.AppendAllText(m3u, "#comment\n../Other/03 Third.wav\n");
                    window.Memory.Items.Clear();
                    Ui.Call(window.List, "playListButtonMemoryListLoad_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "02 Second.wav", "03 Third.wav", "03 Third.wav" }, MemoryNames(window));
                    // "Arti" is a name prefix of "Artist" but not a parent of it. Saving from
                    // there writes Album One's file as an absolute path, so relative paths are
                    // used only for real subfolders.
                    string sibling = Path.Combine(music, "Arti", "sibling.m3u");
                    Directory.CreateDirectory(Path.GetDirectoryName(sibling));
                    Ui.AnswerDialogs(DialogResult.OK, TestHome.FileDialogAnswer(sibling));
                    Ui.Call(window.List, "playListButtonMemoryListSave_Click", null, EventArgs.Empty);
                    Assert.Equal(Path.Combine(music, "Artist", "Album One", "02 Second.wav"), File.ReadAllLines(sibling)[0]);
                }
            });
            // After the window is disposed, the three memory list files are kept in the settings.
            // Slashes are normalised before the path is compared.
            Assert.Equal(3, Settings.Default.MemoryListFiles.Count);
            Assert.Equal(Path.Combine(music, "Artist", "Album One", "02 Second.wav"), Settings.Default.MemoryListFiles[0].Replace("\\", "/").Replace("//", "/"));
        }

        [Fact]
        public void SearchingThePlaylistsFillsTheMemoryList()
        {
            string music = Music.Library();
            string hidden = Music.Library();
            // Both libraries hold the same files, but only the first allows search. Matches must
            // therefore come from the first library alone.
            SettingsBL.SavePlaylists(new[] { music, hidden }.Select(f => new QPlayer.PlaylistData { Name = "x", Folder = f, FileTypes = new[] { "*.wav" }, AllowSearch = f == music }).ToList());
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var keyword = Ui.Get<TextBox>(window.List, "textBoxMemoryListKeyword");
                    // The quoted phrase and the loose word must both match. Only 01 First lies
                    // under "Album One", so it is the single result.
                    keyword.Text = "\"album one\" first";
                    Ui.Call(window.List, "textBoxMemoryListKeyword_KeyDown", keyword, new KeyEventArgs(Keys.Return));
                    // The search button becomes visible again once the search has finished.
                    Assert.True(Ui.WaitFor(() => Ui.Get<Control>(window.List, "playListButtonSearch").Visible));
                    Assert.Equal(new[] { "01 First.wav" }, MemoryNames(window));

                    keyword.Text = "third";
                    // Shift with Return appends the new results to the list instead of replacing
                    // them. The added Third comes from the searchable library, which its
                    // RootFolder shows.
                    Ui.Call(window.List, "textBoxMemoryListKeyword_KeyDown", keyword, new KeyEventArgs(Keys.Return | Keys.Shift));
                    Assert.True(Ui.WaitFor(() => window.Memory.Items.Count == 2));
                    Assert.Equal(music, ((PlaylistFile)window.Memory.Items[1]).RootFolder);

                    keyword.Text = "second";
                    Ui.Call(window.List, "textBoxMemoryListKeyword_KeyDown", keyword, new KeyEventArgs(Keys.Return));
                    // While a search runs, the abort button sits exactly where the search button
                    // was. Aborting swaps them back.
                    Assert.Equal(Ui.Get<Control>(window.List, "playListButtonSearch").Location, Ui.Get<Control>(window.List, "playListButtonAbortSearch").Location);
                    Ui.Call(window.List, "playListButtonAbortSearch_Click", null, EventArgs.Empty);
                    Assert.True(Ui.Get<Control>(window.List, "playListButtonSearch").Visible);
                    Assert.False(Ui.Get<Control>(window.List, "playListButtonAbortSearch").Visible);

                    keyword.Text = "";
                    // Waits the full 300 ms, since the condition never holds, so that any earlier
                    // search can settle before the list is cleared.
                    Ui.WaitFor(() => false, 300);
                    window.Memory.Items.Clear();
                    Ui.Call(window.List, "textBoxMemoryListKeyword_KeyDown", keyword, new KeyEventArgs(Keys.Return));
                    Ui.WaitFor(() => false, 300);
                    // An empty keyword adds nothing to the list.
                    Assert.Empty(window.Memory.Items);
                }
            });
        }

        [Fact]
        public void TheMemoryListIsShownAndHidden()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var split = Ui.Get<SplitContainer>(window.List, "splitContainer1");
                    bool collapsed = split.Panel1Collapsed;
                    // The menu item and the button each flip Panel1Collapsed, so two clicks bring
                    // back the starting state.
                    Ui.Call(window.List, "menuItemToggleMemoryList_Click", null, EventArgs.Empty);
                    Assert.Equal(!collapsed, split.Panel1Collapsed);
                    Ui.Call(window.List, "playListButtonShowHideMemoryList_Click", null, EventArgs.Empty);
                    Assert.Equal(collapsed, split.Panel1Collapsed);
                }
            });
        }

        [Fact]
        public void CopiedFilesArePastedIntoTheMemoryListAndMovedFilesLeaveTheirFolder()
        {
            string music = Music.Library();
            string target = Path.Combine(music, "Target");
            Directory.CreateDirectory(target);
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("02 Second.wav");
                    Ui.Call(window.List, "menuItemFileCut_Click", null, EventArgs.Empty);
                    // Cut puts a "Preferred DropEffect" stream on the clipboard, and its first
                    // four bytes hold the Move effect as an Int32.
                    var effect = (MemoryStream)Clipboard.GetDataObject().GetData("Preferred DropEffect");
                    Assert.Equal((int)DragDropEffects.Move, BitConverter.ToInt32(effect.ToArray(), 0));
                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemFileCopy_Click", null, EventArgs.Empty);
                    // Pasting the copied file puts it into the memory list.
                    Ui.Call(window.List, "menuItemFilePaste_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "03 Third.wav" }, MemoryNames(window));

                    window.Select("01 First.wav");
                    // The folder dialog is answered by setting its SelectedPath to the Target
                    // folder.
                    Ui.AnswerDialogs(DialogResult.OK, dialog => Ui.Get<FolderBrowserDialog>(window.List, "folderBrowserDialog1").SelectedPath = target);
                    Ui.Call(window.List, "menuItemMoveSelectedItems_Click", null, EventArgs.Empty);
                    Assert.True(File.Exists(Path.Combine(target, "01 First.wav")));
                    // The playlist picks up the moved file later, under a path that uses forward
                    // slashes.
                    Assert.True(Ui.WaitFor(() => window.Files.Any(f => f.Path.EndsWith("Target/01 First.wav"))));
                }
            });
        }

        [Fact]
        public void FilesAndFoldersAreRenamedThroughTheInputBoxUnlessTheNameIsTaken()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    string answer = "03 Renamed";
                    // Each input box gets the current value of answer. The shown message texts
                    // collect into messages, so one setup serves all three renames.
                    var messages = Ui.AnswerDialogs(DialogResult.OK, dialog => { if (dialog is frmInputBox input) input.textBoxInput.Text = answer; });
                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemFileRename_Click", null, EventArgs.Empty);
                    // The answer is given without an extension, and the file keeps its ".wav".
                    Assert.True(File.Exists(Path.Combine(music, "Other", "03 Renamed.wav")));
                    Assert.True(Ui.WaitFor(() => window.IndexOf("03 Renamed.wav") > -1));

                    answer = "02 Second";
                    window.Select("01 First.wav");
                    Ui.Call(window.List, "menuItemFileRename_Click", null, EventArgs.Empty);
                    // Renaming to a name that another file already has gives a message and leaves
                    // the original file in place.
                    Assert.Contains(messages, m => m.StartsWith("Cannot rename file, file already exists"));
                    Assert.True(File.Exists(Path.Combine(music, "Artist", "Album One", "01 First.wav")));

                    answer = "Album Two";
                    window.Select("01 First.wav");
                    Ui.Call(window.List, "CreateRenameDirectoryMenu");
                    // The last entry of the rename-directory submenu is the album folder of the
                    // selection, so renaming it gives Artist/Album Two.
                    MenuItem albumFolder = Ui.Get<MenuItem>(window.List, "menuItemRenameDirectory").MenuItems.Cast<MenuItem>().Last();
                    albumFolder.PerformClick();
                    Assert.True(Directory.Exists(Path.Combine(music, "Artist", "Album Two")));
                    Assert.True(Ui.WaitFor(() => window.Files.Any(f => f.Path.Contains("Album Two"))));

                    answer = "Other";
                    window.Select("01 First.wav");
                    Ui.Call(window.List, "CreateRenameDirectoryMenu");
                    // The first entry targets a folder next to the existing Other folder, so the
                    // same name is refused with a message.
                    Ui.Get<MenuItem>(window.List, "menuItemRenameDirectory").MenuItems[0].PerformClick();
                    Assert.Contains("Cannot rename directory, directory already exists.", messages);
                }
            });
        }

        [Fact]
        public void DeletedFilesLeaveAfterTheQuestionAndTheInfoFileShowsInTheStatusLine()
        {
            string music = Music.Library();
            // An info file shares the sound file's base name. Its [General] Info value appears
            // after "::" in the status line when the file is selected.
            File.WriteAllText(Path.Combine(music, "Other", "03 Third.txt"), "[General]\nInfo=Recorded live\n");
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("03 Third.wav");
                    Assert.EndsWith(":: Recorded live", window.Status);

                    // Every question is answered Yes, so the info file gets created and later
                    // deleted together with the sound file.
                    var messages = Ui.AnswerDialogs(DialogResult.Yes);
                    window.Select("02 Second.wav");
                    Ui.Call(window.List, "menuItemEditFileInfoText_Click", null, EventArgs.Empty);
                    Assert.Contains("Cannot find infofile. Do you want create it?", messages);
                    Assert.True(File.Exists(Path.Combine(music, "Artist", "Album One", "02 Second.txt")));

                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemDeleteFile_Click", null, EventArgs.Empty);
                    Assert.Contains("Do you want delete info file(s)?", messages);
                    Assert.False(File.Exists(Path.Combine(music, "Other", "03 Third.wav")));
                    Assert.False(File.Exists(Path.Combine(music, "Other", "03 Third.txt")));
                    // The playlist refreshes later and drops from three files to two.
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 2));
                }
            });
        }

        [Fact]
        public void CopyTextPutsThePathFolderArtistPartsAndNameOnTheClipboard()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("01 First.wav");
                    // The submenu is made visible before it is built, as it would be when opened.
                    Ui.Get<MenuItem>(window.List, "menuItemCopyToClipboard").Visible = true;
                    Ui.Call(window.List, "CreateCopyToClipboardMenu");
                    var items = Ui.Get<MenuItem>(window.List, "menuItemCopyToClipboard").MenuItems.Cast<MenuItem>().ToList();
                    // From the third entry on, the submenu offers artist, "artist - album", album,
                    // file name and name without extension.
                    Assert.Equal(new[] { "Artist", "Artist - Album One", "Album One", "01 First.wav", "01 First" }, items.Skip(2).Select(i => i.Text));
                    // Index 3 is the "Artist - Album One" entry, since the first two entries are
                    // skipped above.
                    items[3].PerformClick();
                    Assert.Equal("Artist - Album One", Clipboard.GetText());
                }
            });
        }

        [Fact]
        public void OpenWithAndBatchScriptsRunWhatTheirXmlNames()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            string scripts = Ui.TempFolder();
            string record = Path.Combine(scripts, "ran.txt");
            // Each script is an XML file with a Run element. The {directory} and {file}
            // placeholders in Arguments are filled in from the selected file, and the shell writes
            // the result to the record file.
            File.WriteAllText(Path.Combine(scripts, "List folder.xml"),
                "<Script><Run Program=\"sh\" Arguments=\"-c &quot;echo {directory} / {file} &gt; '" + record + "'&quot;\" /></Script>");
            File.WriteAllText(Path.Combine(scripts, "Broken.xml"), "<Script><Run Program=\"no-such-program\" /></Script>");
            var errors = 0;
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var menu = new MenuItem();
                    // Script files are listed sorted and without their ".xml" extension.
                    PlaylistContextMenuHelper.AddDirectoryFilesToMenu(menu, scripts, "*.xml", (s, e) => { });
                    Assert.Equal(new[] { "Broken", "List folder" }, menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));

                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemRunScriptToCurrentDirectory_Click", new MenuItem { Tag = Path.Combine(scripts, "List folder.xml") }, EventArgs.Empty);
                    // The script runs in its own process, so the test waits for the record file to
                    // have content.
                    Assert.True(Ui.WaitFor(() => File.Exists(record) && File.ReadAllText(record).Length > 0));
                    // For the run-in-folder command, {directory} is the selected file's folder and
                    // {file} is its full path.
                    Assert.Equal(Path.Combine(music, "Other") + " / " + Path.Combine(music, "Other", "03 Third.wav"), File.ReadAllText(record).Trim());

                    File.Delete(record);
                    Ui.Call(window.List, "menuItemOpenWith_Click", new MenuItem { Tag = Path.Combine(scripts, "List folder.xml") }, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => File.Exists(record) && File.ReadAllText(record).Length > 0));
                    // Through Open With, the value put in for {directory} ends with the file name
                    // itself, and {file} is still the full path.
                    Assert.EndsWith("03 Third.wav / " + Path.Combine(music, "Other", "03 Third.wav"), File.ReadAllText(record).Trim());

                    var doc = Ui.Get<QPScriptDocument>(window.List, "doc");
                    // Counts ScriptError events; the count is checked after Ui.Run has returned.
                    doc.ScriptError += ex => errors++;
                    var messages = Ui.AnswerDialogs(DialogResult.OK);
                    Ui.Call(window.List, "menuItemOpenWith_Click", new MenuItem { Tag = Path.Combine(scripts, "Broken.xml") }, EventArgs.Empty);
                    // A program that cannot be started shows an error message, and ScriptError is
                    // raised exactly once.
                    Assert.Contains(messages, m => m.StartsWith("Error: Exception when launching batch script"));
                }
            });
            Assert.Equal(1, errors);
        }

        [Fact]
        public void APictureDroppedOntoTheAlbumPictureBecomesTheFoldersAlbumThumb()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            string picture = Path.Combine(Ui.TempFolder(), "cover.png");
            using (var bitmap = new Bitmap(300, 300))
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // The drop point lies 20 pixels inside the item's rectangle, on the album
                    // picture of 03 Third's row.
                    var list = window.List.listBoxPlaylist;
                    Rectangle album = list.GetItemRectangle(window.IndexOf("03 Third.wav"));
                    var drop = Drop(list, new DataObject(DataFormats.FileDrop, new[] { picture }), new Point(album.Left + 20, album.Top + 20));
                    Ui.Call(window.List, "listBoxPlaylist_DragDrop", list, drop);
                    string thumb = Path.Combine(music, "Other", "album_thumb.jpg");
                    Assert.True(File.Exists(thumb));
                    using (Image image = Image.FromFile(thumb))
                        Assert.Equal(new Size(75, 75), image.Size);
                    Assert.True(Ui.WaitFor(() => window.Files.Single(f => f.Path.EndsWith("03 Third.wav")).AlbumThumbImage != null));

                    // Each round deletes the thumbnail first, so its existence reflects that
                    // round's drop only.
                    foreach (string link in new[] { "cover.png", "notes.txt" })
                    {
                        File.Delete(thumb);
                        album = list.GetItemRectangle(window.IndexOf("03 Third.wav"));
                        // Both links serve the same PNG bytes, so only the link whose name ends in
                        // ".png" leaving a thumbnail shows the drop is judged by the link's name.
                        using (var web = new WebFile(link, File.ReadAllBytes(picture)))
                        {
                            drop = Drop(list, new DataObject(DataFormats.Text, web.Url), new Point(album.Left + 20, album.Top + 20));
                            Ui.Call(window.List, "listBoxPlaylist_DragDrop", list, drop);
                        }
                        Assert.Equal(link.EndsWith(".png"), File.Exists(thumb));
                    }
                }
            });
        }
    }
}
