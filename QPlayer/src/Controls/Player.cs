/*
 * Wraps the BASS audio library in a WinForms user control that plays local files, network shares
 * and URL streams, with transport buttons, position and volume sliders, a spectrum view, lyric
 * lines and a status line. Buttons and the application message filter call the BA* methods, which
 * go through Playfile, OpenStream and ChannelPlay to create a BASS channel and keep its handle in
 * the single stream field that the volume, position, timer and stop code all read. A timer polls
 * that handle to draw the spectrum, move the slider, show lyrics and detect the end of a track,
 * then asks the playlist for the next file. Mute, volume, pin and spectrum choices are loaded from
 * application settings and saved back on change. BASS must be loaded by InitBassAudioLibrary,
 * either through InitMediaPlayer or lazily from InitDeviceIfNeeded, before a device or stream can
 * be created.
 */
namespace WelsaRio {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Evmevio.Windows7;
    using Evmevio.Windows7.WindowsForms;
    using QPlayer;
    using Un4seen.Bass;
    using Un4seen.Bass.AddOn.Tags;
    using Un4seen.Bass.AddOn.Wma;
    using Un4seen.Bass.Misc;

    /// <summary>
    /// Owns at most one open BASS channel at a time, held in stream; zero in that field means
    /// nothing is open, and every method that touches BASS checks it first. The pairs
    /// labelShuffle/labelShuffleOff, labelMuted/labelNotMuted and labelPinOn/labelPinOff are
    /// toggled by Visible so that only one of each pair shows.
    /// </summary>
    public class Player : UserControl {
        private IContainer components;
        /// <summary>
        /// Starts ten seconds in the past so the one-second guard in UpdatePosition lets the time
        /// text through from the very first tick.
        /// </summary>
        private DateTime lastSlidePosChange = DateTime.Now.AddSeconds(-10.0);
        private Lyrics lyrics = new Lyrics();
        private Visuals _vis = new Visuals();
        /// <summary>
        /// Holds PrevHistoryItem entries with the newest at index 0 and at most 50 entries; index 0
        /// is the track now playing, so BAPrev needs two entries to step back.
        /// </summary>
        public ArrayList prevHistory = new ArrayList();
        private string lastTimeText = string.Empty;
        private string lastStatusText = string.Empty;
        /// <summary>
        /// Stays -1 until InitDevice resolves a device index; -1 is also what GetDeviceId returns
        /// when no device matches the setting.
        /// </summary>
        private int lastDeviceId = -1;
        private bool defaultDevice = true;
        private string lastLyricData = "";
        public string filename = "";
        public string title = "";
        /// <summary>
        /// Playback level on a 0 to 1 scale, kept apart from mute: muting writes 0 to the channel
        /// but leaves this value so unmuting can restore it.
        /// </summary>
        private float volume = 1f;
        private ShuffleType shuffle = ShuffleType.FromSelected;
        private string lastSelectedFileInfo = "";
        /// <summary>
        /// Starts a day in the past so SetStatusText's ten-second hold-back does not block the
        /// first lyric line.
        /// </summary>
        private DateTime lastSelectedFileInfoDate = DateTime.Now.AddDays(-1.0);
        private Slider sliderPosition;
        private VolumeSlider volumeSlider1;
        public Playlist playlist1;
        private ScrollLabel labelStatusText;
        private Label labelShuffleOff;
        private Label labelShuffle;
        private Label labelPrev;
        private Label labelPlay;
        private Label labelPause;
        private Label labelStop;
        private Label labelNext;
        private Label labelMuted;
        private Label labelNotMuted;
        private PictureBox pictureBox1;
        private Timer timerPlayerHide;
        private Label labelPinOn;
        private Label labelPinOff;
        private Label label1;
        private Timer timer1;
        private PictureBox pictureBoxSongIcon;
        private Label labelPosition;
        private AppMessageFilter appMessageFilter;
        /// <summary>
        /// Maps plugin handles to file names as returned by BASS_PluginLoadDirectory; stays null
        /// when the Plugins folder does not exist.
        /// </summary>
        private Dictionary<int, string> loadedPlugIns;
        /// <summary>
        /// Current BASS channel handle, or 0 when none is open. ChannelPlay's finally block
        /// replaces it; StopStream and BAStop free it and reset it to 0.
        /// </summary>
        private int stream;
        /// <summary>
        /// Cursor passed by reference into Lyrics.GetLyricDataToTime; RewindLyricPosition sets it
        /// back to 0 after a seek.
        /// </summary>
        private int lastLyricPosition;
        private double old_position;
        /// <summary>
        /// Selects the visualisation in DrawSpectrumPicture: 0 to 3 draw different spectrum styles
        /// and 4 draws nothing. Values outside 0..4 from settings are reset to 0.
        /// </summary>
        private int spectrumId;
        /// <summary>
        /// Makes EndOfStream fire once per track even though the timer can see the end condition on
        /// several ticks; ChannelPlay clears it whenever a new channel starts.
        /// </summary>
        private bool endOfStreamSended;
        /// <summary>
        /// True when playback comes from the playlist through the five-argument BAPlay, false for a
        /// single file through BAPlay(string); only when true (and IsPlaying) does the end of a
        /// track move on to the next file.
        /// </summary>
        private bool Repeat;
        private bool LyricsLoaded;
        private string RootFolder;
        private int SelectedID;
        private BASSFlag bassCreateStreamFlags;
        private bool isMuted;
        private bool autoHideControls;
        /// <summary>
        /// Set only at the end of InitBassAudioLibrary; InitDeviceIfNeeded reads it to load BASS on
        /// first use.
        /// </summary>
        public bool BassLibrariesLoaded;

        /// <summary>
        /// Raised with the new track title, or with a message such as a missing file or the shuffle
        /// state, so the host can show it.
        /// </summary>
        public event TitleChangedHandler TitleChanged;
        /// <summary>
        /// Raised from SetStoppedState so the host can drop whatever title it is showing.
        /// </summary>
        public event TitleResetHandler TitleReset;
        public event ShuffleChangedHandler ShuffleChanged;

        /// <summary>
        /// Set true by Playfile after a new channel starts and false by BAStop; the resume path in
        /// ContinueChannelIfPaused leaves it as it was. BAPrev and the end-of-track check both read
        /// it.
        /// </summary>
        public bool IsPlaying { get; set; }

        /// <summary>
        /// After InitializeComponent creates the labels, loads each button image and wires click
        /// and hover handlers. Next is bound to MouseDown instead of Click so a right-button press
        /// can be told apart, and both shuffle labels share one click handler.
        /// </summary>
        public Player() {
            this.InitializeComponent();
            this.labelPrev.Image = Common.GetResourceImage("button_prev.gif");
            this.labelPrev.Click += new EventHandler(this.labelPrev_Click);
            this.labelPrev.MouseLeave += new EventHandler(this.labelPrev_MouseLeave);
            this.labelPrev.MouseEnter += new EventHandler(this.labelPrev_MouseEnter);
            this.labelPlay.Image = Common.GetResourceImage("button_play.gif");
            this.labelPlay.Click += new EventHandler(this.labelPlay_Click);
            this.labelPlay.MouseLeave += new EventHandler(this.labelPlay_MouseLeave);
            this.labelPlay.MouseEnter += new EventHandler(this.labelPlay_MouseEnter);
            this.labelPause.Image = Common.GetResourceImage("button_pause.gif");
            this.labelPause.Click += new EventHandler(this.labelPause_Click);
            this.labelPause.MouseLeave += new EventHandler(this.labelPause_MouseLeave);
            this.labelPause.MouseEnter += new EventHandler(this.labelPause_MouseEnter);
            this.labelStop.Image = Common.GetResourceImage("button_stop.gif");
            this.labelStop.Click += new EventHandler(this.labelStop_Click);
            this.labelStop.MouseLeave += new EventHandler(this.labelStop_MouseLeave);
            this.labelStop.MouseEnter += new EventHandler(this.labelStop_MouseEnter);
            this.labelNext.Image = Common.GetResourceImage("button_next.gif");
            this.labelNext.MouseDown += new MouseEventHandler(this.labelNext_MouseDown);
            this.labelNext.MouseLeave += new EventHandler(this.labelNext_MouseLeave);
            this.labelNext.MouseEnter += new EventHandler(this.labelNext_MouseEnter);
            this.labelShuffle.Image = Common.GetResourceImage("button_shuffle_selected.gif");
            this.labelShuffle.Click += new EventHandler(this.labelShuffle_Click);
            this.labelShuffle.MouseLeave += new EventHandler(this.labelShuffle_MouseLeave);
            this.labelShuffle.MouseEnter += new EventHandler(this.labelShuffle_MouseEnter);
            this.labelShuffleOff.Image = Common.GetResourceImage("button_shuffle_off.gif");
            this.labelShuffleOff.Click += new EventHandler(this.labelShuffle_Click);
            this.labelShuffleOff.MouseLeave += new EventHandler(this.labelShuffleOff_MouseLeave);
            this.labelShuffleOff.MouseEnter += new EventHandler(this.labelShuffleOff_MouseEnter);
            this.labelMuted.Image = Common.GetResourceImage("volume_muted.gif");
            this.labelMuted.Click += new EventHandler(this.labelMuted_Click);
            this.labelMuted.MouseLeave += new EventHandler(this.labelMuted_MouseLeave);
            this.labelMuted.MouseEnter += new EventHandler(this.labelMuted_MouseEnter);
            this.labelNotMuted.Image = Common.GetResourceImage("volume_notmuted.gif");
            this.labelNotMuted.Click += new EventHandler(this.labelNotMuted_Click);
            this.labelNotMuted.MouseLeave += new EventHandler(this.labelNotMuted_MouseLeave);
            this.labelNotMuted.MouseEnter += new EventHandler(this.labelNotMuted_MouseEnter);
            this.labelPinOn.Image = Common.GetResourceImage("pin_on.gif");
            this.labelPinOn.Click += new EventHandler(this.labelPinOn_Click);
            this.labelPinOn.MouseLeave += new EventHandler(this.labelPinOn_MouseLeave);
            this.labelPinOn.MouseEnter += new EventHandler(this.labelPinOn_MouseEnter);
            this.labelPinOff.Image = Common.GetResourceImage("pin_off.gif");
            this.labelPinOff.Click += new EventHandler(this.labelPinOff_Click);
            this.labelPinOff.MouseLeave += new EventHandler(this.labelPinOff_MouseLeave);
            this.labelPinOff.MouseEnter += new EventHandler(this.labelPinOff_MouseEnter);
        }

