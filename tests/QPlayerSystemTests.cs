/*
 * Checks the parts of QPlayer that deal with Windows: taskbar extensions, key state, messages
 * between a second start and the first, the explorer launch and the settings menu shield. The
 * messaging tests build the messages with WindowAPI.CreateAppMessages and feed them straight to an
 * AppMessageFilter, so type and text are decoded without a second process. Window work runs inside
 * Ui.Run on playlists set up through Music.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evmevio.Windows7;
using Evmevio.Windows7.WindowsForms;
using WelsaRio;
using Xunit;

namespace Tests
{
    public class QPlayerSystemTests
    {
        [Fact]
        public void UnderMonoTheWindowsCallsFindNothingAndStopNothing()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                TaskBarExtensions.Attach();
                using (var window = new QPlayerWindow())
                {
                    // Waiting 300 ms while pumping gives Attach time to take effect before it is
                    // checked to be off. The progress, notify icon and stop calls below only have
                    // to return without throwing, and both instance calls must return false.
                    Ui.WaitFor(() => false, 300);
                    Assert.False(TaskBarExtensions.IsTaskBarExtensionsAttached());
                    TaskBarExtensions.SetProgressValue(10, 100);
                    TaskBarExtensions.SetProgressState(ProgressState.Paused);
                    Assert.False(Win32.IsKeydown(Win32.VirtualKey.VK_LSHIFT));
                    window.PlayFromList("01 First.wav");
                    window.Form.SetNotifyIconText("a title for Messenger");
                    Ui.Call(window.Player, "labelStop_Click", null, EventArgs.Empty);
                    Assert.False(new WindowAPI().HandleRunningInstance(false));
                    Assert.False(new WindowAPI().PostTextToEarlierInstance(AppMessageFilter.AppMessageType.PlayFile, "x"));
                }
            });
        }

        [Fact]
        public void WhatASecondStartPostsIsDecodedAndDoneByTheFirst()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    var filter = Ui.Get<AppMessageFilter>(window.Player, "appMessageFilter");
                    // A text may span several messages, so each one is passed in order. False from
                    // PreFilterMessage leaves the message to normal dispatch, and after the last
                    // message the posted file is playing.
                    foreach (Message message in WindowAPI.CreateAppMessages(window.Form.Handle, AppMessageFilter.AppMessageType.PlayFile, Path.Combine(music, "Other", "03 Third.wav")))
                    {
                        Message m = message;
                        Assert.False(filter.PreFilterMessage(ref m));
                    }
                    Assert.Equal("03 Third.wav", window.Playing);
                    window.Player.BAStop();

                    // A file added after the list has loaded appears once RefreshList for its
                    // folder is handled; the wait gives the reload time to finish.
                    Music.Wav(music, "Other/05 Fifth.wav", 1);
                    foreach (Message message in WindowAPI.CreateAppMessages(window.Form.Handle, AppMessageFilter.AppMessageType.RefreshList, Path.Combine(music, "Other")))
                    {
                        Message m = message;
                        filter.PreFilterMessage(ref m);
                    }
                    Assert.True(Ui.WaitFor(() => window.IndexOf("05 Fifth.wav") > -1));
                }
            });
        }

        [Fact]
        public void TheAppMessageProtocolCarriesItsTypeAndLatinText()
        {
            // LOWORD keeps the low 16 bits: 0x12345666 gives 0x5666, and -1, with every bit set,
            // gives 0xFFFF.
            Assert.Equal(0x5666, Win32.LOWORD(0x12345666));
            Assert.Equal(0xFFFF, Win32.LOWORD(-1));
            var filter = new AppMessageFilter();
            var received = new System.Collections.Generic.List<string>();
            // A filter with no window still raises AppMessage once per complete message sequence,
            // so two types give exactly two entries.
            filter.AppMessage += (type, text) => received.Add(type + "=" + text);
            foreach (var type in new[] { AppMessageFilter.AppMessageType.Stop, AppMessageFilter.AppMessageType.RefreshList })
            {
                // The text carries a non-ASCII Latin letter, a backslash and colons, and all must
                // arrive unchanged for either type. A zero handle is enough because the messages
                // are only filtered, never sent.
                foreach (Message message in WindowAPI.CreateAppMessages(IntPtr.Zero, type, "C:\\Müsic:x"))
                {
                    Message m = message;
                    filter.PreFilterMessage(ref m);
                }
            }
            Assert.Equal(new[] { "Stop=C:\\Müsic:x", "RefreshList=C:\\Müsic:x" }, received);
        }

        [Fact]
        public void OpenDirectoryToExplorerShowsTheFileOrFolderAndReportsOneThatIsGone()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            // RecordingProgram returns a file path. The waits below expect that file to appear
            // holding the arguments of an explorer.exe start.
            string record = TestHome.RecordingProgram("explorer.exe");
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    window.Select("03 Third.wav");
                    Ui.Call(window.List, "menuItemOpenDirectoryToExplorer_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => File.Exists(record)));
                    // Selecting a file starts explorer with "/select," followed by the file's
                    // path. Backslashes and doubled slashes are normalised before comparing.
                    Assert.Equal("/select," + Path.Combine(music, "Other", "03 Third.wav"), File.ReadAllText(record).Trim().Replace("\\", "/").Replace("//", "/"));

                    File.Delete(record);
                    // The tab handler acts on the tab that opened its context menu, so that
                    // private field is set to the first tab; that tab's folder is passed to
                    // explorer unchanged.
                    Ui.Set(window.Playlist, "contextMenuSelectedButton", window.List.Tabs.Controls[0]);
                    Ui.Call(window.Playlist, "openDirectoryToExplorerToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => File.Exists(record)));
                    Assert.Equal(music, File.ReadAllText(record).Trim());

                    // Once the folder is gone, the list handler reports it in a message box, which
                    // is answered OK.
                    Directory.Delete(Path.Combine(music, "Other"), true);
                    var messages = Ui.AnswerDialogs(DialogResult.OK);
                    Ui.Call(window.List, "menuItemOpenDirectoryToExplorer_Click", null, EventArgs.Empty);
                    Assert.Contains(messages, m => m.StartsWith("Cannot find current directory"));
                }
            });
        }

        [Fact]
        public void TheContextMenuMarksSettingsWithTheShieldWhenTheUserIsNoAdministrator()
        {
            string music = Music.Library();
            Music.UsePlaylists(music);
            Ui.Run(() =>
            {
                using (var window = new QPlayerWindow())
                {
                    Ui.Call(window.List, "contextMenu1_Popup", null, EventArgs.Empty);
                    var settings = Ui.Get<MenuItem>(window.List, "menuItemSettings");
                    bool admin = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent())
                        .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                    // The settings item is owner-drawn, which is how the shield is shown, exactly
                    // when the system is Vista or later and the current user is not in the
                    // Administrators role.
                    Assert.Equal(VistaSecurity.IsVistaOrHigher() && !admin, settings.OwnerDraw);
                }
            });
        }
    }
}
