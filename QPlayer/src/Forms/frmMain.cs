/*
 * Runs the main window of a media player that hosts a playlist control above a player control,
 * links the two to each other, and passes their events on to the window title, the tray icon text,
 * the taskbar thumbnail buttons and a messenger status text. The constructor reads command-line
 * switches into flags. frmMain_Load uses those flags to open the window normally, hide it, or go
 * fullscreen, and to play or load a file passed as the first argument. Load also starts a silent
 * update check, and both of its callbacks build the thumbnail buttons; a found update is offered
 * through a clickable help balloon. Two timers defer work: one brings the window forward shortly
 * after OpenPlayer, and the other resets the title two seconds after a title change. Closing saves
 * window and list settings, aborts the update thread and ends the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Evmevio.Windows7.WindowsForms;

namespace WelsaRio
{
    /// <summary>
    /// The start-up flags below are set only in the constructor and are read later by Load, the
    /// open timer and the fullscreen toggle.
    /// </summary>
    public class frmMain : Form
    {
        private IContainer components;
        private NotifyIcon notifyIconCd;
        private Playlist playlist;
        private Player player1;
        private Image imageFrmMainSize;
        private Timer timerTitleRestoring;
        private Timer timerPlayerHide;
        private Timer timerOpenWindow;
        private bool disableTransparency;
        private bool startMinimized;
        private bool showSettings;
        /// <summary>
        /// Keeps the /topmost choice so that the open timer and the fullscreen toggle finish with
        /// TopMost true instead of clearing it.
        /// </summary>
        private bool startedAtTopMost;
        private bool startedAtFullscreen;
        private AppdateThread appDate;
        /// <summary>
        /// Starts true so the automatic check at load shows no "no updates" balloon; only a manual
        /// check sets it to false, and nothing here sets it back.
        /// </summary>
        private bool doNotShowUpdateMessage = true;
        private Boolean isVistaOrNewer;
        private Boolean isWin7OrNewer;
        private frmHelpBalloon helpBalloon;
        /// <summary>
        /// Stays null until CreateTaskBarToolBarButtons runs from one of the update callbacks.
        /// </summary>
        private IList<ThumbnailBarButton> thumbnailBarButtons;
        private ImageList thumbImages;
        private bool fullscreenMode;
        private bool updateReady;
        /// <summary>
        /// String.Empty means no file was given; Load compares against it to choose between playing
        /// a file and reading the saved list.
        /// </summary>
        private string fileToPlay = String.Empty;

        // Messenger relative
        private MessengerBL messengerBL = new MessengerBL();

        public frmMain(string[] args)
        {
            // Both flags come from Environment.OSVersion; 6.1 and above counts as Windows 7 or
            // newer, which later chooses between the tray icon and a taskbar button.
            isVistaOrNewer = Environment.OSVersion.Version >= new Version(5, 0);
            isWin7OrNewer = Environment.OSVersion.Version >= new Version(6, 1);
            disableTransparency = !isVistaOrNewer;
            // Switches match case-insensitively and in any order; unrecognised arguments are
            // ignored here.
            foreach (var arg in args)
            {
                if (arg.ToLowerInvariant() == "/settings")
                {
                    showSettings = true;
                }
                else if (arg.ToLowerInvariant() == "/min")
                {
                    startMinimized = true;
                }
                else if (arg.ToLowerInvariant() == "/topmost")
                {
                    startedAtTopMost = true;
                    // /topmost takes effect at once, before InitializeComponent, and the flag is
                    // kept for the later window handling.
                    TopLevel = true;
                    TopMost = true;
                }
                else if (arg.ToLowerInvariant() == "/fullscreen")
                {
                    startedAtFullscreen = true;
                }
            }
            // Only the first argument can be a file, and only if it does not start with '/'. For
            // example, "song.mp3 /min" plays song.mp3 and starts minimized, while "/min song.mp3"
            // ignores the file.
            if (args.Length > 0 && !args[0].StartsWith("/"))
            {
                fileToPlay = args[0];
            }
            // InitializeComponent must run before the next two lines because it creates playlist
            // and player1; they are then cross-linked so each can reach the other.
            InitializeComponent();
            player1.playlist1 = playlist;
            playlist.plFileListBox1.player1 = player1;
            helpBalloon = new frmHelpBalloon();
            // On Windows 7 and newer the tray icon is hidden and the window gets a taskbar button,
            // which InitializeComponent had turned off; older systems rely on the tray icon.
            if (isWin7OrNewer)
            {
                notifyIconCd.Visible = false;
                ShowInTaskbar = true;
            }
            else
            {
                notifyIconCd.Visible = true;
            }
        }

        /// <summary>
        /// The components container owns the tray icon and the three timers, so disposing it
        /// releases them too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The window starts minimized, out of the taskbar and at 0.8 opacity; Load and the open
        /// timer decide how it is actually shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof (frmMain));
            this.notifyIconCd = new System.Windows.Forms.NotifyIcon(this.components);
            this.timerTitleRestoring = new System.Windows.Forms.Timer(this.components);
            this.timerPlayerHide = new System.Windows.Forms.Timer(this.components);
            this.timerOpenWindow = new System.Windows.Forms.Timer(this.components);
            this.playlist = new WelsaRio.Playlist();
            this.player1 = new WelsaRio.Player();
            this.SuspendLayout();
            // 
            // notifyIconCd
            // 
            this.notifyIconCd.Icon = ((System.Drawing.Icon) (resources.GetObject("notifyIconCd.Icon")));
            this.notifyIconCd.Text = "QPlayer";
            this.notifyIconCd.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIconCd_MouseDown);
            // 
            // timerTitleRestoring
            // 
            this.timerTitleRestoring.Interval = 2000;
            this.timerTitleRestoring.Tick += new System.EventHandler(this.timerTitleRestoring_Tick);
            // 
            // timerPlayerHide
            // 
            this.timerPlayerHide.Interval = 200;
            // 
            // timerOpenWindow
            // 
            this.timerOpenWindow.Interval = 10;
            this.timerOpenWindow.Tick += new System.EventHandler(this.timerOpenWindow_Tick);
            // 
            // playlist
            // 
            this.playlist.BackColor = System.Drawing.Color.Black;
            this.playlist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.playlist.Location = new System.Drawing.Point(0, 0);
            this.playlist.Margin = new System.Windows.Forms.Padding(0);
            this.playlist.Name = "playlist";
            this.playlist.Size = new System.Drawing.Size(696, 364);
            this.playlist.TabIndex = 0;
            // 
            // player1
            // 
            this.player1.AutoHideControls = false;
            this.player1.BackColor = System.Drawing.Color.Black;
            this.player1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.player1.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular,
                                                        System.Drawing.GraphicsUnit.Point, ((Byte) (0)));
            this.player1.ForeColor = System.Drawing.Color.White;
            this.player1.IsPlaying = false;
            this.player1.Location = new System.Drawing.Point(0, 364);
            this.player1.Name = "player1";
            this.player1.Shuffle = WelsaRio.ShuffleType.Off;
            this.player1.Size = new System.Drawing.Size(696, 82);
            this.player1.TabIndex = 2;
            // 
            // frmMain
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(696, 446);
            this.Controls.Add(this.playlist);
            this.Controls.Add(this.player1);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(370, 200);
            this.Name = "frmMain";
            this.Opacity = 0.8;
            this.ShowInTaskbar = false;
            this.Text = "QPlayer";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing +=
                new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.LocationChanged += new System.EventHandler(this.frmMain_LocationChanged);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The order matters: window settings are applied before the first title reset, and the
        /// media player must initialise before any event is wired.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            if (!isWin7OrNewer)
            {
                // The tray tooltip before Windows 7 shows the assembly name, the product version
                // and the executable's last write date in d.M.yyyy form.
                notifyIconCd.Text = Assembly.GetExecutingAssembly().GetName().Name + " - v" +
                                   Application.ProductVersion + " - " +
                                   File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy");
            }
            SettingsBL.ApplyWindowSettings(this, player1);
            ResetTitle();
            // If the media player fails to start, the application exits and the return skips all
            // later wiring.
            if (!player1.InitMediaPlayer())
            {
                Application.Exit();
                return;
            }
            // Fullscreen takes precedence over /min, and /settings is honoured only when the
            // window opens normally.
            if (startedAtFullscreen)
            {
                plFileListBox1_ToggleFullscreenMode();
            }
            else if (!startMinimized)
            {
                OpenPlayer();
                if (showSettings)
                {
                    playlist.plFileListBox1.ShowSettings();
                }
            }
            else
            {
                Hide();
            }
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // The request for High priority can be refused; the Win32Exception is logged and
            // start-up continues.
            try { currentProcess.PriorityClass = System.Diagnostics.ProcessPriorityClass.High; }
            catch (System.ComponentModel.Win32Exception ex) { Logging.Log(ex.ToString()); }
            ResizeBegin += frmMain_ResizeBegin;
            ResizeEnd += frmMain_ResizeEnd;
            player1.TitleChanged += player1_TitleChanged;
            player1.TitleReset += player1_TitleReset;
            player1.TitleChanged += mediaPlayer1_TitleChanged;
            player1.ShuffleChanged += player1_ShuffleChanged;
            imageFrmMainSize = Common.GetResourceImage("sizing.gif");
            playlist.plFileListBox1.TransparencyChanged += plFileListBox1_TransparencyChanged;
            playlist.plFileListBox1.ApplicationTitle += plFileListBox1_ApplicationTitle;
            playlist.plFileListBox1.ToggleFullscreenMode += plFileListBox1_ToggleFullscreenMode;
            playlist.plFileListBox1.CheckForUpdates += plFileListBox1_CheckForUpdates;
            playlist.plFileListBox1.SetPlayerInstanceAndEvents(player1);
            playlist.plFileListBox1.LoadSettings();
            // The .M3U test is case-insensitive through ToUpper, so "LIST.m3u" loads as a list;
            // any other file is played and then the saved list is read.
            if (fileToPlay != String.Empty)
            {
                if (fileToPlay.ToUpper().EndsWith(".M3U"))
                {
                    playlist.plFileListBox1.ReadMemoryList(fileToPlay);
                }
                else
                {
                    player1.BAPlay(fileToPlay);
                    playlist.plFileListBox1.ReadMemoryList();
                }
            }
            else
            {
                playlist.plFileListBox1.ReadMemoryList();
            }
            // The update thread is created only after the list is loaded; the first check is
            // silent.
            appDate = new AppdateThread();
            appDate.NewUpdateAvailable += appDate_NewUpdateAvailable;
            appDate.NoUpdatesAvailable += appDate_NoUpdatesAvailable;
            helpBalloon.BalloonTipClicked += helpBalloon_BalloonTipClicked;
            StartCheckUpdates(true);
        }

        /// <summary>
        /// Where VistaSecurity.IsVistaOrHigher is false, layout is suspended for the whole
        /// drag-resize and resumed in frmMain_ResizeEnd, so the two calls pair up.
        /// </summary>
        private void frmMain_ResizeBegin(object sender, EventArgs e)
        {
            if (!VistaSecurity.IsVistaOrHigher())
            {
                SuspendLayout();
            }
        }

        private void frmMain_ResizeEnd(object sender, EventArgs e)
        {
            if (!VistaSecurity.IsVistaOrHigher())
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Before Windows 7, a minimized window is also made invisible, so only the tray icon
        /// remains; OpenPlayer later shows it again.
        /// </summary>
        private void frmMain_LocationChanged(object sender, EventArgs e)
        {
            if (!isWin7OrNewer)
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    Visible = false;
                }
            }
        }

        /// <summary>
        /// Saving, aborting and messenger cleanup share one try, so a failure in an early step
        /// skips the later ones; the error is logged and ExitThread still runs.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                SettingsBL.SaveWindowSettings(this, player1, playlist.plFileListBox1);
                playlist.plFileListBox1.SaveSettings();
                if (appDate != null)
                {
                    appDate.Abort();
                }
                // Remove (Open)Messenger - playing media text
                messengerBL.RemoveMessengerText();
            }
            catch (Exception ex)
            {
                Logging.Log(ex.ToString());
            }
            Application.ExitThread();
        }

        /// <summary>
        /// The taskbar button is refreshed only while taskbar extensions are attached.
        /// </summary>
        private void player1_ShuffleChanged()
        {
            if (TaskBarExtensions.IsTaskBarExtensionsAttached())
            {
                UpdateTaskBarToolBarButtons();
            }
        }

        /// <summary>
        /// Each update callback calls this, so every finished check builds a new image list and
        /// button list and adds them to the taskbar again.
        /// </summary>
        private void CreateTaskBarToolBarButtons()
        {
            thumbImages = new ImageList();
            thumbImages.ColorDepth = ColorDepth.Depth32Bit;
            thumbImages.ImageSize = new Size(16, 16);
            // Images must be in the order they are to be added to the taskbar.
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_shuffle_on.gif"));
            // 0
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_shuffle_off.gif"));
            // 1
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_prev.gif"));
            // 2
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_play.gif"));
            // 3
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_pause.gif"));
            // 4
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_stop.gif"));
            // 5
            thumbImages.Images.Add(Common.GetResourceImage("tb_button_next.gif")); // 6

            // The shuffle button uses image 0 when Shuffle is FromSelected and image 1 otherwise;
            // the other buttons use images 2 to 6. The tooltip text also serves as the button's
            // identity in button_Click and UpdateTaskBarToolBarButtons, so these strings must
            // match exactly.
            thumbnailBarButtons = new List<ThumbnailBarButton>
                                      {
                                          new ThumbnailBarButton(
                                              (UInt32)(player1.Shuffle == ShuffleType.FromSelected ? 0 : 1),
                                              (player1.Shuffle == ShuffleType.FromSelected ? "Shuffle on" : "Shuffle off"),
                                              false, false, false, false),
                                          new ThumbnailBarButton(2, "Previous", false, false, false, false),
                                          new ThumbnailBarButton(3, "Play", false, false, false, false),
                                          new ThumbnailBarButton(4, "Pause", false, false, false, false),
                                          new ThumbnailBarButton(5, "Stop", false, false, false, false),
                                          new ThumbnailBarButton(6, "Next", false, false, false, false)
                                      };
            foreach (var thumbnailBarButton in thumbnailBarButtons)
            {
                thumbnailBarButton.Click += button_Click;
            }
            AddThumbnailBarButtons(this, thumbnailBarButtons, thumbImages);
        }

        private delegate void AddThumbnailBarButtonsDelegate(Form f, IList<ThumbnailBarButton> buttons,
                                                             ImageList thumbImages);

        /// <summary>
        /// Update callbacks can arrive off the UI thread. In that case the call is posted back with
        /// BeginInvoke and returns, and the buttons are added on the second, UI-thread call.
        /// </summary>
        private void AddThumbnailBarButtons(Form f, IList<ThumbnailBarButton> buttons, ImageList thumbImages)
        {
            if (f.InvokeRequired)
            {
                f.BeginInvoke(new AddThumbnailBarButtonsDelegate(AddThumbnailBarButtons), new object[] {f, buttons, thumbImages});
                return;
            }
            TaskBarExtensions.AddThumbnailBarButtons(f, buttons, thumbImages);
        }

        /// <summary>
        /// Finds the shuffle button by either of its tooltips and pushes its current image and
        /// tooltip to the taskbar; the other buttons are not touched.
        /// </summary>
        private void UpdateTaskBarToolBarButtons()
        {
            foreach (var thumbnailBarButton in thumbnailBarButtons)
            {
                if (thumbnailBarButton.Tooltip == "Shuffle on")
                {
                    TaskBarExtensions.UpdateThumbnailBarButton(thumbnailBarButton);
                }
                else if (thumbnailBarButton.Tooltip == "Shuffle off")
                {
                    TaskBarExtensions.UpdateThumbnailBarButton(thumbnailBarButton);
                }
            }
        }

        /// <summary>
        /// Dispatches on the tooltip. The shuffle case swaps the tooltip and image index together,
        /// so the next click takes the other branch. For example, a click on "Shuffle on" sets
        /// Shuffle to Off, the tooltip to "Shuffle off" and the image to 1.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            var button = (ThumbnailBarButton) sender;
            switch (button.Tooltip)
            {
                case "Shuffle on":
                    player1.Shuffle = ShuffleType.Off;
                    button.Tooltip = "Shuffle off";
                    button.ImageIndex = 1;
                    UpdateTaskBarToolBarButtons();
                    break;
                case "Shuffle off":
                    player1.Shuffle = ShuffleType.FromSelected;
                    button.Tooltip = "Shuffle on";
                    button.ImageIndex = 0;
                    UpdateTaskBarToolBarButtons();
                    break;
                case "Previous":
                    player1.BAPrev();
                    break;
                case "Play":
                    player1.BAPlay();
                    break;
                case "Pause":
                    player1.BAPause();
                    break;
                case "Stop":
                    player1.BAStop();
                    break;
                case "Next":
                    player1.BANext(false);
                    break;
            }
        }

        /// <summary>
        /// The outer Suspend/ResumeLayout pair wraps both branches, and any exception is logged
        /// rather than passed to the caller.
        /// </summary>
        private void plFileListBox1_ToggleFullscreenMode()
        {
            SuspendLayout();
            try 
            {
        	    if (fullscreenMode)
            	{
            	    SuspendLayout();
                    try
            	    {
            		    // To leave fullscreen, the window is hidden while the player bar returns,
            		    // then it is shown restored with a sizable border.
            		    Visible = false;
            		    player1.ShowPlayer();
            		    fullscreenMode = false;
            		    Visible = true;
            		    WindowState = FormWindowState.Normal;
            		    FormBorderStyle = FormBorderStyle.Sizable;
                    }
                    finally
            	    {
            		    ResumeLayout();
            	    }	
        	    }
        	    else
        	    {
                    SuspendLayout();
                    try
            	    {
            		    // The window is restored and made borderless first; DoEvents lets those
            		    // pending messages be handled before it is maximized and the player bar is
            		    // hidden.
            		    Visible = false;
            		    WindowState = FormWindowState.Normal;
            		    FormBorderStyle = FormBorderStyle.None;
            		    Application.DoEvents();
            		    WindowState = FormWindowState.Maximized;
            		    fullscreenMode = true;
            		    player1.HidePlayer();
            		    Visible = true;
            		    // Setting the opposite value first makes the second assignment a real
            		    // change, so z-order is set again. The window ends topmost only if started
            		    // with /topmost.
            		    if (startedAtTopMost)
            		    {
            			    TopMost = false;
            			    TopMost = true;
            		    }
            		    else
            		    {
            			    TopMost = true;
            			    TopMost = false;
            		    }
                    }
                    finally
            	    {
            		    ResumeLayout();
            	    }
            	    // The list gets focus only after entering fullscreen.
            	    playlist.plFileListBox1.FocusList();
                }

            }
            catch (Exception ex)
            {
                Logging.Log(ex.ToString());
            }
            finally
            {
                ResumeLayout();
            }
        }

        private void plFileListBox1_TransparencyChanged(double transparency)
        {
            // The value goes straight to Form.Opacity, where 0 is fully transparent and 1 is
            // opaque.
            Opacity = transparency;
        }

        private void plFileListBox1_ApplicationTitle(String title)
        {
            SetTitle(title, false);
        }

        private void player1_TitleReset()
        {
            ResetTitle();
        }

        private void player1_TitleChanged(String title)
        {
            SetTitle(title, false);
        }

        /// <summary>
        /// The taskbar buttons are built even when no update exists; the balloon appears only after
        /// a manual check.
        /// </summary>
        private void appDate_NoUpdatesAvailable(string reasonText)
        {
            if (TaskBarExtensions.IsTaskBarExtensionsAttached())
            {
                CreateTaskBarToolBarButtons();
            }
            if (!doNotShowUpdateMessage)
            {
                // A null Tag tells helpBalloon_BalloonTipClicked that this balloon has nothing to
                // install.
                helpBalloon.Tag = null;
                helpBalloon.ShowBalloonTip(2000, "QPlayer", reasonText, 55);
            }
        }

        private void plFileListBox1_CheckForUpdates()
        {
            // From here on, "no updates" results are shown to the user.
            doNotShowUpdateMessage = false;
            StartCheckUpdates(false);
        }

        private void StartCheckUpdates(bool silent)
        {
            // The check writes to a fresh path from Path.GetTempFileName; non-silent checks first
            // show a one-second balloon.
            updateReady = false;
            if (!silent)
            {
                helpBalloon.ShowBalloonTip(1000, "QPlayer", "Checking and downloading updates, please wait.", 55);
            }
            appDate.CheckAndDownloadUpdates("qplayer", Path.GetTempFileName());
        }

        private void appDate_NewUpdateAvailable(string zipFilename)
        {
            if (TaskBarExtensions.IsTaskBarExtensionsAttached())
            {
                CreateTaskBarToolBarButtons();
            }
            // The zip path is handed to StartUpdate, which may need to move to the UI thread.
            updateReady = true;
            StartUpdate(zipFilename);
        }

        private delegate void StartUpdateDelegate(string zipFilename);

        private void StartUpdate(string zipFilename)
        {
            // Posts itself to the UI thread when called from the update thread, then returns.
            if (InvokeRequired)
            {
                BeginInvoke(new StartUpdateDelegate(StartUpdate), new object[] {zipFilename});
                return;
            }
            // The Tag carries the zip path to the click handler, and the balloon stays for seven
            // seconds.
            helpBalloon.Tag = zipFilename;
            helpBalloon.ShowBalloonTip(7000, "QPlayer", "Update is available. Please click here to install it.", 55);
        }

        private void helpBalloon_BalloonTipClicked(object sender, EventArgs e)
        {
            // A non-null Tag means the balloon came from StartUpdate; the install is started and
            // the application exits.
            updateReady = helpBalloon.Tag != null;
            if (updateReady)
            {
                AppdateBL.StartInstall((string) helpBalloon.Tag);
                Application.Exit();
            }
        }

        private void mediaPlayer1_TitleChanged(String lyricData)
        {
            SetTitle(lyricData, false);
        }

        /// <summary>
        /// Left click opens the window. Middle click stops with left Ctrl held, and otherwise
        /// pauses only while playing. Any other button skips ahead, passing true with left Ctrl
        /// held, and starts playback if nothing is playing.
        /// </summary>
        private void notifyIconCd_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OpenPlayer();
            }
            else if (e.Button == MouseButtons.Middle)
            {
                if (Win32.IsKeydown(Win32.VirtualKey.VK_LCONTROL))
                {
                    player1.BAStop();
                }
                else if (player1.IsPlaying)
                {
                    player1.BAPause();
                }
            }
            else
            {
                if (Win32.IsKeydown(Win32.VirtualKey.VK_LCONTROL))
                {
                    player1.BANext(true);
                }
                else
                {
                    player1.BANext(false);
                }

                if (!player1.IsPlaying)
                {
                    player1.BAPlay();
                }
            }
        }

        /// <summary>
        /// This is a one-shot timer that stops itself first. It forces the window to the top, shows
        /// it restored, and then releases TopMost unless /topmost was given. With /topmost,
        /// TopLevel and TopMost are cleared first so that setting them true is a change.
        /// </summary>
        private void timerOpenWindow_Tick(object sender, EventArgs e)
        {
            timerOpenWindow.Stop();
            if (startedAtTopMost)
            {
                TopLevel = false;
                TopMost = false;
            }
            TopLevel = true;
            TopMost = true;
            BringToFront();
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
            Focus();
            if (!startedAtTopMost)
            {
                TopMost = false;
            }
            playlist.plFileListBox1.FocusList();
        }

        /// <summary>
        /// Fires two seconds after a title change and puts back the standard title.
        /// </summary>
        private void timerTitleRestoring_Tick(object sender, EventArgs e)
        {
            ResetTitle();
        }

        private delegate void PlayFileDelegate(string file);

        /// <summary>
        /// Moves itself to the player's UI thread before starting playback.
        /// </summary>
        private void PlayFile(string file)
        {
            if (player1.InvokeRequired)
            {
                player1.BeginInvoke(new PlayFileDelegate(PlayFile), new object[] {file});
                return;
            }
            player1.BAPlay(file);
        }

        /// <summary>
        /// Showing is deferred to timerOpenWindow_Tick, which runs after about 10 ms.
        /// </summary>
        private void OpenPlayer()
        {
            timerOpenWindow.Start();
        }

        /// <summary>
        /// The title is chosen in order: the media title, then the file name, then the name,
        /// version and date text, which also clears the messenger text. In every case the restore
        /// timer is stopped.
        /// </summary>
        public void ResetTitle()
        {
            if (player1.IsPlaying)
            {
                if (player1.title != String.Empty)
                {
                    Text = Assembly.GetExecutingAssembly().GetName().Name + " - " + player1.title;
                    SetNotifyIconText(player1.title);
                }
                else if (player1.filename != String.Empty)
                {
                    Text = Assembly.GetExecutingAssembly().GetName().Name + " - " + player1.filename;
                    SetNotifyIconText(player1.filename);
                }
                else
                {
                    notifyIconCd.Text = Text = Assembly.GetExecutingAssembly().GetName().Name + " - v" +
                                               Application.ProductVersion + " - " +
                                               File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy");
                    // Remove (Open)Messenger - playing media text
                    messengerBL.RemoveMessengerText();
                }
            }
            else
            {
                notifyIconCd.Text = Text = Assembly.GetExecutingAssembly().GetName().Name + " - v" +
                                           Application.ProductVersion + " - " +
                                           File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy");
                // Remove (Open)Messenger - playing media text
                messengerBL.RemoveMessengerText();
            }
            timerTitleRestoring.Enabled = false;
        }


        /// <summary>
        /// Setup the Text for QPlayer and (Open)Messenger
        /// </summary>
        /// <param name="text">Text to be set</param>
        /// <param name="isLyric">If the Text is a lyric or not (default)</param>
        public void SetTitle(string text, bool isLyric)
        {
            // An empty text leaves only the assembly name in the window and tray, and clears the
            // messenger text.
            if (text != String.Empty)
            {
                Text = Assembly.GetExecutingAssembly().GetName().Name + " - " + text;
                SetNotifyIconText(text);
            }
            else
            {
                notifyIconCd.Text = Text = Assembly.GetExecutingAssembly().GetName().Name;
                // Remove (Open)Messenger - playing media text
                messengerBL.RemoveMessengerText();
            }
            // Lyric text stops the timer so it stays shown. Every call in this class passes false.
            if (isLyric)
            {
                timerTitleRestoring.Enabled = false;
            }
            else
            {
                // Disabling and then enabling restarts the count, so the reset comes two seconds
                // after the latest change.
                timerTitleRestoring.Enabled = false;
                timerTitleRestoring.Enabled = true;
            }
        }

        /// <summary>
        /// Setup NotifyIcon title and Messenger (new chat program)
        /// </summary>
        public void SetNotifyIconText(string text)
        {
            // NotifyIcon.Text must be shorter than 64 characters. A 70-character text becomes its
            // first 60 plus "...", 63 in total, while a 63-character text is kept whole. The
            // messenger always gets the full text.
            notifyIconCd.Text = (text.Length > 63 ? text.Substring(0, 60) + "..." : text);
            // Send to Messenger
            messengerBL.SetMessengerText("Music", text);
        }
    }
}