        /// <summary>
        /// Designer layout. The paired labels sit at identical locations and sizes so that swapping
        /// Visible replaces one icon with the other in place, and the position slider starts
        /// disabled until SetPlayingState enables it for a local file.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Player));
            this.labelShuffleOff = new Label();
            this.labelShuffle = new Label();
            this.labelPrev = new Label();
            this.labelPlay = new Label();
            this.labelPause = new Label();
            this.labelStop = new Label();
            this.labelNext = new Label();
            this.labelMuted = new Label();
            this.labelNotMuted = new Label();
            this.pictureBox1 = new PictureBox();
            this.timerPlayerHide = new Timer(this.components);
            this.labelPinOn = new Label();
            this.labelPinOff = new Label();
            this.label1 = new Label();
            this.timer1 = new Timer(this.components);
            this.pictureBoxSongIcon = new PictureBox();
            this.labelPosition = new Label();
            this.volumeSlider1 = new VolumeSlider();
            this.labelStatusText = new ScrollLabel();
            this.sliderPosition = new Slider();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxSongIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelShuffleOff
            // 
            this.labelShuffleOff.BackColor = Color.Black;
            this.labelShuffleOff.Location = new Point(3, 26);
            this.labelShuffleOff.Name = "labelShuffleOff";
            this.labelShuffleOff.Size = new Size(20, 20);
            this.labelShuffleOff.TabIndex = 23;
            //
            // labelShuffle
            // 
            this.labelShuffle.BackColor = Color.Black;
            this.labelShuffle.Location = new Point(3, 26);
            this.labelShuffle.Name = "labelShuffle";
            this.labelShuffle.Size = new Size(20, 20);
            this.labelShuffle.TabIndex = 24;
            // 
            // labelPrev
            // 
            this.labelPrev.BackColor = Color.Black;
            this.labelPrev.Location = new Point(26, 26);
            this.labelPrev.Name = "labelPrev";
            this.labelPrev.Size = new Size(20, 20);
            this.labelPrev.TabIndex = 25;
            // 
            // labelPlay
            // 
            this.labelPlay.BackColor = Color.Black;
            this.labelPlay.Location = new Point(49, 26);
            this.labelPlay.Name = "labelPlay";
            this.labelPlay.Size = new Size(20, 20);
            this.labelPlay.TabIndex = 26;
            // 
            // labelPause
            // 
            this.labelPause.BackColor = Color.Black;
            this.labelPause.Location = new Point(72, 26);
            this.labelPause.Name = "labelPause";
            this.labelPause.Size = new Size(20, 20);
            this.labelPause.TabIndex = 27;
            // 
            // labelStop
            // 
            this.labelStop.BackColor = Color.Black;
            this.labelStop.Location = new Point(95, 26);
            this.labelStop.Name = "labelStop";
            this.labelStop.Size = new Size(20, 20);
            this.labelStop.TabIndex = 28;
            // 
            // labelNext
            // 
            this.labelNext.BackColor = Color.Black;
            this.labelNext.Location = new Point(118, 26);
            this.labelNext.Name = "labelNext";
            this.labelNext.Size = new Size(20, 20);
            this.labelNext.TabIndex = 29;
            // 
            // labelMuted
            // 
            this.labelMuted.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelMuted.BackColor = Color.Black;
            this.labelMuted.Location = new Point(604, 25);
            this.labelMuted.Name = "labelMuted";
            this.labelMuted.Size = new Size(22, 22);
            this.labelMuted.TabIndex = 30;
            // 
            // labelNotMuted
            // 
            this.labelNotMuted.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelNotMuted.BackColor = Color.Black;
            this.labelNotMuted.Location = new Point(604, 25);
            this.labelNotMuted.Name = "labelNotMuted";
            this.labelNotMuted.Size = new Size(22, 22);
            this.labelNotMuted.TabIndex = 31;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pictureBox1.BackColor = Color.Black;
            this.pictureBox1.Cursor = Cursors.Hand;
            this.pictureBox1.Location = new Point(162, 20);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(417, 29);
            this.pictureBox1.TabIndex = 32;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new EventHandler(this.spectrumPictureBox_Click);
            // 
            // timerPlayerHide
            // 
            this.timerPlayerHide.Interval = 200;
            this.timerPlayerHide.Tick += new EventHandler(this.timerPlayerHide_Tick);
            // 
            // labelPinOn
            // 
            this.labelPinOn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.labelPinOn.BackColor = Color.Black;
            this.labelPinOn.Location = new Point(670, 58);
            this.labelPinOn.Name = "labelPinOn";
            this.labelPinOn.Size = new Size(0x10, 0x16);
            this.labelPinOn.TabIndex = 37;
            // 
            // labelPinOff
            // 
            this.labelPinOff.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.labelPinOff.BackColor = Color.Black;
            this.labelPinOff.Location = new Point(670, 58);
            this.labelPinOff.Name = "labelPinOff";
            this.labelPinOff.Size = new Size(0x10, 0x16);
            this.labelPinOff.TabIndex = 38;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.BackColor = Color.FromArgb(0x1f, 0x1f, 0x1f);
            this.label1.Location = new Point(0, 0x38);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x2b3, 1);
            this.label1.TabIndex = 39;
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // pictureBoxSongIcon
            // 
            this.pictureBoxSongIcon.Location = new Point(4, 0x3d);
            this.pictureBoxSongIcon.Margin = new Padding(0);
            this.pictureBoxSongIcon.Name = "pictureBoxSongIcon";
            this.pictureBoxSongIcon.Size = new Size(0x11, 0x11);
            this.pictureBoxSongIcon.TabIndex = 40;
            this.pictureBoxSongIcon.TabStop = false;
            // 
            // labelPosition
            // 
            this.labelPosition.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelPosition.Font = new Font("Verdana", 6.75f);
            this.labelPosition.ForeColor = Color.White;
            this.labelPosition.Location = new Point(580, 0x3d);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new Size(0x58, 0x11);
            this.labelPosition.TabIndex = 41;
            this.labelPosition.Text = "Stopped";
            this.labelPosition.TextAlign = ContentAlignment.MiddleRight;
            this.labelPosition.UseMnemonic = false;
            // 
            // volumeSlider1
            // 
            this.volumeSlider1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.volumeSlider1.BackColor = Color.Black;
            this.volumeSlider1.ButtonBackgroundColor = Color.Black;
            this.volumeSlider1.ForeColor = Color.FromArgb(0x83, 0x83, 0x83);
            this.volumeSlider1.Location = new Point(0x275, 0x1c);
            this.volumeSlider1.Margin = new Padding(0);
            this.volumeSlider1.Name = "volumeSlider1";
            this.volumeSlider1.Size = new Size(0x38, 0x11);
            this.volumeSlider1.TabIndex = 20;
            this.volumeSlider1.Value = 100.0;
            this.volumeSlider1.ValueChanged += new VolumeSlider.ValueChangedHandler(this.volumeSlider1_ValueChanged);
            this.volumeSlider1.Slide += new VolumeSlider.SlideHandler(this.volumeSlider1_Slide);
            // 
            // labelStatusText
            // 
            this.labelStatusText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelStatusText.AutoEllipsis = true;
            this.labelStatusText.BackColor = Color.Transparent;
            this.labelStatusText.Cursor = Cursors.Default;
            this.labelStatusText.Font = new Font("Verdana", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelStatusText.ForeColor = Color.FromArgb(0x83, 0x83, 0x83);
            this.labelStatusText.Location = new Point(0x1a, 0x3d);
            this.labelStatusText.Name = "labelStatusText";
            this.labelStatusText.Size = new Size(0x228, 0x11);
            this.labelStatusText.TabIndex = 0x13;
            this.labelStatusText.TextAlign = ContentAlignment.MiddleLeft;
            this.labelStatusText.UseMnemonic = false;
            // 
            // sliderPosition
            // 
            this.sliderPosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sliderPosition.ButtonImage = ((Image)(resources.GetObject("sliderPosition.ButtonImage")));
            this.sliderPosition.Enabled = false;
            this.sliderPosition.ForeColor = Color.FromArgb(0x83, 0x83, 0x83);
            this.sliderPosition.Location = new Point(6, 4);
            this.sliderPosition.Name = "sliderPosition";
            this.sliderPosition.Size = new Size(0x2a7, 9);
            this.sliderPosition.TabIndex = 0xd;
            this.sliderPosition.Value = 0.0;
            this.sliderPosition.ValueChanged += new Slider.ValueChangedHandler(this.sliderPosition_ValueChanged);
            this.sliderPosition.Slide += new Slider.SlideHandler(this.sliderPosition_Slide);
            // 
            // Player
            // 
            this.BackColor = Color.Black;
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.pictureBoxSongIcon);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelPinOff);
            this.Controls.Add(this.labelPinOn);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelNotMuted);
            this.Controls.Add(this.labelMuted);
            this.Controls.Add(this.labelNext);
            this.Controls.Add(this.labelStop);
            this.Controls.Add(this.labelPause);
            this.Controls.Add(this.labelPlay);
            this.Controls.Add(this.labelPrev);
            this.Controls.Add(this.labelShuffle);
            this.Controls.Add(this.labelShuffleOff);
            this.Controls.Add(this.volumeSlider1);
            this.Controls.Add(this.labelStatusText);
            this.Controls.Add(this.sliderPosition);
            this.Font = new Font("Lucida Console", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Name = "Player";
            this.Size = new Size(0x2b3, 0x52);
            this.Load += new EventHandler(this.Player_Load);
            this.Resize += new EventHandler(this.Player_Resize);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBoxSongIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private void Player_Resize(object sender, EventArgs e) {
            // Repaints the whole control so the anchored child controls redraw after a size
            // change.
            this.Refresh();
        }

        /// <summary>
        /// Registers the message filter so PlayFile and RefreshList messages reach this control,
        /// then restores saved settings. Volume is set before IsMuted: the Volume setter only
        /// unmutes when isMuted is already true, which it is not yet at this point, so the saved
        /// mute state applied next is not overridden.
        /// </summary>
        private void Player_Load(object sender, EventArgs e) {
            this.appMessageFilter = new AppMessageFilter();
            this.appMessageFilter.AppMessage += new AppMessageFilter.AppMessageHandler(this.appMessageFilter_AppMessage);
            Application.AddMessageFilter(this.appMessageFilter);
            // Checks the settings indexer for null before reading the typed property, and uses the
            // stored volume only inside 0..100; a stored 150 becomes 100, so Volume below is 1.0.
            double volume = WelsaRio.Properties.Settings.Default["Volume"] != null && WelsaRio.Properties.Settings.Default.Volume >= 0.0 && WelsaRio.Properties.Settings.Default.Volume <= 100.0 ? WelsaRio.Properties.Settings.Default.Volume : 100.0;
            this.volumeSlider1.Value = volume;
            this.Volume = ((float)volume) / 100f;
            this.IsMuted = WelsaRio.Properties.Settings.Default["IsMuted"] != null ? WelsaRio.Properties.Settings.Default.IsMuted : false;
            // The IsPinned setting drives AutoHideControls; the pin click handlers save the same
            // setting.
            this.AutoHideControls = WelsaRio.Properties.Settings.Default["IsPinned"] != null ? WelsaRio.Properties.Settings.Default.IsPinned : false;
        }

        /// <summary>
        /// PlayFile hands the path to MediaPlayerPlay and then pumps pending messages so the UI
        /// catches up. RefreshList reloads every configured playlist whose folder is a plain string
        /// prefix of the message, so a folder of C:\Music also matches C:\Music2\a.mp3.
        /// </summary>
        private void appMessageFilter_AppMessage(AppMessageFilter.AppMessageType appMessageType, string message) {
            if (appMessageType == AppMessageFilter.AppMessageType.PlayFile) {
                this.MediaPlayerPlay(message);
                Application.DoEvents();
            } else if (appMessageType == AppMessageFilter.AppMessageType.RefreshList) {
                foreach (QPlayer.PlaylistData playlist in SettingsBL.GetPlaylists()) {
                    if (message.StartsWith(playlist.Folder)) {
                        this.playlist1.plFileListBox1.LoadPlaylistByFolder(playlist.Folder, true);
                    }
                }
            }
        }

        /// <summary>
        /// Loads bass.dll from an x64 or x86 folder chosen by process bitness, or shows the crash
        /// dialog when it is missing, then loads any add-ons in the Plugins subfolder and applies
        /// global BASS settings.
        /// </summary>
        private void InitBassAudioLibrary() {
            string sourceDir;
            if (Application.StartupPath.EndsWith(@"\IDE")) {
                sourceDir = Utils.Is64Bit ? @"C:\Source\C#\QPNetCS\WelsaRio\bin\Debug\x64" : @"C:\Source\C#\QPNetCS\WelsaRio\bin\Debug\x86";
            } else {
                sourceDir = Utils.Is64Bit ? Common.PathCombine(Application.StartupPath, "x64") : Common.PathCombine(Application.StartupPath, "x86");
            }
            if (Directory.Exists(sourceDir) && File.Exists(sourceDir + @"\bass.dll")) {
                Bass.LoadMe(sourceDir);
            } else {
                this.DoCrash("Cannot find file: \r\n" + sourceDir + @"\bass.dll" + "\r\n\r\nDownload and install QPlayer again.\r\n\r\n");
            }
            string pluginDir = sourceDir + @"\Plugins";
            if (Directory.Exists(pluginDir)) {
                Bass.LoadMe(pluginDir);
                this.loadedPlugIns = Bass.BASS_PluginLoadDirectory(pluginDir);
            }
            // A 1000 ms playback buffer, and no network pre-buffering inside BASS_StreamCreateURL;
            // OpenStream runs its own buffering wait instead.
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_BUFFER, 1000);
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_NET_PREBUF, 0);
            this._vis.MaxFrequencySpectrum = 1400;
            this._vis.ScaleFactorSqr = 5;
            // A stored spectrum choice outside 0..4, for example 7, falls back to 0 below.
            this.spectrumId = WelsaRio.Properties.Settings.Default["SpectrumId"] != null ? WelsaRio.Properties.Settings.Default.SpectrumId : 0;
            if (this.spectrumId < 0 || this.spectrumId > 4) {
                this.spectrumId = 0;
            }
            this.BassLibrariesLoaded = true;
        }

        /// <summary>
        /// When free is true, BASS_Free first releases every device and every channel on them, so
        /// any handle opened earlier is no longer valid; callers passing true reopen their stream
        /// afterwards. Returns false when the configured device is not found, true when it is
        /// already initialised, and otherwise the result of BASS_Init at 44100 Hz tied to the
        /// parent window, which therefore must already be set.
        /// </summary>
        private bool InitDevice(bool free) {
            if (free) {
                Bass.BASS_Free();
            }
            this.lastDeviceId = this.GetDeviceId();
            if (this.lastDeviceId == -1) {
                return false;
            }
            BASS_DEVICEINFO devInfo = Bass.BASS_GetDeviceInfo(this.lastDeviceId);
            if (devInfo.IsInitialized) {
                return true;
            }
            return Bass.BASS_Init(this.lastDeviceId, 44100, BASSInit.BASS_DEFAULT, this.Parent.Handle);
        }

        /// <summary>
        /// Runs before streams are opened and on every timer tick, so a change of device in
        /// settings or of the system default takes effect during playback. When the wanted device
        /// differs from the current one it is initialised, the open channel is moved to it and it
        /// becomes the current device for later stream creation; when they match, an uninitialised
        /// device is set up again the same way.
        /// </summary>
        private void InitDeviceIfNeeded() {
            if (!this.BassLibrariesLoaded) {
                this.InitBassAudioLibrary();
            }
            int deviceId = this.GetDeviceId();
            int currentDeviceId = Bass.BASS_GetDevice();
            if (deviceId != currentDeviceId) {
                if (this.InitDevice(false)) {
                    Bass.BASS_ChannelSetDevice(this.stream, deviceId);
                    Bass.BASS_SetDevice(deviceId);
                }
            } else {
                BASS_DEVICEINFO devInfo = Bass.BASS_GetDeviceInfo(deviceId);
                // Stops here when BASS returns no information for the device index.
                if (devInfo == null) {
                    return;
                }
                if (!devInfo.IsInitialized) {
                    if (this.InitDevice(false)) {
                        Bass.BASS_ChannelSetDevice(this.stream, deviceId);
                        Bass.BASS_SetDevice(deviceId);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the setting text with each device's ToString, or takes the device flagged as
        /// default when the setting is "(Default)", and returns its position in the list as the
        /// BASS device number. Updates defaultDevice as a side effect.
        /// </summary>
        private int GetDeviceId() {
            string settingsDevice = WelsaRio.Properties.Settings.Default["AudioDevice"] != null ? WelsaRio.Properties.Settings.Default.AudioDevice : "(Default)";
            this.defaultDevice = settingsDevice == "(Default)";
            int deviceId = -1;
            int loopCount = 0;
            Bass.BASS_GetInfo();
            foreach (BASS_DEVICEINFO devInfo in Bass.BASS_GetDeviceInfos()) {
                if (devInfo.ToString() == settingsDevice || (settingsDevice == "(Default)" && devInfo.IsDefault)) {
                    // The loop counter equals the device number because BASS_GetDeviceInfos lists
                    // devices in device-number order.
                    return loopCount;
                }
                loopCount++;
            }
            return deviceId;
        }

        /// <summary>
        /// Length in seconds for local files and shares; -1 for URL streams, and 0 whenever the
        /// channel is not in the playing state, including while paused.
        /// </summary>
        private double Duration {
            get {
                if (this.IsChannelPlaying) {
                    if (Common.IsLocalFileOrShare(this.filename)) {
                        long length = Bass.BASS_ChannelGetLength(this.stream);
                        return Bass.BASS_ChannelBytes2Seconds(this.stream, length);
                    }
                    return -1.0;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Reads and seeks in seconds, but only while the channel is playing; a paused or stopped
        /// channel reads as 0 and ignores writes.
        /// </summary>
        private double CurrentPosition {
            get {
                if (this.IsChannelPlaying) {
                    long pos = Bass.BASS_ChannelGetPosition(this.stream);
                    return Bass.BASS_ChannelBytes2Seconds(this.stream, pos);
                }
                return 0.0;
            }
            set {
                if (this.IsChannelPlaying) {
                    Bass.BASS_ChannelSetPosition(this.stream, value);
                    // Sends the lyric lookup back to the first entry so a jump in either direction
                    // finds the right line.
                    this.RewindLyricPosition();
                }
            }
        }

        /// <summary>
        /// Returns false with 0 when reading the position throws ApplicationException, which makes
        /// the timer switch itself off.
        /// </summary>
        private bool TryToGetCurrentPosition(out double position) {
            try {
                position = this.CurrentPosition;
                return true;
            } catch (ApplicationException) {
                position = 0.0;
                return false;
            }
        }

        /// <summary>
        /// Same pattern as TryToGetCurrentPosition, for the duration.
        /// </summary>
        private bool TryToGetDuration(out double duration) {
            try {
                duration = this.Duration;
                return true;
            } catch (ApplicationException) {
                duration = 0.0;
                return false;
            }
        }

        /// <summary>
        /// True only in BASS_ACTIVE_PLAYING; paused, stalled and stopped channels all count as not
        /// playing.
        /// </summary>
        private bool IsChannelPlaying {
            get {
                if (this.stream != 0) {
                    return Bass.BASS_ChannelIsActive(this.stream) == BASSActive.BASS_ACTIVE_PLAYING;
                }
                return false;
            }
        }

        /// <summary>
        /// True only when the open channel reports BASS_ACTIVE_PAUSED; with no stream open it is
        /// false.
        /// </summary>
        private bool IsPaused {
            get {
                if (this.stream != 0) {
                    return Bass.BASS_ChannelIsActive(this.stream) == BASSActive.BASS_ACTIVE_PAUSED;
                }
                return false;
            }
        }

        /// <summary>
        /// A positive new level while muted unmutes first, so dragging the volume slider cancels
        /// mute, while a level of 0 keeps it. Example: muted, slider moved to 40 gives 0.4; IsMuted
        /// = false first restores the old level on the channel, then 0.4 is written after it.
        /// </summary>
        private float Volume {
            get {
                return this.volume;
            }
            set {
                if ((value > 0f) && (value != this.volume) && this.isMuted) {
                    this.IsMuted = false;
                }
                this.volume = value;
                if (this.stream != 0) {
                    Bass.BASS_ChannelSetAttribute(this.stream, BASSAttribute.BASS_ATTRIB_VOL, this.volume);
                }
            }
        }

        /// <summary>
        /// Swaps the visible icon, saves the setting on every change and writes either 0 or the
        /// stored level to the open channel.
        /// </summary>
        private bool IsMuted {
            get {
                return this.isMuted;
            }
            set {
                this.isMuted = value;
                this.labelMuted.Visible = value;
                this.labelNotMuted.Visible = !value;
                WelsaRio.Properties.Settings.Default.IsMuted = value;
                WelsaRio.Properties.Settings.Default.Save();
                if (this.isMuted) {
                    if (this.stream != 0) {
                        Bass.BASS_ChannelSetAttribute(this.stream, BASSAttribute.BASS_ATTRIB_VOL, 0f);
                    }
                } else if (this.stream != 0) {
                    Bass.BASS_ChannelSetAttribute(this.stream, BASSAttribute.BASS_ATTRIB_VOL, this.volume);
                }
            }
        }

        /// <summary>
        /// Resumes only when the current channel is paused and its file name equals path ignoring
        /// case; BASS_ChannelPlay with restart false continues from the pause point, and the timer
        /// and slider come back on.
        /// </summary>
        private bool ContinueChannelIfPaused(int stream, string path) {
            if (stream != 0) {
                if (this.IsPaused && Bass.BASS_ChannelGetInfo(stream).filename.Equals(path, StringComparison.InvariantCultureIgnoreCase) && Bass.BASS_ChannelPlay(stream, false)) {
                    this.timer1.Start();
                    this.SetPlayingState();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries a resume first, otherwise opens a new channel, sets its level before it starts so
        /// it never plays loud while muted, and lets ChannelPlay start it and swap it into stream.
        /// Lyric load errors are only logged, the title falls back to the path when empty, and
        /// false goes back to callers, which then call BAStop.
        /// </summary>
        private bool Playfile(string path, string title) {
            if (this.ContinueChannelIfPaused(this.stream, path)) {
                return true;
            }
            this.InitDeviceIfNeeded();
            int streamNew = this.OpenStream(path);
            if (streamNew == 0) {
                return false;
            }
            if (!this.IsMuted) {
                Bass.BASS_ChannelSetAttribute(streamNew, BASSAttribute.BASS_ATTRIB_VOL, this.volume);
            } else {
                Bass.BASS_ChannelSetAttribute(streamNew, BASSAttribute.BASS_ATTRIB_VOL, 0f);
            }
            BASSError er = 0;
            if (this.ChannelPlay(streamNew, path, out er)) {
                try {
                    this.LyricsLoaded = this.lyrics.LoadLyricsToFile(path);
                } catch (Exception exc) {
                    Logging.Log(exc.ToString());
                }
                if (this.TitleChanged != null) {
                    this.TitleChanged(title != string.Empty ? title : path);
                }
                this.timer1.Start();
                this.timer1.Enabled = true;
                this.RewindPosition();
                this.IsPlaying = true;
                this.SetPlayingState();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the new channel and always, through finally, frees the previous one and stores
        /// the new handle, so after a failure stream holds the unplayed handle or zero. The old
        /// channel is silenced first so both do not sound together before it is freed.
        /// </summary>
        private bool ChannelPlay(int streamNew, string path, out BASSError er) {
            er = BASSError.BASS_ERROR_UNKNOWN;
            if (streamNew == 0) {
                throw new Exception("Cannot play, invalid file handle");
            }
            try {
                Bass.BASS_ChannelSetAttribute(this.stream, BASSAttribute.BASS_ATTRIB_VOL, 0f);
                if (Bass.BASS_ChannelPlay(streamNew, false)) {
                    er = BASSError.BASS_OK;
                    this.endOfStreamSended = false;
                    return true;
                }
                er = Bass.BASS_ErrorGetCode();
                // One retry: re-initialise the device with a full BASS_Free, reopen the file
                // because the earlier handle died with that free, restore the level and play
                // again. The error reported below is the one captured before this retry.
                if (this.InitDevice(true) && (streamNew = this.OpenStream(path)) != 0 && Bass.BASS_ChannelSetAttribute(streamNew, BASSAttribute.BASS_ATTRIB_VOL, this.IsMuted ? 0f : this.volume) && Bass.BASS_ChannelPlay(streamNew, false)) {
                    er = BASSError.BASS_OK;
                    this.endOfStreamSended = false;
                    return true;
                }
                ShowBassError(path, er);
                return false;
            } finally {
                this.StopStream();
                this.stream = streamNew;
            }
        }

        /// <summary>
        /// Local files and shares use BASS_StreamCreateFile, with one retry after a full device
        /// reset; other paths try BASS_StreamCreateURL and then the WMA add-on. Network channels
        /// are then held here until their buffer passes 75 percent or ten seconds go by, showing
        /// "Buf n%" in the time label.
        /// </summary>
        private int OpenStream(string path) {
            bool wma = false;
            bool localFile = Common.IsLocalFileOrShare(path);
            int streamNew = 0;
            if (localFile) {
                streamNew = Bass.BASS_StreamCreateFile(path, 0L, 0L, this.bassCreateStreamFlags);
                if (streamNew == 0) {
                    // A failed device reset shows the device message and returns 0; a reset that
                    // works but still cannot create the stream returns 0 without a message.
                    if (this.InitDevice(true)) {
                        streamNew = Bass.BASS_StreamCreateFile(path, 0L, 0L, this.bassCreateStreamFlags);
                    } else {
                        string currName = WelsaRio.Properties.Settings.Default["AudioDevice"] != null ? WelsaRio.Properties.Settings.Default.AudioDevice : "(Default)";
                        MessageBox.Show(string.Format("Cannot init selected audio device (" + currName + ").\r\n\r\nCheck your default audio device and QPlayer settings.\r\n\r\nError type: {0}", Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode())), "QPlayer");
                        return 0;
                    }
                }
            } else {
                streamNew = Bass.BASS_StreamCreateURL(path, 0, this.bassCreateStreamFlags, null, IntPtr.Zero);
                if (streamNew == 0) {
                    streamNew = BassWma.BASS_WMA_StreamCreateFile(path, 0L, 0L, this.bassCreateStreamFlags);
                    if (streamNew != 0) {
                        wma = true;
                    }
                }
            }
            if (!localFile) {
                DateTime start = DateTime.Now;
                if (wma) {
                    do {
                        // The WMA buffer position is read as a percentage; -1 or anything above 75
                        // lets playback start.
                        long pos = Bass.BASS_StreamGetFilePosition(streamNew, BASSStreamFilePosition.BASS_FILEPOS_WMA_BUFFER);
                        if ((pos == -1L) || (pos > 75L)) {
                            return streamNew;
                        }
                        this.SetStatusTime("Buf " + ((int)pos) + "%");
                    }
                    while (start.AddSeconds(10.0) >= DateTime.Now);
                } else {
                    do {
                        long len = Bass.BASS_StreamGetFilePosition(streamNew, BASSStreamFilePosition.BASS_FILEPOS_END);
                        // A length of -1 means the total size is unknown, so the channel is
                        // returned without waiting.
                        if (len == -1L) {
                            return streamNew;
                        }
                        // Share of the file downloaded but not yet played. Example: length
                        // 1,000,000, download 900,000, current 100,000 gives 800,000 × 100 /
                        // 1,000,000 = 80, which passes the 75 test.
                        float perc = ((Bass.BASS_StreamGetFilePosition(streamNew, BASSStreamFilePosition.BASS_FILEPOS_DOWNLOAD) - Bass.BASS_StreamGetFilePosition(streamNew, BASSStreamFilePosition.BASS_FILEPOS_CURRENT)) * 100f) / len;
                        if (perc > 75f) {
                            return streamNew;
                        }
                        // The loop runs on the UI thread without yielding; SetStatusTime calls
                        // Update, which repaints this one label so the percentage stays visible.
                        this.SetStatusTime("Buf " + ((int)perc) + "%");
                    }
                    while (start.AddSeconds(10.0) >= DateTime.Now);
                }
                // After ten seconds below the threshold the channel is freed and 0 tells Playfile
                // that nothing opened.
                Bass.BASS_StreamFree(streamNew);
                MessageBox.Show("Cannot open stream.", "QPlayer");
                return 0;
            }
            return streamNew;
        }

        /// <summary>
        /// Chooses the message by the category of er, but the error name in the text is read again
        /// from BASS_ErrorGetCode, which reflects the latest BASS call; after the retry in
        /// ChannelPlay it can differ from er. BASS_OK gets a plain message naming the path.
        /// </summary>
        private static void ShowBassError(string path, BASSError er) {
            if ((er == BASSError.BASS_ERROR_HANDLE) || (er == BASSError.BASS_ERROR_FILEFORM)) {
                MessageBox.Show(string.Format("Invalid or unsupported file:\r\n\r\n{0}\r\n\r\nError type: {1}", path, Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode())), "QPlayer");
            } else if (((er == BASSError.BASS_ERROR_INIT) || (er == BASSError.BASS_ERROR_DEVICE)) || (er == BASSError.BASS_ERROR_NOTAVAIL)) {
                string currName = WelsaRio.Properties.Settings.Default["AudioDevice"] != null ? WelsaRio.Properties.Settings.Default.AudioDevice : "(Default)";
                MessageBox.Show(string.Format("Cannot init selected audio device (" + currName + ").\r\n\r\nCheck your default audio device and QPlayer settings.\r\n\r\nError type: {0}", Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode())), "QPlayer");
            } else if (er == BASSError.BASS_ERROR_DRIVER) {
                MessageBox.Show(string.Format("Cannot find valid sound driver.\r\n\r\nError type: {0}", Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode())), "QPlayer");
            } else if (er == BASSError.BASS_OK) {
                MessageBox.Show(string.Format("Cannot play file:\r\n\r\n{0}", path), "QPlayer");
            } else {
                MessageBox.Show(string.Format("Cannot play file. Error: {0}", Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode())), "QPlayer");
            }
        }

        /// <summary>
        /// Index 0 is the current track, so it is dropped and the new head replayed. Example: [C,
        /// B, A] becomes [B, A] and B plays with addToPrevList false, so it is not inserted again.
        /// When nothing is playing only the playlist selection moves.
        /// </summary>
        public void BAPrev() {
            if (this.prevHistory.Count > 1) {
                this.prevHistory.RemoveAt(0);
                PrevHistoryItem prevHist = (PrevHistoryItem)this.prevHistory[0];
                if (this.IsPlaying) {
                    this.BAPlay(prevHist.Path, prevHist.RootFolder, prevHist.SelectedIndex, false, prevHist.Title);
                }
                this.playlist1.plFileListBox1.SetPlaylistSelection(prevHist.RootFolder, prevHist.SelectedIndex);
            }
        }

        /// <summary>
        /// Forwards a playlist entry; normalPlaylist becomes addToPrevList.
        /// </summary>
        public void BAPlay(PlaylistFile playlistFile, bool normalPlaylist) {
            this.BAPlay(playlistFile.Path, playlistFile.RootFolder, playlistFile.ListBoxIndex, normalPlaylist, playlistFile.Title);
        }

        /// <summary>
        /// Remembers folder and index and sets Repeat so the end of this track advances through the
        /// playlist. A missing file is only reported and leaves the current channel alone. filename
        /// is set before Playfile because SetPlayingState reads it to enable seeking, and history
        /// grows only after a successful start.
        /// </summary>
        public void BAPlay(string path, string rootFolder, int selectedIndex, bool addToPrevList, string songTitle) {
            this.RootFolder = rootFolder;
            this.SelectedID = selectedIndex;
            this.Repeat = true;
            if (!Common.FileExistsOrIsWebStream(path)) {
                if (this.TitleChanged != null) {
                    this.TitleChanged("File not found (" + path + ")");
                }
            } else {
                this.filename = path;
                this.title = songTitle;
                if (this.Playfile(path, songTitle)) {
                    if (addToPrevList) {
                        this.AddToPrevHistory(path, rootFolder, this.SelectedID, songTitle);
                    }
                } else {
                    this.BAStop();
                }
            }
        }

        /// <summary>
        /// Plays a single file handed in from outside the playlist. An IOException during the
        /// existence check is reported as an invalid file, and Repeat false makes playback stop at
        /// the end instead of moving on.
        /// </summary>
        public void BAPlay(string path) {
            try {
                if (!Common.FileExistsOrIsWebStream(path)) {
                    if (this.TitleChanged != null) {
                        this.TitleChanged("File not found (" + path + ")");
                    }
                    return;
                }
            } catch (IOException) {
                if (this.TitleChanged != null) {
                    this.TitleChanged("Invalid file (" + path + ")");
                }
                return;
            }
            this.filename = path;
            title = string.Empty;
            this.Repeat = false;
            if (!this.Playfile(path, string.Empty)) {
                this.BAStop();
            }
        }

        /// <summary>
        /// The Play button: when paused it resumes the same file through Playfile, whose resume
        /// check matches filename; with no file it does nothing. Otherwise the playlist plays its
        /// selection.
        /// </summary>
        public void BAPlay() {
            if (this.IsPaused) {
                if (this.filename == "") {
                    return;
                }
                if (!Common.FileExistsOrIsWebStream(this.filename)) {
                    if (this.TitleChanged != null) {
                        this.TitleChanged("File not found (" + this.filename + ")");
                    }
                    return;
                }
                if (!this.Playfile(this.filename, string.Empty)) {
                    this.BAStop();
                }
            } else {
                this.playlist1.plFileListBox1.Play();
            }
        }

        /// <summary>
        /// Keeps the channel so playback can resume; the timer and the seek slider are turned off
        /// so nothing polls or seeks a paused channel.
        /// </summary>
        public void BAPause() {
            if (this.stream != 0) {
                Bass.BASS_ChannelPause(this.stream);
                this.timer1.Enabled = false;
                this.sliderPosition.Enabled = false;
                this.SetStatusTime("Paused");
                this.ChangeTaskListState(ProgressState.Paused);
            }
        }

        /// <summary>
        /// Frees the channel, resets the handle and forces a garbage collection. A
        /// NullReferenceException is swallowed and other exceptions are logged so that callers,
        /// including ChannelPlay's finally block, keep going.
        /// </summary>
        private void StopStream() {
            try {
                if (this.stream != 0) {
                    Bass.BASS_StreamFree(this.stream);
                    this.stream = 0;
                    GC.Collect();
                }
            } catch (NullReferenceException) {
            } catch (Exception exc) {
                Logging.Log(exc.ToString());
            }
        }

        public void BAStop() {
            // The timer is stopped before the handle is freed so no tick runs against a freed
            // channel.
            this.timer1.Stop();

            try {
                if (this.stream != 0) {
                    Bass.BASS_StreamFree(this.stream);
                    this.stream = 0;
                    GC.Collect();
                }
            } catch (NullReferenceException) {
            } catch (Exception exc) {
                Logging.Log(exc.ToString());
            }
            this.IsPlaying = false;
            this.SetStoppedState();
        }

        /// <summary>
        /// Hands the shuffle mode and the right-button flag to the playlist, which picks and starts
        /// the next file.
        /// </summary>
        public void BANext(bool rmbClick) {
            this.playlist1.plFileListBox1.PlayNext(this.shuffle, rmbClick);
        }

        /// <summary>
        /// The setter applies the docking change immediately; the pin click handlers save the
        /// setting.
        /// </summary>
        public bool AutoHideControls {
            get {
                return this.autoHideControls;
            }
            set {
                this.autoHideControls = value;
                this.ChangeAutoHideState();
            }
        }

        /// <summary>
        /// Any value other than Off shows the shuffle-on icon. Exceptions from the TitleChanged or
        /// ShuffleChanged handlers are swallowed so focus still goes back to the playlist.
        /// </summary>
        public ShuffleType Shuffle {
            get {
                return this.shuffle;
            }
            set {
                this.shuffle = value;
                try {
                    if (this.shuffle == ShuffleType.Off) {
                        if (this.TitleChanged != null) {
                            this.TitleChanged("Shuffle off");
                        }
                        this.labelShuffle.Visible = false;
                        this.labelShuffleOff.Visible = true;
                    } else {
                        if (this.TitleChanged != null) {
                            this.TitleChanged("Shuffle on");
                        }
                        this.labelShuffle.Visible = true;
                        this.labelShuffleOff.Visible = false;
                    }
                    if (this.ShuffleChanged != null) {
                        this.ShuffleChanged();
                    }
                } catch {
                }
                this.SetPlaylistFocus();
            }
        }

        /// <summary>
        /// Runs at the Timer default interval while a channel is open. When playing, it checks the
        /// device, redraws the spectrum, then either ends the track or updates lyrics and position.
        /// When BASS reports the channel stopped, it clears title and filename and raises
        /// EndOfStream once; this also covers URL streams, whose duration of -1 never passes the
        /// dur &gt; 1 test.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e) {
            if (this.IsChannelPlaying) {
                this.InitDeviceIfNeeded();
                this.DrawSpectrumPicture();
                double new_position = 0.0;
                double dur = 0.0;
                if (!this.TryToGetCurrentPosition(out new_position) || !this.TryToGetDuration(out dur)) {
                    this.timer1.Enabled = false;
                } else {
                    // End test example: duration 180.0 and position 179.85 leave 0.15 s, under
                    // 0.2, so the track ends here. The timer is switched off first so ticks do not
                    // re-enter while the next file starts.
                    if (((dur - new_position) < 0.2f) && ((dur > 1.0) && (new_position > 0.0)) && !this.endOfStreamSended) {
                        this.timer1.Enabled = false;
                        this.endOfStreamSended = true;
                        this.EndOfStream(this.Repeat && this.IsPlaying);
                    } else {
                        this.CheckLyricPosition(new_position);
                        this.UpdatePosition(new_position, dur);
                    }
                }
            } else {
                if ((this.stream != 0) && (Bass.BASS_ChannelIsActive(this.stream) == BASSActive.BASS_ACTIVE_STOPPED)) {
                    this.timer1.Stop();
                    this.title = string.Empty;
                    this.filename = string.Empty;
                    if (!this.endOfStreamSended) {
                        this.endOfStreamSended = true;
                        this.EndOfStream(this.Repeat && this.IsPlaying);
                    }
                }
            }
        }

        private void RewindPosition() {
            this.sliderPosition.Value = 0.0;
        }

        /// <summary>
        /// Converts seconds to a percentage: 45 s of 180 s gives 25. Work is done only when the
        /// position moved or is still zero, the time text is held back for one second after a
        /// slider drag so the drag preview stays, and taskbar progress takes the whole-number part.
        /// </summary>
        private void UpdatePosition(double new_position, double dur) {
            double posStatus = new_position * (100.0 / dur);
            if ((this.old_position != new_position) || (this.old_position == 0.0)) {
                this.sliderPosition.Value = posStatus;
                if (this.lastSlidePosChange < DateTime.Now.AddSeconds(-1.0)) {
                    this.SetStatusTime(Common.ConvertPositionToTimeStr(new_position) + " / " + Common.ConvertPositionToTimeStr(this.Duration));
                }
                try {
                    TaskBarExtensions.SetProgressValue((ulong)posStatus, 100UL);
                } catch (Exception) {
                }
            }
            this.old_position = new_position;
        }

        /// <summary>
        /// Only runs when lyrics were loaded for this file, and touches the status line only when
        /// the line text changes; a time with no lyric gives an empty string, which clears it.
        /// </summary>
        private void CheckLyricPosition(double new_position) {
            if (this.LyricsLoaded) {
                Lyrics.LyricData ld = this.lyrics.GetLyricDataToTime(new_position, ref this.lastLyricPosition);
                string data = ld != null ? ld.lyricData : string.Empty;
                if (data != this.lastLyricData) {
                    string status = ld != null ? ld.lyricData : string.Empty;
                    // mustShow false keeps file information from SetSelectedFileInfo on screen for
                    // ten seconds before lyrics replace it.
                    this.SetStatusText(status, false);
                    this.lastLyricData = data;
                }
            }
        }

        /// <summary>
        /// Cycles 0, 1, 2, 3, 4 and back to 0, where 4 blanks the picture, and saves the choice.
        /// </summary>
        private void spectrumPictureBox_Click(object sender, EventArgs e) {
            if (this.spectrumId < 4) {
                this.spectrumId++;
            } else {
                this.spectrumId = 0;
            }
            WelsaRio.Properties.Settings.Default.SpectrumId = this.spectrumId;
            WelsaRio.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Builds a fresh bitmap from the channel's current data at the picture box's size on each
        /// tick, then disposes the previous image unless it is the same object. Skipped while the
        /// box is hidden, so no drawing happens when the player is not visible.
        /// </summary>
        private void DrawSpectrumPicture() {
            if ((this.pictureBox1 != null) && this.pictureBox1.Visible) {
                Image lastSpectrumImage = this.pictureBox1.Image;
                switch (this.spectrumId) {
                    case 0:
                        this.pictureBox1.Image = this._vis.CreateSpectrumLinePeak(this.stream, this.pictureBox1.ClientRectangle.Width, this.pictureBox1.ClientRectangle.Height, Color.FromArgb(120, 120, 120), Color.FromArgb(180, 180, 180), Color.FromArgb(150, 150, 150), Color.FromArgb(0, 0, 0), 2, 1, 1, 10, false, true, false);
                        break;
                    case 1:
                        this.pictureBox1.Image = this._vis.CreateSpectrumWave(this.stream, this.pictureBox1.ClientRectangle.Width, this.pictureBox1.ClientRectangle.Height, Color.FromArgb(120, 120, 120), Color.FromArgb(180, 180, 180), Color.FromArgb(0, 0, 0), 1, false, true, true);
                        break;
                    case 2:
                        this.pictureBox1.Image = this._vis.CreateSpectrum(this.stream, this.pictureBox1.ClientRectangle.Width, this.pictureBox1.ClientRectangle.Height, Color.FromArgb(120, 120, 120), Color.FromArgb(180, 180, 180), Color.FromArgb(0, 0, 0), false, true, true);
                        break;
                    case 3:
                        this.pictureBox1.Image = this._vis.CreateSpectrumLine(this.stream, this.pictureBox1.ClientRectangle.Width, this.pictureBox1.ClientRectangle.Height, Color.FromArgb(120, 120, 120), Color.FromArgb(180, 180, 180), Color.FromArgb(0, 0, 0), 1, 2, false, false, true);
                        break;
                    case 4:
                        if (this.pictureBox1.Image != null) {
                            this.pictureBox1.Image = null;
                        }
                        break;
                }
                if (lastSpectrumImage != null && lastSpectrumImage != this.pictureBox1.Image) {
                    lastSpectrumImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Public entry for loading BASS; any exception shows the crash dialog, which exits the
        /// application, and false is returned.
        /// </summary>
        public bool InitMediaPlayer() {
            try {
                this.InitBassAudioLibrary();
                return true;
            } catch (Exception exc) {
                this.DoCrash(exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Adds a track at the front unless it has the same path as the current head, so replaying
        /// one track repeatedly does not fill the history, and drops the oldest entry past 50. The
        /// placeholder item is only read when the list is empty, where the count test already
        /// decides.
        /// </summary>
        public void AddToPrevHistory(string path, string rootFolder, int selectedIndex, string title) {
            PrevHistoryItem itemFirst = new PrevHistoryItem("", "", -1, title);
            if (this.prevHistory.Count > 0) {
                itemFirst = (PrevHistoryItem)this.prevHistory[0];
            }
            if ((this.prevHistory.Count == 0) || (itemFirst.Path != path)) {
                this.prevHistory.Insert(0, new PrevHistoryItem(path, rootFolder, selectedIndex, title));
                if (this.prevHistory.Count > 50) {
                    this.prevHistory.RemoveAt(this.prevHistory.Count - 1);
                }
            }
        }

        public void HidePlayer() {
            // Stops the hide timer and hides the control, but only in auto-hide mode.
            this.timerPlayerHide.Stop();
            if (this.autoHideControls && this.Visible) {
                this.Visible = false;
            }
        }

        public void ShowPlayer() {
            // Restarts the hide timer in auto-hide mode so the control hides again once the mouse
            // moves away.
            if (this.autoHideControls) {
                this.timerPlayerHide.Start();
            }
            if (!this.Visible) {
                this.Visible = true;
            }
        }

        private delegate void MediaPlayerPlayDelegate(string filename);

        /// <summary>
        /// Marshals to the UI thread with BeginInvoke when called from another thread. A path
        /// ending in .M3U, in any letter case, is loaded as a playlist; anything else plays as a
        /// single file.
        /// </summary>
        private void MediaPlayerPlay(string filename) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MediaPlayerPlayDelegate(this.MediaPlayerPlay), new object[] { filename });
            } else if (filename.ToUpper().EndsWith(".M3U")) {
                this.playlist1.plFileListBox1.ReadMemoryList(filename);
            } else {
                this.BAPlay(filename);
            }
        }

        // Other
        private void DoCrash(string msg) {
            // Shows the message in a modal crash form and then asks the application to exit.
            frmCrash form = new frmCrash();
            form.ExceptionText = msg;
            form.ShowDialog();
            Application.Exit();
        }

        private void ChangeTaskListState(ProgressState state) {
            // Taskbar progress calls are wrapped so a failure there never interrupts playback.
            try {
                TaskBarExtensions.SetProgressState(state);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// isPlaying is Repeat &amp;&amp; IsPlaying from the caller. Playlist playback asks for the
        /// next file with the current shuffle mode and no right-button flag; a missing next file,
        /// an .m3u or a type that cannot be played stops playback. Single-file playback only resets
        /// the display.
        /// </summary>
        private void EndOfStream(bool isPlaying) {
            if (isPlaying) {
                this.SetStoppedState();
                PlaylistFile nextFile = this.playlist1.plFileListBox1.GetNextFile(this.Shuffle, false);
                if (nextFile != null) {
                    if (!nextFile.Path.ToLowerInvariant().EndsWith(".m3u") && Common.IsPlayableFiletype(nextFile.Path)) {
                        this.BAPlay(nextFile, true);
                    } else {
                        this.BAStop();
                    }
                } else {
                    this.BAStop();
                }
            } else {
                this.SetStoppedState();
            }
        }

        private void RewindLyricPosition() {
            this.lastLyricPosition = 0;
        }

        // Handlers / Setters
        private void SetPlaylistFocus() {
            // Gives keyboard focus back to the file list after a button click; the null checks
            // cover calls made before playlist1 is assigned.
            if ((this.playlist1 != null) && (this.playlist1.plFileListBox1 != null)) {
                this.playlist1.plFileListBox1.FocusList();
            }
        }

        /// <summary>
        /// Horizontal position must be strictly inside the width; vertically it allows 5 px above
        /// and 30 px below the bottom edge. With a height of 80, Y from -4 to 109 counts as over.
        /// </summary>
        private bool IsMouseOverPlayerControl() {
            Point curPoint = this.PointToClient(Control.MousePosition);
            if ((curPoint.Y <= -5) || (curPoint.Y >= (this.Height + 30))) {
                return false;
            }
            if ((curPoint.X <= 0) || (curPoint.X >= this.Width)) {
                return false;
            }
            return true;
        }

        private void SetPlayingState() {
            // Seeking is allowed only for local files and shares, so URL streams keep the slider
            // disabled.
            this.sliderPosition.Enabled = Common.IsLocalFileOrShare(this.filename);
            this.ChangeTaskListState(ProgressState.Normal);
        }

        /// <summary>
        /// Resets slider, spectrum, host title and taskbar, and ClearStatus puts the last selected
        /// file's information back on the status line.
        /// </summary>
        private void SetStoppedState() {
            this.RewindPosition();
            this.pictureBox1.Image = null;
            if (this.TitleReset != null) {
                this.TitleReset();
            }
            this.ChangeTaskListState(ProgressState.NoProgress);
            this.ClearStatus();
            this.sliderPosition.Enabled = false;
        }

        // Control handlers
        private void labelPrev_Click(object sender, EventArgs e) {
            this.SetPlaylistFocus();
            this.BAPrev();
        }

        private void labelPlay_Click(object sender, EventArgs e) {
            this.SetPlaylistFocus();
            this.BAPlay();
        }

        private void labelPause_Click(object sender, EventArgs e) {
            this.SetPlaylistFocus();
            this.BAPause();
        }

        private void labelStop_Click(object sender, EventArgs e) {
            this.SetPlaylistFocus();
            this.BAStop();
        }

        /// <summary>
        /// Any button press advances; the right button is passed on as a separate flag.
        /// </summary>
        private void labelNext_MouseDown(object sender, MouseEventArgs e) {
            this.SetPlaylistFocus();
            bool rightMouseClick = (e != null) && (e.Button == MouseButtons.Right);
            this.BANext(rightMouseClick);
        }

        private void labelPrev_MouseEnter(object sender, EventArgs e) {
            this.labelPrev.Image = Common.GetResourceImage("button_prev_over.gif");
        }

        private void labelPrev_MouseLeave(object sender, EventArgs e) {
            this.labelPrev.Image = Common.GetResourceImage("button_prev.gif");
        }

        private void labelPlay_MouseEnter(object sender, EventArgs e) {
            this.labelPlay.Image = Common.GetResourceImage("button_play_over.gif");
        }

        private void labelPlay_MouseLeave(object sender, EventArgs e) {
            this.labelPlay.Image = Common.GetResourceImage("button_play.gif");
        }

        private void labelPause_MouseEnter(object sender, EventArgs e) {
            this.labelPause.Image = Common.GetResourceImage("button_pause_over.gif");
        }

        private void labelPause_MouseLeave(object sender, EventArgs e) {
            this.labelPause.Image = Common.GetResourceImage("button_pause.gif");
        }

        private void labelStop_MouseEnter(object sender, EventArgs e) {
            this.labelStop.Image = Common.GetResourceImage("button_stop_over.gif");
        }

        private void labelStop_MouseLeave(object sender, EventArgs e) {
            this.labelStop.Image = Common.GetResourceImage("button_stop.gif");
        }

        private void labelNext_MouseEnter(object sender, EventArgs e) {
            this.labelNext.Image = Common.GetResourceImage("button_next_over.gif");
        }

        private void labelNext_MouseLeave(object sender, EventArgs e) {
            this.labelNext.Image = Common.GetResourceImage("button_next.gif");
        }

        /// <summary>
        /// Toggles only between Off and FromSelected; any other mode goes to Off.
        /// </summary>
        private void labelShuffle_Click(object sender, EventArgs e) {
            if (this.shuffle == ShuffleType.Off) {
                this.Shuffle = ShuffleType.FromSelected;
            } else {
                this.Shuffle = ShuffleType.Off;
            }
            this.SetPlaylistFocus();
        }

        private void labelShuffle_MouseEnter(object sender, EventArgs e) {
            this.labelShuffle.Image = Common.GetResourceImage("button_shuffle_selected_over.gif");
        }

        private void labelShuffle_MouseLeave(object sender, EventArgs e) {
            this.labelShuffle.Image = Common.GetResourceImage("button_shuffle_selected.gif");
        }

        private void labelShuffleOff_MouseEnter(object sender, EventArgs e) {
            this.labelShuffleOff.Image = Common.GetResourceImage("button_shuffle_off_over.gif");
        }

        private void labelShuffleOff_MouseLeave(object sender, EventArgs e) {
            this.labelShuffleOff.Image = Common.GetResourceImage("button_shuffle_off.gif");
        }

        /// <summary>
        /// During a drag only the time text previews the target, for example value 30 of a 200 s
        /// track shows 60 s; recording the time stops UpdatePosition from overwriting this for one
        /// second.
        /// </summary>
        private void sliderPosition_Slide(double value) {
            double curPos = this.Duration * (value / 100.0);
            this.lastSlidePosChange = DateTime.Now;
            this.SetStatusTime(Common.ConvertPositionToTimeStr(curPos) + " / " + Common.ConvertPositionToTimeStr(this.Duration));
        }

        /// <summary>
        /// When the drag is released the target time is shown and the channel seeks there, which
        /// also rewinds the lyric cursor.
        /// </summary>
        private void sliderPosition_ValueChanged(double value) {
            this.SetPlaylistFocus();
            double curPos = this.Duration * (value / 100.0);
            this.SetStatusTime(Common.ConvertPositionToTimeStr(curPos) + " / " + Common.ConvertPositionToTimeStr(this.Duration));
            this.CurrentPosition = curPos;
        }

        /// <summary>
        /// Applies the level live while dragging without saving; 75 becomes 0.75.
        /// </summary>
        private void volumeSlider1_Slide(double value) {
            this.Volume = ((float)value) / 100f;
        }

        /// <summary>
        /// The final value is applied and saved to settings.
        /// </summary>
        private void volumeSlider1_ValueChanged(double value) {
            this.Volume = ((float)value) / 100f;
            WelsaRio.Properties.Settings.Default.Volume = value;
            WelsaRio.Properties.Settings.Default.Save();
        }

        private void labelNotMuted_Click(object sender, EventArgs e) {
            this.IsMuted = true;
        }

        private void labelMuted_Click(object sender, EventArgs e) {
            this.IsMuted = false;
        }

        private void labelMuted_MouseEnter(object sender, EventArgs e) {
            this.labelMuted.Image = Common.GetResourceImage("volume_muted_over.gif");
        }

        private void labelMuted_MouseLeave(object sender, EventArgs e) {
            this.labelMuted.Image = Common.GetResourceImage("volume_muted.gif");
        }

        private void labelNotMuted_MouseEnter(object sender, EventArgs e) {
            this.labelNotMuted.Image = Common.GetResourceImage("volume_notmuted_over.gif");
        }

        private void labelNotMuted_MouseLeave(object sender, EventArgs e) {
            this.labelNotMuted.Image = Common.GetResourceImage("volume_notmuted.gif");
        }

        private void labelPinOn_MouseEnter(object sender, EventArgs e) {
            this.labelPinOn.Image = Common.GetResourceImage("pin_on_over.gif");
        }

        private void labelPinOn_MouseLeave(object sender, EventArgs e) {
            this.labelPinOn.Image = Common.GetResourceImage("pin_on.gif");
        }

        /// <summary>
        /// Turning the pin on enables auto-hide, which shows the pin-off icon, and saves IsPinned
        /// as true.
        /// </summary>
        private void labelPinOn_Click(object sender, EventArgs e) {
            this.AutoHideControls = true;
            WelsaRio.Properties.Settings.Default.IsPinned = true;
            WelsaRio.Properties.Settings.Default.Save();
        }

        private void labelPinOff_MouseEnter(object sender, EventArgs e) {
            this.labelPinOff.Image = Common.GetResourceImage("pin_off_over.gif");
        }

        private void labelPinOff_MouseLeave(object sender, EventArgs e) {
            this.labelPinOff.Image = Common.GetResourceImage("pin_off.gif");
        }

        /// <summary>
        /// Turns auto-hide off, docking the control again, and saves IsPinned as false.
        /// </summary>
        private void labelPinOff_Click(object sender, EventArgs e) {
            this.AutoHideControls = false;
            WelsaRio.Properties.Settings.Default.IsPinned = false;
            WelsaRio.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Ticks every 200 ms; switches itself off once auto-hide is off and otherwise hides the
        /// control when the mouse is outside IsMouseOverPlayerControl's area.
        /// </summary>
        private void timerPlayerHide_Tick(object sender, EventArgs e) {
            if (!this.autoHideControls) {
                this.timerPlayerHide.Enabled = false;
            } else {
                if (this.Visible && !this.IsMouseOverPlayerControl()) {
                    this.HidePlayer();
                }
            }
        }

        /// <summary>
        /// Auto-hide floats the control above the playlist at its current bounds, anchored to the
        /// bottom, and gives the playlist a footer margin of 10; otherwise the control docks to the
        /// bottom with no margin. Layout of both controls is suspended while these properties
        /// change together.
        /// </summary>
        private void ChangeAutoHideState() {
            this.labelPinOn.Visible = !this.autoHideControls;
            this.labelPinOff.Visible = this.autoHideControls;
            if (this.autoHideControls) {
                this.SuspendLayout();
                if (this.playlist1 != null) {
                    this.playlist1.SuspendLayout();
                    this.playlist1.SetFooterMargin(10);
                }
                // Bounds are saved because setting Dock to None makes a WinForms control go back
                // to its bounds from before it was docked.
                int savedLeft = this.Left;
                int savedTop = this.Top;
                int savedWidth = this.Width;
                try {
                    this.BringToFront();
                    this.Dock = DockStyle.None;
                    this.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    this.Left = savedLeft;
                    this.Top = savedTop;
                    this.Width = savedWidth;
                } finally {
                    this.ResumeLayout();
                    if (this.playlist1 != null) {
                        this.playlist1.ResumeLayout();
                    }
                }
                this.timerPlayerHide.Start();
            } else {
                this.SuspendLayout();
                if (this.playlist1 != null) {
                    this.playlist1.SuspendLayout();
                    this.playlist1.SetFooterMargin(0);
                }
                try {
                    this.Anchor = AnchorStyles.None;
                    this.Dock = DockStyle.Bottom;
                    // SendToBack moves the control to the end of the z-order, which WinForms docks
                    // first, so it claims the bottom edge before the other docked controls lay
                    // out.
                    this.SendToBack();
                } finally {
                    this.ResumeLayout();
                    if (this.playlist1 != null) {
                        this.playlist1.ResumeLayout();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a line such as "FILE.MP3 :: tag info :: CREATED: dd.MM.yyyy :: MODIFIED:
        /// dd.MM.yyyy :: SIZE: ..." for an existing file, adds pf.Info at the end, and shows it
        /// with an icon from the shell. The text is kept for ClearStatus, and the time stamp holds
        /// lyrics back for ten seconds.
        /// </summary>
        public void SetSelectedFileInfo(string path, PlaylistFile pf) {
            string status = (pf != null) ? this.GetFileInfo(pf) : string.Empty;
            if (File.Exists(path)) {
                FileInfo fi = new FileInfo(path);

                if (!string.IsNullOrEmpty(status))
                    status += " :: ";
                status = Path.GetFileName(path).ToUpperInvariant() + " :: " + status + "CREATED: " + fi.CreationTime.ToString("dd.MM.yyyy") + " :: MODIFIED: " + fi.LastWriteTime.ToString("dd.MM.yyyy") + " :: SIZE: " + Common.ConvertSizeToString(fi.Length);
                try {
                    this.pictureBoxSongIcon.Image = IconBL.IconFromExtensionShell(path, IconBL.IconSize.Small).ToBitmap();
                } catch (Exception) {
                }
            }

            if (!string.IsNullOrEmpty(status) || ((pf != null) && !string.IsNullOrEmpty(pf.Info))) {
                this.lastSelectedFileInfoDate = DateTime.Now;
                if ((pf == null) || string.IsNullOrEmpty(pf.Info)) {
                    this.lastSelectedFileInfo = this.labelStatusText.Text = status;
                } else {
                    this.lastSelectedFileInfo = this.labelStatusText.Text = (!string.IsNullOrEmpty(status)) ? (status + " :: " + pf.Info) : pf.Info;
                }
                this.labelStatusText.Update();
            }
        }
        /// <summary>
        /// Reads tags through BassTags and lets the playlist entry parse them. With bitrate,
        /// frequency and mode all present they are joined with " / ", and a bitrate starting with
        /// "-" is left out; otherwise whichever of them is not empty is added. Each part is
        /// prefixed with the separator, which is stripped at the end: a frequency alone gives " :
        /// 44100 Hz", then "44100 Hz".
        /// </summary>
        private string GetFileInfo(PlaylistFile playlistFile) {
            string separator = " : ";
            if (playlistFile != null) {
                // Makes sure the BASS library and the device are set up before the tag read.
                this.InitDeviceIfNeeded();
                TAG_INFO tag = BassTags.BASS_TAG_GetFromFile(playlistFile.Path, false, false);
                playlistFile.ReadFileInformation(tag);
                string result = string.Empty;
                if (!string.IsNullOrEmpty(playlistFile.Bitrate) && !string.IsNullOrEmpty(playlistFile.Frequency) && !string.IsNullOrEmpty(playlistFile.Mode)) {
                    if (!playlistFile.Bitrate.StartsWith("-")) {
                        result = result + separator + playlistFile.Bitrate + " / " + playlistFile.Frequency + " / " + playlistFile.Mode;
                    } else {
                        result = result + separator + playlistFile.Frequency + " / " + playlistFile.Mode;
                    }
                } else {
                    if (playlistFile.Bitrate != string.Empty) {
                        result = result + separator + playlistFile.Bitrate;
                    }
                    if (playlistFile.Frequency != string.Empty) {
                        result = result + separator + playlistFile.Frequency;
                    }
                    if (playlistFile.Mode != string.Empty) {
                        result = result + separator + playlistFile.Mode;
                    }
                }
                // Nothing beyond a separator means no tag information was found.
                if (result.Length <= separator.Length) {
                    return string.Empty;
                }
                return result.Substring(separator.Length);
            }
            return string.Empty;
                    }
        /// <summary>
        /// Puts "Stopped" in the time label and the last selected file's information back on the
        /// status line, forgetting the last lyric or status text.
        /// </summary>
        private void ClearStatus() {
            this.SetStatusTime("Stopped");
            this.lastStatusText = string.Empty;
            this.labelStatusText.Text = this.lastSelectedFileInfo;
            this.labelStatusText.Update();
                }

        /// <summary>
        /// Touches the label only when the text changes, and Update repaints it at once, which
        /// OpenStream's buffering loop relies on because it runs without yielding.
        /// </summary>
        private void SetStatusTime(string text) {
            this.lastTimeText = text;
            if (this.lastTimeText != this.labelPosition.Text) {
                this.labelPosition.Text = this.lastTimeText;
                this.labelPosition.Update();
            }
        }

        /// <summary>
        /// Upper-cases the text and, unless mustShow is set, shows it only once ten seconds have
        /// passed since file information was shown; lastStatusText is updated even when the label
        /// is left alone.
        /// </summary>
        private void SetStatusText(string text, bool mustShow) {
            this.lastStatusText = text.ToUpperInvariant();
            if (this.lastStatusText != this.labelStatusText.Text) {
                if (mustShow || (this.lastSelectedFileInfoDate.AddSeconds(10.0) < DateTime.Now)) {
                    this.labelStatusText.Text = this.lastStatusText;
                    this.labelStatusText.Update();
                }
            }
        }

        public delegate void ShuffleChangedHandler();

        /// <summary>
        /// Receives the title of the new track, or a short message such as a missing file or the
        /// shuffle state.
        /// </summary>
        public delegate void TitleChangedHandler(string title);

        public delegate void TitleResetHandler();
    }
}
