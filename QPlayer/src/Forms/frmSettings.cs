/*
 * Shows the stored user settings in a modal dialog and writes them back only on OK. The
 * constructor builds the controls, then loads each one: nine colour buttons whose BackColor holds
 * the chosen colour, the opacity slider, the smooth-scroll box, the BASS devices and the
 * playlists. The playlist list box and the playlists field stay parallel by index, which Remove
 * and OK rely on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QPlayer;
using Un4seen.Bass;
using WelsaRio.Properties;

namespace WelsaRio
{
    /// <summary>
    /// The settings dialog: the nine colours, the window transparency, smooth scrolling, the audio device and the
    /// playlists. OK saves them; Cancel changes nothing.
    /// </summary>
    public class frmSettings : Form
    {
        /// <summary>
        /// Order matters: entry i labels button i, which is saved as setting Color(i+1).
        /// </summary>
        private static readonly string[] ColorNames =
        {
            "List background", "Memory list background", "Separator lines", "List text", "Memory list text",
            "Cover background", "Cover border", "Selected tab border", "Tab border"
        };

        private readonly List<PlaylistData> playlists = SettingsBL.GetPlaylists();
        /// <summary>
        /// Set by Remove; OK writes the playlists only when it is true.
        /// </summary>
        private bool playlistsRemoved;
        private Button[] colorButtons;
        private Label labelTransparency;
        private TrackBar trackBarTransparency;
        private CheckBox checkBoxSmoothScroll;
        private Label labelAudioDevice;
        private ComboBox comboBoxAudioDevice;
        private Label labelPlaylists;
        private ListBox listBoxPlaylists;
        private Button buttonRemovePlaylist;
        private Button buttonOk;
        private Button buttonCancel;
        private ColorDialog colorDialog1;

        public frmSettings()
        {
            InitializeComponent();
            for (int i = 0; i < colorButtons.Length; i++)
                colorButtons[i].BackColor = SettingsBL.GetDefaultColor(i + 1);
            // The stored fraction becomes a percent, so 0.8 gives 80; the slider spans 20 to 100.
            trackBarTransparency.Value = (int)Math.Round(SettingsBL.Transparency * 100);
            checkBoxSmoothScroll.Checked = Settings.Default.UseSmoothScrollListBox;
            // Item 0 equals the AudioDevice setting's default value.
            comboBoxAudioDevice.Items.Add("(Default)");
            comboBoxAudioDevice.Items.AddRange(Bass.BASS_GetDeviceInfos().Select(d => d.ToString()).ToArray());
            comboBoxAudioDevice.SelectedItem = Settings.Default.AudioDevice;
            // A saved device that is no longer listed leaves no selection, so the default entry is
            // selected instead.
            if (comboBoxAudioDevice.SelectedIndex == -1)
                comboBoxAudioDevice.SelectedIndex = 0;
            listBoxPlaylists.Items.AddRange(playlists.Select(pl => pl.Name + " (" + pl.Folder + ")").ToArray());
        }

        public Color Color1 { get { return colorButtons[0].BackColor; } }
        public Color Color2 { get { return colorButtons[1].BackColor; } }
        public Color Color3 { get { return colorButtons[2].BackColor; } }
        public Color Color4 { get { return colorButtons[3].BackColor; } }
        public Color Color5 { get { return colorButtons[4].BackColor; } }
        public Color Color6 { get { return colorButtons[5].BackColor; } }
        public Color Color7 { get { return colorButtons[6].BackColor; } }
        public Color Color8 { get { return colorButtons[7].BackColor; } }
        public Color Color9 { get { return colorButtons[8].BackColor; } }

        /// <summary>
        /// Shared by all nine colour buttons; cancelling the colour dialog keeps the old colour.
        /// </summary>
        private void colorButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            colorDialog1.Color = button.BackColor;
            if (colorDialog1.ShowDialog() == DialogResult.OK)
                button.BackColor = colorDialog1.Color;
        }

        private void buttonRemovePlaylist_Click(object sender, EventArgs e)
        {
            int index = listBoxPlaylists.SelectedIndex;
            if (index == -1)
                return;
            // Removing the same index from both lists keeps them parallel.
            playlists.RemoveAt(index);
            listBoxPlaylists.Items.RemoveAt(index);
            playlistsRemoved = true;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < colorButtons.Length; i++)
                Settings.Default["Color" + (i + 1)] = colorButtons[i].BackColor;
            Settings.Default.Transparency = trackBarTransparency.Value / 100d;
            Settings.Default.UseSmoothScrollListBox = checkBoxSmoothScroll.Checked;
            Settings.Default.AudioDevice = (string)comboBoxAudioDevice.SelectedItem;
            Settings.Default.Save();
            if (playlistsRemoved)
                SettingsBL.SavePlaylists(playlists);
            // Setting DialogResult closes the modal form; Cancel closes through its own
            // DialogResult without saving.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Colour rows are laid out 26 pixels apart: row 2 puts its label at y 67 and its button at
        /// y 62.
        /// </summary>
        private void InitializeComponent()
        {
            this.colorButtons = new Button[ColorNames.Length];
            this.labelTransparency = new Label();
            this.trackBarTransparency = new TrackBar();
            this.checkBoxSmoothScroll = new CheckBox();
            this.labelAudioDevice = new Label();
            this.comboBoxAudioDevice = new ComboBox();
            this.labelPlaylists = new Label();
            this.listBoxPlaylists = new ListBox();
            this.buttonRemovePlaylist = new Button();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.colorDialog1 = new ColorDialog();
            this.SuspendLayout();
            for (int i = 0; i < ColorNames.Length; i++)
            {
                this.Controls.Add(new Label { AutoSize = true, Location = new Point(12, 15 + i * 26), Text = ColorNames[i] + ":" });
                this.colorButtons[i] = new Button { Location = new Point(180, 10 + i * 26), Name = "buttonColor" + (i + 1), Size = new Size(60, 23), FlatStyle = FlatStyle.Flat };
                this.colorButtons[i].Click += new EventHandler(this.colorButton_Click);
                this.Controls.Add(this.colorButtons[i]);
            }
            this.labelTransparency.AutoSize = true;
            this.labelTransparency.Location = new Point(270, 15);
            this.labelTransparency.Text = "Window opacity (%):";
            this.trackBarTransparency.Location = new Point(270, 35);
            this.trackBarTransparency.Maximum = 100;
            this.trackBarTransparency.Minimum = 20;
            this.trackBarTransparency.Name = "trackBarTransparency";
            this.trackBarTransparency.Size = new Size(250, 45);
            this.trackBarTransparency.TickFrequency = 10;
            this.trackBarTransparency.Value = 100;
            this.checkBoxSmoothScroll.AutoSize = true;
            this.checkBoxSmoothScroll.Location = new Point(270, 85);
            this.checkBoxSmoothScroll.Name = "checkBoxSmoothScroll";
            this.checkBoxSmoothScroll.Text = "Smooth scrolling lists";
            this.labelAudioDevice.AutoSize = true;
            this.labelAudioDevice.Location = new Point(270, 115);
            this.labelAudioDevice.Text = "Audio device:";
            this.comboBoxAudioDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxAudioDevice.Location = new Point(270, 135);
            this.comboBoxAudioDevice.Name = "comboBoxAudioDevice";
            this.comboBoxAudioDevice.Size = new Size(250, 21);
            this.labelPlaylists.AutoSize = true;
            this.labelPlaylists.Location = new Point(270, 165);
            this.labelPlaylists.Text = "Playlists:";
            this.listBoxPlaylists.Location = new Point(270, 185);
            this.listBoxPlaylists.Name = "listBoxPlaylists";
            this.listBoxPlaylists.Size = new Size(250, 56);
            this.buttonRemovePlaylist.Location = new Point(445, 245);
            this.buttonRemovePlaylist.Name = "buttonRemovePlaylist";
            this.buttonRemovePlaylist.Size = new Size(75, 23);
            this.buttonRemovePlaylist.Text = "Remove";
            this.buttonRemovePlaylist.Click += new EventHandler(this.buttonRemovePlaylist_Click);
            this.buttonOk.Location = new Point(364, 280);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(445, 280);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(532, 315);
            this.Controls.AddRange(new Control[] { this.labelTransparency, this.trackBarTransparency, this.checkBoxSmoothScroll, this.labelAudioDevice,
                this.comboBoxAudioDevice, this.labelPlaylists, this.listBoxPlaylists, this.buttonRemovePlaylist, this.buttonOk, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "QPlayer - Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
