using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QPlayer;

namespace WelsaRio
{
    /// <summary>
    /// Edits a playlist: its name, folder, file types (which it can find in the folder), browse method and search.
    /// OK writes them into Data; Cancel leaves it as it was.
    /// </summary>
    public class frmPlaylistEdit : Form
    {
        private PlaylistData data;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelFolder;
        private TextBox textBoxFolder;
        private Button buttonBrowse;
        private Label labelFileTypes;
        private TextBox textBoxFileTypes;
        private Button buttonFindFileTypes;
        private Label labelBrowseMethod;
        private ComboBox comboBoxBrowseMethod;
        private CheckBox checkBoxAllowSearch;
        private Button buttonOk;
        private Button buttonCancel;
        private FolderBrowserDialog folderBrowserDialog1;

        public frmPlaylistEdit()
        {
            InitializeComponent();
            // The items are the enum values themselves, not their names, so Data can select one by
            // value and OK can cast the selection straight back.
            comboBoxBrowseMethod.Items.AddRange(Enum.GetValues(typeof(PlaylistData.BROWSEMETHOD)).Cast<object>().ToArray());
        }

        public PlaylistData Data
        {
            get { return data; }
            set
            {
                // Data must be set before OK is pressed, because OK writes the edited values back
                // through this field.
                data = value;
                textBoxName.Text = data.Name;
                textBoxFolder.Text = data.Folder;
                textBoxFileTypes.Text = string.Join(";", data.FileTypes);
                comboBoxBrowseMethod.SelectedItem = data.BrowseMethod;
                checkBoxAllowSearch.Checked = data.AllowSearch;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            data.Name = textBoxName.Text;
            data.Folder = textBoxFolder.Text;
            // Entries are trimmed and blanks dropped, so " mp3; ;flac" gives ["mp3", "flac"].
            data.FileTypes = textBoxFileTypes.Text.Split(';').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
            data.BrowseMethod = (PlaylistData.BROWSEMETHOD)comboBoxBrowseMethod.SelectedItem;
            data.AllowSearch = checkBoxAllowSearch.Checked;
            DialogResult = DialogResult.OK;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = textBoxFolder.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                textBoxFolder.Text = folderBrowserDialog1.SelectedPath;
        }

        private void buttonFindFileTypes_Click(object sender, EventArgs e)
        {
            var finder = new PlaylistFileTypeFinderThread { RootFolder = textBoxFolder.Text, Recursive = true };
            finder.FileTypeFetchFinished += new PlaylistFileTypeFinderThread.FileTypeFetchFinishedHandler(finder_FileTypeFetchFinished);
            // The button stays disabled until the finder reports back, so only one search runs at
            // a time.
            buttonFindFileTypes.Enabled = false;
            var thread = new Thread(finder.GetFileTypes);
            thread.Name = "QPlayer find file types thread";
            // A background thread does not keep the process alive if the dialog closes mid-search.
            thread.IsBackground = true;
            thread.Start();
        }

        private void finder_FileTypeFetchFinished(string[] filetypes)
        {
            // The finder calls back on its own thread, so this hops to the UI thread before
            // touching controls.
            if (InvokeRequired)
            {
                BeginInvoke(new PlaylistFileTypeFinderThread.FileTypeFetchFinishedHandler(finder_FileTypeFetchFinished), new object[] { filetypes });
                return;
            }
            // An empty result leaves the existing list as it was.
            if (filetypes.Length > 0)
                textBoxFileTypes.Text = string.Join(";", filetypes);
            buttonFindFileTypes.Enabled = true;
        }

        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelFolder = new Label();
            this.textBoxFolder = new TextBox();
            this.buttonBrowse = new Button();
            this.labelFileTypes = new Label();
            this.textBoxFileTypes = new TextBox();
            this.buttonFindFileTypes = new Button();
            this.labelBrowseMethod = new Label();
            this.comboBoxBrowseMethod = new ComboBox();
            this.checkBoxAllowSearch = new CheckBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.SuspendLayout();
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(12, 15);
            this.labelName.Text = "Name:";
            this.textBoxName.Location = new Point(100, 12);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(300, 21);
            this.textBoxName.TabIndex = 0;
            this.labelFolder.AutoSize = true;
            this.labelFolder.Location = new Point(12, 42);
            this.labelFolder.Text = "Folder:";
            this.textBoxFolder.Location = new Point(100, 39);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.Size = new Size(300, 21);
            this.textBoxFolder.TabIndex = 1;
            this.buttonBrowse.Location = new Point(406, 38);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.labelFileTypes.AutoSize = true;
            this.labelFileTypes.Location = new Point(12, 69);
            this.labelFileTypes.Text = "File types:";
            this.textBoxFileTypes.Location = new Point(100, 66);
            this.textBoxFileTypes.Name = "textBoxFileTypes";
            this.textBoxFileTypes.Size = new Size(300, 21);
            this.textBoxFileTypes.TabIndex = 3;
            this.buttonFindFileTypes.Location = new Point(406, 65);
            this.buttonFindFileTypes.Name = "buttonFindFileTypes";
            this.buttonFindFileTypes.Size = new Size(75, 23);
            this.buttonFindFileTypes.TabIndex = 4;
            this.buttonFindFileTypes.Text = "Find";
            this.buttonFindFileTypes.Click += new EventHandler(this.buttonFindFileTypes_Click);
            this.labelBrowseMethod.AutoSize = true;
            this.labelBrowseMethod.Location = new Point(12, 96);
            this.labelBrowseMethod.Text = "Browse as:";
            this.comboBoxBrowseMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxBrowseMethod.Location = new Point(100, 93);
            this.comboBoxBrowseMethod.Name = "comboBoxBrowseMethod";
            this.comboBoxBrowseMethod.Size = new Size(150, 21);
            this.comboBoxBrowseMethod.TabIndex = 5;
            this.checkBoxAllowSearch.AutoSize = true;
            this.checkBoxAllowSearch.Location = new Point(100, 122);
            this.checkBoxAllowSearch.Name = "checkBoxAllowSearch";
            this.checkBoxAllowSearch.TabIndex = 6;
            this.checkBoxAllowSearch.Text = "Search playlists covers this playlist";
            this.buttonOk.Location = new Point(325, 152);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(406, 152);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(493, 187);
            this.Controls.AddRange(new Control[] { this.labelName, this.textBoxName, this.labelFolder, this.textBoxFolder, this.buttonBrowse,
                this.labelFileTypes, this.textBoxFileTypes, this.buttonFindFileTypes, this.labelBrowseMethod, this.comboBoxBrowseMethod,
                this.checkBoxAllowSearch, this.buttonOk, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPlaylistEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "QPlayer - Edit playlist";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
