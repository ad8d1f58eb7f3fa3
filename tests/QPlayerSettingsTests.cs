/*
 * Covers the settings dialog, the about box, update checks, crash reports and fullscreen
 * switching. Window facts build a library and playlists, open a QPlayerWindow in Ui.Run and drive
 * handlers by name, with dialogs answered ahead of time. Update and crash facts run a local
 * UpdateServer serving a chosen version and read what it received through Output. The version
 * check is also tried with appdate.exe moved away and through a proxy where nothing listens. Facts
 * that change shared settings or the web proxy set them back at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WelsaRio;
using WelsaRio.Properties;
using Xunit;

namespace Tests
{
    public class QPlayerSettingsTests
    {
        [Fact]
        public void SettingsOkAppliesColoursOpacityAndRemovedPlaylistsAtOnceAndCancelChangesNothing()
        {
            string music = Music.Library();
            string other = Music.Library();
            Music.UsePlaylists(music, other);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // Cancel after changing a colour button must leave the text colour as it was
                    // and make ShowSettings return false.
                    Color text = window.List.PlaylistForeColor;
                    Ui.AnswerDialogs(DialogResult.Cancel, dialog => Ui.Get<Button[]>(dialog, "colorButtons")[3].BackColor = Color.Green);
                    Assert.False(window.List.ShowSettings());
                    Assert.Equal(text, window.List.PlaylistForeColor);

                    // The second playlist is loaded first so its folder becomes a data source key;
                    // removing it in the dialog must drop that key too.
                    window.List.LoadPlaylistByTabButton((TabButton)window.List.Tabs.Controls[1], false, false);
                    Assert.True(Ui.WaitFor(() => Ui.Get<List<string>>(window.List, "playlistDataSourceKeys").Contains(other)));
                    Ui.AnswerDialogs(DialogResult.OK, dialog =>
                    {
                        // Button 3 sets the playlist text colour and Settings.Color4, button 7 the
                        // tab border colour, and transparency 50 gives opacity 0.5.
                        Ui.Get<Button[]>(dialog, "colorButtons")[3].BackColor = Color.Orange;
                        Ui.Get<Button[]>(dialog, "colorButtons")[7].BackColor = Color.Red;
                        Ui.Get<TrackBar>(dialog, "trackBarTransparency").Value = 50;
                        // Removes the second playlist, leaving one tab that becomes selected and
                        // reads the first folder.
                        Ui.Get<ListBox>(dialog, "listBoxPlaylists").SelectedIndex = 1;
                        Ui.Call(dialog, "buttonRemovePlaylist_Click", null, EventArgs.Empty);
                        Ui.Call(dialog, "buttonOk_Click", null, EventArgs.Empty);
                    });
                    Assert.True(window.List.ShowSettings());
                    Assert.Equal(Color.Orange, window.List.PlaylistForeColor);
                    Assert.Equal(Color.Orange, Settings.Default.Color4);
                    Assert.Equal(0.5, window.Form.Opacity, 2);
                    Assert.Equal(Color.Red, Ui.Get<Color>(window.List.Tabs.Controls[0], "borderColor"));
                    Assert.Equal(new[] { music }, SettingsBL.GetPlaylists().Select(p => p.Folder));
                    Assert.Single(window.List.Tabs.Controls);
                    Assert.Same(window.List.Tabs.Controls[0], window.List.SelectedTab);
                    Assert.True(Ui.WaitFor(() => window.Files.Length == 3 && window.Files[0].RootFolder == music));
                    Assert.DoesNotContain(other, Ui.Get<List<string>>(window.List, "playlistDataSourceKeys"));
                }
            });
            // Reset puts the shared Settings.Default back to its defaults so the changed colours
            // do not reach other facts.
            Settings.Default.Reset();
        }

        [Fact]
        public void AboutShowsTheProgramsNameVersionAndDate()
        {
            Ui.Run(() =>
            {
                // The label must read QPlayer - v, a dotted version, then a date of two
                // dot-separated numbers and a four-digit year.
                using (var about = new frmAbout())
                    Assert.Matches(@"^QPlayer - v\d+(\.\d+)* - \d+\.\d+\.\d{4}$", Ui.Get<Label>(about, "labelProgram").Text);
            });
        }

        [Fact]
        public void CheckForUpdatesDownloadsANewerVersionAndItsBalloonStartsTheInstall()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            // The served 1.0.1 is reported as available, its packet is saved at the path kept in
            // the balloon's Tag, and clicking the balloon leaves the form disposed or hidden.
            using (var server = new UpdateServer("1.0.1"))
            {
                Ui.Run(() =>
                {
                    // No using block here, since the balloon click ends with the form disposed or
                    // hidden.
                    var window = new QPlayerWindow();
                    var balloon = Ui.Get<frmHelpBalloon>(window.Form, "helpBalloon");
                    Ui.Call(window.List, "menuItemCheckForUpdates_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => Ui.Get<Label>(balloon, "labelText").Text == "Update is available. Please click here to install it."));
                    Assert.Equal("update packet qplayer 1.0.1", File.ReadAllText((string)balloon.Tag).Trim());
                    Ui.Call(balloon, "balloon_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => window.Form.IsDisposed || !window.Form.Visible));
                });
            }
        }

        [Fact]
        public void CheckForUpdatesSaysWhyThereIsNothingToInstall()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            // Serving the running program's own version makes the check report nothing newer.
            using (new UpdateServer(Application.ProductVersion))
            {
                Ui.Run(() =>
                {
                    using (var window = new QPlayerWindow())
                    {
                        var balloon = Ui.Get<frmHelpBalloon>(window.Form, "helpBalloon");
                        // A condition that is never true lets the wait run out its 500 limit,
                        // after which the balloon must still be hidden.
                        Ui.WaitFor(() => false, 500);
                        Assert.False(balloon.Visible);
                        Ui.Call(window.List, "menuItemCheckForUpdates_Click", null, EventArgs.Empty);
                        Assert.True(Ui.WaitFor(() => Ui.Get<Label>(balloon, "labelText").Text == "No newer update available."));
                        Assert.True(balloon.Visible);
                        // With nothing to install, the Tag holds no packet path.
                        Assert.Null(balloon.Tag);
                    }
                });
            }
        }

        [Fact]
        public void TheVersionCheckComparesTheServedVersionAndNeedsTheServerAndTheUpdater()
        {
            string file, reason;
            using (new UpdateServer("1.0.0.1"))
            {
                Assert.True(AppdateBL.IsNewVersionAvailable("QPlayer", out file, out reason));
                Assert.Equal("http://updates.example/update/qplayer/1.0.0.1.update", file);
            }
            foreach (string version in new[] { "1.0.0", "0.9", "1" })
            {
                using (new UpdateServer(version))
                {
                    Assert.False(AppdateBL.IsNewVersionAvailable("qplayer", out file, out reason));
                    Assert.Equal("No newer update available.", reason);
                }
            }
            using (var server = new UpdateServer("2.0"))
            {
                // appdate.exe is moved aside and put back in finally even if an assertion fails,
                // so the check refuses although 2.0 is served.
                string appdate = Path.Combine(ProgramFolder.Path, "appdate.exe");
                File.Move(appdate, appdate + ".away");
                try
                {
                    Assert.False(AppdateBL.IsNewVersionAvailable("qplayer", out file, out reason));
                    Assert.Equal("Cannot update becouse of appdate.exe is missing.", reason);
                }
                finally
                {
                    File.Move(appdate + ".away", appdate);
                }
            }
            // Requests go through a proxy on a free port where nothing listens, so no version can
            // be fetched; the proxy is cleared after.
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:" + UpdateServer.FreePort());
            Assert.False(AppdateBL.IsNewVersionAvailable("qplayer", out file, out reason));
            Assert.Equal("Cannot update becouse of update information is missing.", reason);
            System.Net.WebRequest.DefaultWebProxy = null;
        }

        [Fact]
        public void ACrashShowsItsTextAndSendsTheReportWithTheDescription()
        {
            using (var server = new UpdateServer("1.0.0"))
            {
                Ui.Run(() =>
                {
                    // Fills the description and presses Send, then Cancel closes the dialog; the
                    // exception text starts with type and message.
                    Ui.AnswerDialogs(DialogResult.Cancel, dialog =>
                    {
                        Assert.StartsWith("System.Exception: boom", ((frmCrash)dialog).ExceptionText);
                        Ui.Get<TextBox>(dialog, "textBoxDescription").Text = "pressed play";
                        Ui.Call(dialog, "buttonSend_Click", null, EventArgs.Empty);
                    });
                    // Raises the program's thread-exception handler, looked up by type name, with
                    // a plain Exception.
                    Ui.Call(typeof(frmMain).Assembly.GetType("QPlayer.Program"), "Application_ThreadException", null, new ThreadExceptionEventArgs(new Exception("boom")));
                });
                // The server must get the exception, program name and description; its Output is
                // the failure message if the wait runs out.
                Assert.True(Ui.WaitFor(() => server.Output.Contains("exception: System.Exception: boom")), server.Output);
                Assert.Contains("error report from qplayer", server.Output);
                Assert.Contains("description: pressed play", server.Output);
            }
        }

        [Fact]
        public void FullscreenTogglesTheBorderlessWindowAndBack()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    // Auto-hide is on so leaving fullscreen must show the player and start its
                    // hide timer; it is switched off at the end.
                    window.Player.AutoHideControls = true;
                    Ui.Call(window.List, "menuItemFullscreen_Click", null, EventArgs.Empty);
                    Assert.Equal(FormBorderStyle.None, window.Form.FormBorderStyle);
                    Assert.True(Ui.Get<bool>(window.Form, "fullscreenMode"));
                    Ui.Call(window.List, "menuItemFullscreen_Click", null, EventArgs.Empty);
                    Assert.Equal(FormBorderStyle.Sizable, window.Form.FormBorderStyle);
                    Assert.False(Ui.Get<bool>(window.Form, "fullscreenMode"));
                    Assert.True(window.Player.Visible);
                    Assert.True(Ui.Get<System.Windows.Forms.Timer>(window.Player, "timerPlayerHide").Enabled);
                    window.Player.AutoHideControls = false;
                }
            });
        }
    }
}
