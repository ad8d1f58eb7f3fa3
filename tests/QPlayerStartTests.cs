/*
 * Drives the QPlayer program end to end: it starts the program through its Main entry or through
 * QPlayerWindow, works private handlers through Ui, and checks what the program shows and what it
 * keeps in settings, the playlist store and the registry. Window work runs inside Ui.Run on an STA
 * thread, and stored results are read back on the test thread afterwards. Music.UsePlaylists is
 * called with the folders a test's playlists point at. The last three tests call PlaylistData,
 * SettingsBL and Common directly, without a window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using QPlayer;
using WelsaRio;
using WelsaRio.Properties;
using Xunit;

namespace Tests
{
    public class QPlayerStartTests
    {
        /// <summary>
        /// Finds the type by name in the assembly that holds frmMain and invokes its static Main.
        /// Wrapping args in an object array makes the string array a single argument, so Ui.Call
        /// matches Main by a count of one. The folder check fails the test before anything starts.
        /// </summary>
        private static void RunProgram(params string[] args)
        {
            Assert.NotNull(ProgramFolder.Path);
            Ui.Call(typeof(frmMain).Assembly.GetType("QPlayer.Program"), "Main", new object[] { args });
        }

        [Fact]
        public void FirstStartCreatesMyPlaylistOnTheMusicFolderAndShowsIt()
        {
            // Removing the stored playlist file makes this a first start, so the playlist
            // assertions afterwards read what that start wrote.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QPlayer", "Playlists.xml"));
            string[] tabs = null;
            Ui.Run(() =>
            {
                // The tick runs while RunProgram is still in progress, so the tabs are read and
                // the form is closed from inside it. It polls every 500 ms until an frmMain is
                // open, then stops itself.
                var timer = new Timer { Interval = 500 };
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<frmMain>().FirstOrDefault();
                    if (form == null) return;
                    timer.Stop();
                    tabs = Ui.Get<Playlist>(form, "playlist").plFileListBox1.Tabs.Controls.Cast<TabButton>().Select(t => t.Text).ToArray();
                    form.Close();
                };
                timer.Start();
                RunProgram();
            });
            // This is read after the window thread has ended. The first start is expected to have
            // saved exactly one playlist, named "My Playlist", on the user's music folder and
            // taking *.mp3 files, and to show it as the only tab.
            List<PlaylistData> playlists = SettingsBL.GetPlaylists();
            Assert.Equal("My Playlist", playlists.Single().Name);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), playlists[0].Folder);
            Assert.Contains("*.mp3", playlists[0].FileTypes);
            Assert.Equal(new[] { "My Playlist" }, tabs);
        }

        [Fact]
        public void SwitchesStartOnTopFullscreenOrWithTheSettings()
        {
            // Each switch gets its own window. /topmost sets TopMost, /fullscreen removes the
            // border and sets the private fullscreenMode flag, and /settings opens frmSettings,
            // which the Cancel answerer closes and records by its type name.
            Music.UsePlaylists(Music.Library());
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow("/topmost"))
                    Assert.True(window.Form.TopMost);
                using (var window = new QPlayerWindow("/fullscreen"))
                {
                    Assert.Equal(FormBorderStyle.None, window.Form.FormBorderStyle);
                    Assert.True(Ui.Get<bool>(window.Form, "fullscreenMode"));
                }
                var dialogs = Ui.AnswerDialogs(DialogResult.Cancel);
                using (new QPlayerWindow("/settings"))
                    Assert.Equal(new[] { "frmSettings" }, dialogs);
            });
        }

        [Fact]
        public void AFileArgumentPlaysItAndAnM3uArgumentFillsTheMemoryList()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            // The list has the #EXTM3U header, one entry relative to the list's folder and one
            // absolute path; both must be loaded, in file order.
            File.WriteAllLines(Path.Combine(music, "list.m3u"), new[] { "#EXTM3U", "Other/03 Third.wav", Path.Combine(music, "Artist", "Album One", "01 First.wav") });
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = music; // a path that starts with "/" is a switch to the program: the files are given relative
            try
            {
                Ui.Run(() =>
                {
                    // A single audio file argument is expected to start playing at once, and
                    // Playing reports it by file name.
                    using (var window = new QPlayerWindow("Other/03 Third.wav"))
                    {
                        Assert.Equal("03 Third.wav", window.Playing);
                        window.Player.BAStop();
                    }
                    using (var window = new QPlayerWindow("list.m3u"))
                    {
                        // The wait allows the memory list to fill after the window opens. An m3u
                        // argument only queues its entries and leaves Playing null.
                        Assert.True(Ui.WaitFor(() => window.Memory.Items.Count == 2));
                        Assert.Equal(new[] { "03 Third.wav", "01 First.wav" }, window.Memory.Items.Cast<PlaylistFile>().Select(f => Path.GetFileName(f.Path)));
                        Assert.Null(window.Playing);
                    }
                });
            }
            finally
            {
                // The current directory is process-wide, so it is restored even when an assertion
                // fails.
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void RegistrySwitchesWriteTheirKeysAndEnd()
        {
            // Each switch is expected to finish without a window. /startwithwindows writes a
            // QPlayer value under the user's Run key that ends in a quoted path followed by /min,
            // and /disablestartwithwindows removes that value again.
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
            RunProgram("/startwithwindows");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(run))
                Assert.EndsWith("\" /min", (string)key.GetValue("QPlayer"));
            RunProgram("/disablestartwithwindows");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(run))
                Assert.Null(key.GetValue("QPlayer"));

            // File type registration goes under HKCU Software\Classes: .mp3 maps to the
            // QPlayer.File class, whose open command ends with the quoted "%1" placeholder that
            // Windows replaces with the opened file's path.
            RunProgram("/registerfiletypes");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.mp3"))
                Assert.Equal("QPlayer.File", key.GetValue(string.Empty));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\QPlayer.File\shell\open\command"))
                Assert.EndsWith("\" \"%1\"", (string)key.GetValue(string.Empty));
        }

        [Fact]
        public void WhatTheUserChangedComesBackAtTheNextStart()
        {
            string first = Music.Library();
            string second = Music.Library();
            Music.UsePlaylists(first, second);
            // Color4 is saved before the first start. The second start shows it as the playlist
            // foreground colour, which is compared by ARGB because Color equality also compares
            // names.
            Settings.Default.Color4 = Color.Orange;
            Settings.Default.Save();
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // The first start changes one stored item per line: the normal-state bounds,
                    // volume 35, mute, pin (read back as AutoHideControls), the shuffle mode, a
                    // smaller list font, the second tab, the selection and one item sent to the
                    // memory list. All of them are expected to be stored by the time the window is
                    // disposed.
                    window.Form.WindowState = FormWindowState.Normal;
                    window.Form.Bounds = new Rectangle(40, 30, 640, 420);
                    Ui.Call(window.Player, "volumeSlider1_ValueChanged", 35.0);
                    Ui.Call(window.Player, "labelNotMuted_Click", null, EventArgs.Empty);
                    Ui.Call(window.Player, "labelPinOn_Click", null, EventArgs.Empty);
                    window.Player.Shuffle = ShuffleType.FromSelected;
                    Ui.Call(window.List, "playListButtonFontSizeMinus_Click", null, EventArgs.Empty);
                    Ui.Call(window.Playlist, "SelectButton", (TabButton)window.List.Tabs.Controls[1]);
                    // The second folder's three files may load later, so the wait checks both the
                    // count and that the files belong to the second folder before one is selected.
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 3 && window.Files[0].RootFolder == second));
                    window.Select("02 Second.wav");
                    Ui.Call(window.List, "menuItemSendSelectedItemsToClipboardList_Click", null, EventArgs.Empty);
                }
            });
            // Reload drops the in-memory settings, so the second start reads what the first one
            // saved.
            Settings.Default.Reload();
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    Assert.Equal(new Rectangle(40, 30, 640, 420), window.Form.Bounds);
                    Assert.Equal(35.0, Ui.Get<VolumeSlider>(window.Player, "volumeSlider1").Value);
                    Assert.True(Ui.Get<bool>(window.Player, "IsMuted"));
                    Assert.True(window.Player.AutoHideControls);
                    Assert.Equal(ShuffleType.FromSelected, window.Player.Shuffle);
                    Assert.Equal(9f, window.List.listBoxPlaylist.Font.Size);
                    Assert.Equal(second, window.List.SelectedTab.playlistData.Folder);
                    Assert.Equal("02 Second.wav", Path.GetFileName(window.List.GetFirstSelectedPlaylistFile(window.List.listBoxPlaylist).Path));
                    Assert.True(Ui.WaitFor(() => window.Memory.Items.Count == 1));
                    Assert.Equal(Color.Orange.ToArgb(), window.List.PlaylistForeColor.ToArgb());
                    // Clearing the pin here and the Reset below keep later tests, which start
                    // windows in the same process, from inheriting these settings.
                    window.Player.AutoHideControls = false;
                }
            });
            Settings.Default.Reset();
        }

        [Fact]
        public void APlaylistSurvivesItsXmlAndComparesFoldersLooselyButAForeignElementIsRefused()
        {
            // The folder has a trailing backslash. The parsed copy's export must equal the
            // original export text, so every field survives the XML round trip.
            var data = new PlaylistData
            {
                Name = "Jazz", Folder = @"C:\Music\Jazz\", FileTypes = new[] { "*.mp3", "*.ogg" }, BrowseMethod = PlaylistData.BROWSEMETHOD.Tree,
                AllowSearch = false, LastSelectedIndex = 4, LastFirstVisibleIndex = 2
            };
            var copy = new PlaylistData(XElement.Parse(data.Export().ToString()));
            Assert.Equal(data.Export().ToString(), copy.Export().ToString());
            // FolderEquals ignores case and a trailing backslash, but "Jazz2" does not match, so
            // it is not a prefix test. A null folder is simply unequal.
            Assert.True(copy.FolderEquals(@"c:\music\JAZZ"));
            Assert.False(copy.FolderEquals(@"C:\Music\Jazz2"));
            Assert.False(copy.FolderEquals(null));
            // Reading a playlist that has no Name, or a BrowseMethod value the enum lacks, must
            // throw.
            Assert.ThrowsAny<Exception>(() => new PlaylistData(XElement.Parse("<Playlist Folder=\"x\" />")));
            Assert.ThrowsAny<Exception>(() => new PlaylistData(XElement.Parse("<Playlist Name=\"x\" Folder=\"y\" BrowseMethod=\"Grid\" />")));
        }

        [Fact]
        public void SavedPlaylistsReplaceTheOldOnesInTheirOrder()
        {
            // Removing the middle playlist and reversing the rest leaves /c then /a. The save must
            // replace all three stored playlists with these two, in that order.
            Music.UsePlaylists("/a", "/b", "/c");
            List<PlaylistData> playlists = SettingsBL.GetPlaylists();
            playlists.RemoveAt(1);
            playlists.Reverse();
            SettingsBL.SavePlaylists(playlists);
            Assert.Equal(new[] { "/c", "/a" }, SettingsBL.GetPlaylists().Select(p => p.Folder));
        }

        /// <summary>
        /// Only whole seconds are shown: 75.4 s is 1 min 15 s, "01:15", and 3725 s is 1 h 2 min 5
        /// s, "1:02:05", with the hours unpadded. A negative position shows "xx:xx".
        /// </summary>
        [Theory]
        [InlineData(0, "00:00")]
        [InlineData(-1, "xx:xx")]
        [InlineData(75.4, "01:15")]
        [InlineData(3725, "1:02:05")]
        public void PositionsShowAsMinutesOrHours(double seconds, string text)
        {
            Assert.Equal(text, Common.ConvertPositionToTimeStr(seconds));
        }

        [Fact]
        public void PlayableTypesAndRootFoldersFollowThePlaylists()
        {
            // Extensions match without regard to case. An http address with no file extension
            // counts as playable, but one ending in .html does not.
            Assert.True(Common.IsPlayableFiletype("song.MP3"));
            Assert.False(Common.IsPlayableFiletype("cover.jpg"));
            Assert.True(Common.IsPlayableFiletype("http://radio.example"));
            Assert.False(Common.IsPlayableFiletype("http://radio.example/page.html"));
            // A file under a playlist folder, matched ignoring case, gets that folder as stored.
            // Any other file falls back to its path root.
            var playlists = new List<PlaylistData> { new PlaylistData { Folder = "/music/jazz" } };
            Assert.Equal("/music/jazz", Common.GetPlaylistRootFolderForFile("/MUSIC/jazz/a.mp3", playlists));
            Assert.Equal(Path.GetPathRoot("/other/a.mp3"), Common.GetPlaylistRootFolderForFile("/other/a.mp3", playlists));
        }
    }
}
