/*
 * Plays sound through the Player control of a QPlayerWindow, using the BASS library, and checks
 * what the window shows: playing file, title, status line and position text such as "00:01 /
 * 00:30". Private handlers are called by name through Ui.Call, and fields are read or set through
 * Ui.Get and Ui.Set. Most tests open the window through Open, which turns shuffle off so that Next
 * and Previous follow list order. Tests that start playback stop it with BAStop before the window
 * is disposed. The last two tests use the Player and PlaylistFile classes directly, without a
 * window.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Tags;
using WelsaRio;
using WelsaRio.Properties;
using Xunit;

namespace Tests
{
    public class QPlayerPlaybackTests
    {
        /// <summary>
        /// Shuffle is turned off so that Next follows list order. The caller owns the returned
        /// window and disposes it.
        /// </summary>
        private static QPlayerWindow Open(string music)
        {
            Music.UsePlaylists(music);
            var window = new QPlayerWindow();
            window.Player.Shuffle = ShuffleType.Off;
            return window;
        }

        [Fact]
        public void PlayingAFileOfTheListShowsItsTitlePositionAndInformation()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    window.PlayFromList("01 First.wav");
                    Assert.Equal("01 First.wav", window.Playing);
                    Assert.Contains("Album One", window.Title);
                    // The status line shows the upper-cased file name followed by bitrate,
                    // frequency, channels and type read from the file.
                    Assert.Contains("01 FIRST.WAV :: 128kbs / 8000hz / 1CH WAV :: CREATED", window.Status);
                    Assert.True(Ui.WaitFor(() => window.Position == "00:01 / 00:30"), window.Position);
                    // The position slider moves once playback is under way.
                    Assert.True(Ui.Get<Slider>(window.Player, "sliderPosition").Value > 0);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void PauseResumesWhereItStoppedAndStopNextAndPreviousMoveThroughTheList()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    window.PlayFromList("01 First.wav");
                    Ui.WaitFor(() => window.Position.StartsWith("00:01"));
                    Ui.Call(window.Player, "labelPause_Click", null, EventArgs.Empty);
                    // While paused, the position reads "Paused". After 1.2 s of waiting, play
                    // resumes at 00:01, so the paused time did not count.
                    Assert.Equal("Paused", window.Position);
                    Ui.WaitFor(() => false, 1200);
                    Ui.Call(window.Player, "labelPlay_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => window.Position.StartsWith("00:01")), window.Position);

                    // Next reacts on mouse-down with the left button. Previous then goes back to
                    // the file that was playing before.
                    Ui.Call(window.Player, "labelNext_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Assert.Equal("02 Second.wav", window.Playing);
                    Ui.Call(window.Player, "labelPrev_Click", null, EventArgs.Empty);
                    Assert.Equal("01 First.wav", window.Playing);

                    Ui.Call(window.Player, "labelStop_Click", null, EventArgs.Empty);
                    Assert.Null(window.Playing);
                    Assert.Equal("Stopped", window.Position);
                    // Stop clears the playing file and puts the bare program title back.
                    Assert.StartsWith("QPlayer - v", window.Title);
                }
            });
        }

        [Fact]
        public void ShuffleIsToggledAndPicksAnotherFile()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    Ui.Call(window.Player, "labelShuffle_Click", null, EventArgs.Empty);
                    Assert.Equal(ShuffleType.FromSelected, window.Player.Shuffle);
                    // Turning shuffle on sets FromSelected, shows the shuffle label and adds
                    // "Shuffle on" to the title.
                    Assert.EndsWith("Shuffle on", window.Title);
                    Assert.True(Ui.Get<Label>(window.Player, "labelShuffle").Visible);
                    for (int i = 0; i < 5; i++)
                    {
                        window.PlayFromList("02 Second.wav");
                        // In five tries, Next with shuffle on never stays on the file that just
                        // played.
                        window.Player.BANext(false);
                        Assert.NotEqual("02 Second.wav", window.Playing);
                    }
                    PlaylistFile second = window.Files[window.IndexOf("02 Second.wav")];
                    window.PlayFromList("02 Second.wav");
                    window.Memory.Items.Add(second);
                    window.Memory.Items.Add(second);
                    window.Memory.SelectedIndex = 0;
                    // With Second queued twice in the memory list and item 0 selected, Next plays
                    // Second even though shuffle is on, so the memory list comes first.
                    window.Player.BANext(false);
                    Assert.Equal("02 Second.wav", window.Playing);
                    Ui.Call(window.Player, "labelShuffle_Click", null, EventArgs.Empty);
                    Assert.EndsWith("Shuffle off", window.Title);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void AnEndedSongGoesOnToTheNextOneButAnOpenedFileJustStops()
        {
            string music = Music.Library(1.5);
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    window.PlayFromList("02 Second.wav");
                    // An ended file moves on to the next one. After Third, play wraps around to
                    // First.
                    Assert.True(Ui.WaitFor(() => window.Playing == "03 Third.wav"), window.Title);
                    Assert.True(Ui.WaitFor(() => window.Playing == "01 First.wav"), window.Title);

                    // A file played directly by path stops at its end instead of moving on. The
                    // extra 500 ms wait checks that it does not start again.
                    window.Player.BAPlay(Path.Combine(music, "Other", "03 Third.wav"));
                    Assert.True(Ui.WaitFor(() => window.Position.StartsWith("00:")), window.Position);
                    Assert.True(Ui.WaitFor(() => window.Position == "Stopped"), window.Position);
                    Ui.WaitFor(() => false, 500);
                    Assert.Equal(BASSActive.BASS_ACTIVE_STOPPED, Bass.BASS_ChannelIsActive(Ui.Get<int>(window.Player, "stream")));
                    Assert.Equal("Stopped", window.Position);
                }
            });
        }

        [Fact]
        public void DraggingThePositionSliderJumpsThere()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    window.PlayFromList("01 First.wav");
                    // The slider runs from 0 to 100. At 50, half of 00:30 gives 00:15 in the
                    // display while sliding.
                    Ui.Call(window.Player, "sliderPosition_Slide", 50.0);
                    Assert.Equal("00:15 / 00:30", window.Position);
                    // Letting go seeks the stream. The position then lies between 15 and 16
                    // seconds and keeps running.
                    Ui.Call(window.Player, "sliderPosition_ValueChanged", 50.0);
                    Assert.InRange(Ui.Get<double>(window.Player, "CurrentPosition"), 15, 16);
                    Assert.True(Ui.WaitFor(() => window.Position == "00:16 / 00:30"), window.Position);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void VolumeAndMuteFollowTheControlsAndAreKept()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    window.PlayFromList("01 First.wav");
                    Ui.Call(window.Player, "volumeSlider1_ValueChanged", 40.0);
                    // The slider runs from 0 to 100 while Volume is a fraction, so 40 gives 0.4.
                    // The slider value is saved as it is.
                    Assert.Equal(0.4f, Ui.Get<float>(window.Player, "Volume"), 3);
                    Assert.Equal(40.0, Settings.Default.Volume);
                    Ui.Call(window.Player, "labelNotMuted_Click", null, EventArgs.Empty);
                    Assert.True(Settings.Default.IsMuted);
                    Assert.True(Ui.Get<Label>(window.Player, "labelMuted").Visible);
                    // Moving the volume slider takes the player out of mute and saves that too.
                    Ui.Call(window.Player, "volumeSlider1_Slide", 60.0);
                    Assert.False(Ui.Get<bool>(window.Player, "IsMuted"));
                    Assert.False(Settings.Default.IsMuted);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void PinHidesThePlayerBarAndTheSpectrumCyclesItsFiveStyles()
        {
            string music = Music.Library();
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    Ui.Call(window.Player, "labelPinOn_Click", null, EventArgs.Empty);
                    // Pinning turns on auto-hide and undocks the player bar. Unpinning docks it at
                    // the bottom again.
                    Assert.True(window.Player.AutoHideControls);
                    Assert.True(Settings.Default.IsPinned);
                    Assert.Equal(DockStyle.None, window.Player.Dock);
                    Ui.Call(window.Player, "labelPinOff_Click", null, EventArgs.Empty);
                    Assert.False(Settings.Default.IsPinned);
                    Assert.Equal(DockStyle.Bottom, window.Player.Dock);

                    int first = Ui.Get<int>(window.Player, "spectrumId");
                    // Five clicks visit each spectrum style 0 to 4 once and end on the style the
                    // player started with.
                    var seen = Enumerable.Range(0, 5).Select(i =>
                    {
                        Ui.Call(window.Player, "spectrumPictureBox_Click", null, EventArgs.Empty);
                        return Settings.Default.SpectrumId;
                    }).ToArray();
                    Assert.Equal(new[] { 0, 1, 2, 3, 4 }, seen.OrderBy(i => i));
                    Assert.Equal(first, seen.Last());
                }
            });
        }

        [Fact]
        public void LyricsShowEachLineInTheStatusLineAtItsTime()
        {
            string music = Music.Library();
            // The lyrics file shares the sound file's base name. The ";" line and the empty line
            // hold no lyric, and the other two lines each carry a time followed by its text.
            File.WriteAllLines(Path.Combine(music, "Other", "03 Third.qlr"), new[] { "; lyrics", "00010First line#P", "", "00:02:5Second line" });
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    // A file that has a lyrics file is marked with "(L)" in its song title.
                    Assert.EndsWith("03 Third (L)", window.Files.Single(f => f.Path.EndsWith("03 Third.wav")).SongTitle);
                    // The time of the last selected-file info is set ten seconds back before
                    // playback starts.
                    Ui.Set(window.Player, "lastSelectedFileInfoDate", DateTime.Now.AddSeconds(-10));
                    window.Player.BAPlay(Path.Combine(music, "Other", "03 Third.wav"));
                    // Each lyric line is shown upper-cased in the status line, in file order.
                    Assert.True(Ui.WaitFor(() => window.Status == "FIRST LINE"), window.Status);
                    Assert.True(Ui.WaitFor(() => window.Status == "SECOND LINE"), window.Status);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void OpenFilePlaysTheChosenFile()
        {
            string music = Music.Library();
            string file = Path.Combine(music, "Other", "03 Third.wav");
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    // The open dialog is pre-answered with the file, which is then played at once.
                    Ui.AnswerDialogs(DialogResult.OK, TestHome.FileDialogAnswer(file));
                    Ui.Call(window.List, "menuItemOpenFile_Click", null, EventArgs.Empty);
                    Assert.Equal("03 Third.wav", window.Playing);
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void AStreamThatAnswersPlaysAndIsRememberedOneThatDoesNotStaysStopped()
        {
            string music = Music.Library();
            // WebFile serves 4096 zero bytes under the URL. That is enough for the player to start
            // the stream.
            var radio = new WebFile("radio", new byte[4096]);
            string url = radio.Url;
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    Ui.AnswerDialogs(DialogResult.OK, dialog =>
                    {
                        if (dialog is frmInputBox input) input.textBoxInput.Text = url;
                    });
                    Ui.Call(window.List, "menuItemOpenStream_Click", null, EventArgs.Empty);
                    Assert.True(window.Player.IsPlaying);
                    Assert.Equal(url, window.Player.filename);
                    // An opened stream is remembered in LastStreamUrls, as an entry ending in "|"
                    // plus the URL, and in LastStreamUrl.
                    Assert.EndsWith("|" + url, Settings.Default.LastStreamUrls.Cast<string>().Last());
                    Assert.Equal(url, Settings.Default.LastStreamUrl);
                    window.Player.BAStop();

                    // A playlist URL over the secure server whose body names the stream URL also
                    // leads to playback.
                    using (var playlist = new SecureWebFile("radio.m3u", url + "\n"))
                    {
                        Ui.AnswerDialogs(DialogResult.OK, dialog =>
                        {
                            if (dialog is frmInputBox input) input.textBoxInput.Text = playlist.Url;
                        });
                        Ui.Call(window.List, "menuItemOpenStream_Click", null, EventArgs.Empty);
                    }
                    Assert.True(window.Player.IsPlaying);
                    window.Player.BAStop();

                    // Once the server is gone, playing the URL leaves the player stopped.
                    radio.Dispose();
                    window.Player.BAPlay(url);
                    Assert.False(window.Player.IsPlaying);
                }
            });
        }

        [Fact]
        public void AFileThatIsNotAudioIsRefusedAndThePlayerStaysUsable()
        {
            string music = Music.Library();
            File.WriteAllText(Path.Combine(music, "Other", "04 Fake.wav"), "not a sound");
            Ui.Run(() =>
            {
                using (QPlayerWindow window = Open(music))
                {
                    var messages = Ui.AnswerDialogs(DialogResult.OK);
                    window.PlayFromList("04 Fake.wav");
                    // A file whose content is not sound gives an "Invalid or unsupported file"
                    // message and leaves nothing playing.
                    Assert.Contains(messages, m => m.StartsWith("Invalid or unsupported file"));
                    Assert.Null(window.Playing);
                    window.PlayFromList("03 Third.wav");
                    Assert.Equal("03 Third.wav", window.Playing);
                    window.Player.BAStop();

                    string third = Path.Combine(music, "Other", "03 Third.wav");
                    // This handle is made before BASS_Free releases the device. ChannelPlay still
                    // returns true, and the player's own stream ends up playing.
                    int stream = Bass.BASS_StreamCreateFile(third, 0, 0, 0);
                    Bass.BASS_Free();
                    Assert.True((bool)Ui.Call(window.Player, "ChannelPlay", stream, third, null));
                    Assert.Equal(BASSActive.BASS_ACTIVE_PLAYING, Bass.BASS_ChannelIsActive(Ui.Get<int>(window.Player, "stream")));
                    window.Player.BAStop();
                }
            });
        }

        [Fact]
        public void PreviousHistoryKeepsFiftyDistinctNeighbours()
        {
            Ui.Run(() =>
            {
                var player = new Player();
                // The same path, folder, index and title added twice gives a single entry.
                player.AddToPrevHistory("a", "/", 0, "A");
                player.AddToPrevHistory("a", "/", 0, "A");
                Assert.Single(player.prevHistory);
                // Sixty distinct entries are cut to fifty, and the newest sits at index 0.
                for (int i = 0; i < 60; i++)
                    player.AddToPrevHistory("f" + i, "/", i, "F");
                Assert.Equal(50, player.prevHistory.Count);
                Assert.Equal("f59", ((PrevHistoryItem)player.prevHistory[0]).Path);
            });
        }

        [Fact]
        public void TagsOfAFileFillItsInformationAndAnUnreadableFileLeavesItEmpty()
        {
            string music = Music.Library();
            string wav = Path.Combine(music, "Other", "03 Third.wav");
            var file = new PlaylistFile(wav, music);
            // The tags of the generated file give bitrate, frequency, mode and a duration of
            // 00:30.
            file.ReadFileInformation(BassTags.BASS_TAG_GetFromFile(wav, false, false));
            Assert.Equal(new[] { "128kbs", "8000hz", "1CH WAV", "00:30" }, new[] { file.Bitrate, file.Frequency, file.Mode, file.Duration });
            // Reading from null clears all four fields to empty strings.
            file.ReadFileInformation(null);
            Assert.Equal(string.Empty, file.Bitrate + file.Frequency + file.Mode + file.Duration);
        }
    }
}
