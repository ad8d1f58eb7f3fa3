using System;

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WelsaRio.Controls;

namespace WelsaRio
{
    public partial class PLFileListBox
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PLFileListBox));
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemOpenFile = new System.Windows.Forms.MenuItem();
            this.menuItemOpenStream = new System.Windows.Forms.MenuItem();
            this.menuItemOpenWith = new System.Windows.Forms.MenuItem();
            this.menuItemOpenDirectoryToExplorer = new System.Windows.Forms.MenuItem();
            this.menuItemSendToClipboardList = new System.Windows.Forms.MenuItem();
            this.menuItemToggleMemoryList = new System.Windows.Forms.MenuItem();
            this.menuItemClearList = new System.Windows.Forms.MenuItem();
            this.menuItemUpdateList = new System.Windows.Forms.MenuItem();
            this.menuItemUpdateAll = new System.Windows.Forms.MenuItem();
            this.menuItemRemoveFileFromPlaylist = new System.Windows.Forms.MenuItem();
            this.menuItemMoveSelectedFilesToTop = new System.Windows.Forms.MenuItem();
            this.menuItemFullscreen = new System.Windows.Forms.MenuItem();
            this.menuItemFileCut = new System.Windows.Forms.MenuItem();
            this.menuItemFileCopy = new System.Windows.Forms.MenuItem();
            this.menuItemMove = new System.Windows.Forms.MenuItem();
            this.menuItemFilePaste = new System.Windows.Forms.MenuItem();
            this.menuItemCopyToClipboard = new System.Windows.Forms.MenuItem();
            this.menuItemRenameDirectory = new System.Windows.Forms.MenuItem();
            this.menuItemFileRename = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteFile = new System.Windows.Forms.MenuItem();
            this.menuItemEditFileInfoText = new System.Windows.Forms.MenuItem();
            this.menuItemBatchScripts = new System.Windows.Forms.MenuItem();
            this.menuItemCheckForUpdates = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.textBoxMemoryListKeyword = new System.Windows.Forms.TextBox();
            this.playListButtonSearch = new WelsaRio.Controls.PlayListButton();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.playListButtonMemoryListLoad = new WelsaRio.Controls.PlayListButton();
            this.playListButtonMemoryListSave = new WelsaRio.Controls.PlayListButton();
            this.playListButtonMemoryListClear = new WelsaRio.Controls.PlayListButton();
            this.listBoxMemory = new WelsaRio.qListBox();
            this.playListButtonAbortSearch = new WelsaRio.Controls.PlayListButton();
            this.playListButtonMemorylistRemovePlayed = new WelsaRio.Controls.PlayListButton();
            this.playListButtonMemorylistDoNotRemovePlayed = new WelsaRio.Controls.PlayListButton();
            this.playListButtonShowHideMemoryList = new WelsaRio.Controls.PlayListButton();
            this.playListButtonFontSizePlus = new WelsaRio.Controls.PlayListButton();
            this.playListButtonFontSizeNormal = new WelsaRio.Controls.PlayListButton();
            this.playListButtonFontSizeMinus = new WelsaRio.Controls.PlayListButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.qTreeView1 = new global::WelsaRio.qTreeView();
            this.listBoxPlaylist = new global::WelsaRio.qListBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemOpen,
            this.menuItemOpenFile,
            this.menuItemOpenStream,
            this.menuItemOpenWith,
            this.menuItemOpenDirectoryToExplorer,
            this.menuItemSendToClipboardList,
            this.menuItemToggleMemoryList,
            this.menuItemClearList,
            this.menuItemUpdateList,
            this.menuItemUpdateAll,
            this.menuItemRemoveFileFromPlaylist,
            this.menuItemMoveSelectedFilesToTop,
            this.menuItemFullscreen,
            this.menuItemFileCut,
            this.menuItemFileCopy,
            this.menuItemMove,
            this.menuItemFilePaste,
            this.menuItemCopyToClipboard,
            this.menuItemRenameDirectory,
            this.menuItemFileRename,
            this.menuItemDeleteFile,
            this.menuItemEditFileInfoText,
            this.menuItemBatchScripts,
            this.menuItemCheckForUpdates,
            this.menuItemSettings,
            this.menuItemAbout});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Index = 0;
            this.menuItemOpen.Text = "Open";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemOpenFile
            // 
            this.menuItemOpenFile.Index = 1;
            this.menuItemOpenFile.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuItemOpenFile.Text = "Open file";
            this.menuItemOpenFile.Click += new System.EventHandler(this.menuItemOpenFile_Click);
            // 
            // menuItemOpenStream
            // 
            this.menuItemOpenStream.Index = 2;
            this.menuItemOpenStream.Text = "Open stream";
            this.menuItemOpenStream.Click += new System.EventHandler(this.menuItemOpenStream_Click);
            // 
            // menuItemOpenWith
            // 
            this.menuItemOpenWith.Index = 3;
            this.menuItemOpenWith.Text = "Open with...";
            // 
            // menuItemOpenDirectoryToExplorer
            // 
            this.menuItemOpenDirectoryToExplorer.Index = 4;
            this.menuItemOpenDirectoryToExplorer.Text = "Open directory to explorer";
            this.menuItemOpenDirectoryToExplorer.Click += new System.EventHandler(this.menuItemOpenDirectoryToExplorer_Click);
            // 
            // menuItemSendToClipboardList
            // 
            this.menuItemSendToClipboardList.Index = 5;
            this.menuItemSendToClipboardList.Text = "Send to memory list";
            // 
            // menuItemToggleMemoryList
            // 
            this.menuItemToggleMemoryList.Index = 6;
            this.menuItemToggleMemoryList.Shortcut = System.Windows.Forms.Shortcut.CtrlF11;
            this.menuItemToggleMemoryList.Text = "Show/Hide memorylist";
            this.menuItemToggleMemoryList.Click += new System.EventHandler(this.menuItemToggleMemoryList_Click);
            // 
            // menuItemClearList
            // 
            this.menuItemClearList.Index = 7;
            this.menuItemClearList.Shortcut = System.Windows.Forms.Shortcut.CtrlF12;
            this.menuItemClearList.Text = "Clear memory list";
            this.menuItemClearList.Visible = false;
            this.menuItemClearList.Click += new System.EventHandler(this.menuItemClearList_Click);
            // 
            // menuItemUpdateList
            // 
            this.menuItemUpdateList.Index = 8;
            this.menuItemUpdateList.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.menuItemUpdateList.Text = "Refresh list";
            this.menuItemUpdateList.Click += new System.EventHandler(this.menuItemUpdateList_Click);
            // 
            // menuItemUpdateAll
            // 
            this.menuItemUpdateAll.Index = 9;
            this.menuItemUpdateAll.Text = "Refresh all lists";
            this.menuItemUpdateAll.Visible = false;
            this.menuItemUpdateAll.Click += new System.EventHandler(this.menuItemUpdateAll_Click);
            // 
            // menuItemRemoveFileFromPlaylist
            // 
            this.menuItemRemoveFileFromPlaylist.Index = 10;
            this.menuItemRemoveFileFromPlaylist.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemRemoveFileFromPlaylist.Text = "Remove file(s) from memorylist";
            this.menuItemRemoveFileFromPlaylist.Click += new System.EventHandler(this.menuItemRemoveFileFromPlaylist_Click);
            // 
            // menuItemMoveSelectedFilesToTop
            // 
            this.menuItemMoveSelectedFilesToTop.Index = 11;
            this.menuItemMoveSelectedFilesToTop.Text = "Move selected file(s) to top";
            this.menuItemMoveSelectedFilesToTop.Click += new System.EventHandler(this.menuItemMoveSelectedFilesToTop_Click);
            // 
            // menuItemFullscreen
            // 
            this.menuItemFullscreen.Index = 12;
            this.menuItemFullscreen.Shortcut = System.Windows.Forms.Shortcut.F11;
            this.menuItemFullscreen.Text = "Toogle fullscreen";
            this.menuItemFullscreen.Click += new System.EventHandler(this.menuItemFullscreen_Click);
            // 
            // menuItemFileCut
            // 
            this.menuItemFileCut.Index = 13;
            this.menuItemFileCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.menuItemFileCut.Text = "Cut";
            this.menuItemFileCut.Click += new System.EventHandler(this.menuItemFileCut_Click);
            // 
            // menuItemFileCopy
            // 
            this.menuItemFileCopy.Index = 14;
            this.menuItemFileCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuItemFileCopy.Text = "Copy";
            this.menuItemFileCopy.Click += new System.EventHandler(this.menuItemFileCopy_Click);
            // 
            // menuItemMove
            // 
            this.menuItemMove.Index = 15;
            this.menuItemMove.Text = "Move";
            // 
            // menuItemFilePaste
            // 
            this.menuItemFilePaste.Index = 16;
            this.menuItemFilePaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuItemFilePaste.Text = "Paste";
            this.menuItemFilePaste.Click += new System.EventHandler(this.menuItemFilePaste_Click);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Index = 17;
            this.menuItemCopyToClipboard.Text = "Copy text to clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.menuItemCopyToClipboard_Click);
            // 
            // menuItemRenameDirectory
            // 
            this.menuItemRenameDirectory.Index = 18;
            this.menuItemRenameDirectory.Text = "Rename directory";
            // 
            // menuItemFileRename
            // 
            this.menuItemFileRename.Index = 19;
            this.menuItemFileRename.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.menuItemFileRename.Text = "Rename file(s)";
            this.menuItemFileRename.Click += new System.EventHandler(this.menuItemFileRename_Click);
            // 
            // menuItemDeleteFile
            // 
            this.menuItemDeleteFile.Index = 20;
            this.menuItemDeleteFile.Shortcut = System.Windows.Forms.Shortcut.ShiftDel;
            this.menuItemDeleteFile.Text = "Delete file(s)";
            this.menuItemDeleteFile.Click += new System.EventHandler(this.menuItemDeleteFile_Click);
            // 
            // menuItemEditFileInfoText
            // 
            this.menuItemEditFileInfoText.Index = 21;
            this.menuItemEditFileInfoText.Text = "Create or edit info file";
            this.menuItemEditFileInfoText.Click += new System.EventHandler(this.menuItemEditFileInfoText_Click);
            // 
            // menuItemBatchScripts
            // 
            this.menuItemBatchScripts.Index = 22;
            this.menuItemBatchScripts.Text = "Batch scripts";
            // 
            // menuItemCheckForUpdates
            // 
            this.menuItemCheckForUpdates.Index = 23;
            this.menuItemCheckForUpdates.Text = "Check for Updates";
            this.menuItemCheckForUpdates.Click += new System.EventHandler(this.menuItemCheckForUpdates_Click);
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Index = 24;
            this.menuItemSettings.Text = "Settings";
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 25;
            this.menuItemAbout.Text = "About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.AddExtension = false;
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "Audio files|*.mp3;*.wma;*.mid;*.wav;*.flac|All files|*.*";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.Black;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.splitContainer1.ForeColor = System.Drawing.Color.White;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AllowDrop = true;
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.Black;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBoxMemory_DragDrop);
            this.splitContainer1.Panel1.DragOver += new System.Windows.Forms.DragEventHandler(this.listBoxPlaylist_DragOver);
            this.splitContainer1.Panel1MinSize = 270;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.Black;
            this.splitContainer1.Panel2.Controls.Add(this.playListButtonShowHideMemoryList);
            this.splitContainer1.Panel2.Controls.Add(this.playListButtonFontSizePlus);
            this.splitContainer1.Panel2.Controls.Add(this.playListButtonFontSizeNormal);
            this.splitContainer1.Panel2.Controls.Add(this.playListButtonFontSizeMinus);
            this.splitContainer1.Panel2.Controls.Add(this.textBoxSearch);
            this.splitContainer1.Panel2.Controls.Add(this.qTreeView1);
            this.splitContainer1.Panel2.Controls.Add(this.listBoxPlaylist);
            this.splitContainer1.Panel2MinSize = 70;
            this.splitContainer1.Size = new System.Drawing.Size(924, 274);
            this.splitContainer1.SplitterDistance = 336;
            this.splitContainer1.SplitterWidth = 15;
            this.splitContainer1.TabIndex = 6;
            this.splitContainer1.SizeChanged += new System.EventHandler(this.splitContainer1_SizeChanged);
            this.splitContainer1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Paint);
            this.splitContainer1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitContainer1_MouseUp);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonSearch);
            this.splitContainer2.Panel1.Controls.Add(this.textBoxMemoryListKeyword);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonMemoryListLoad);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonMemoryListSave);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonMemoryListClear);
            this.splitContainer2.Panel1.Controls.Add(this.listBoxMemory);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonAbortSearch);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonMemorylistRemovePlayed);
            this.splitContainer2.Panel1.Controls.Add(this.playListButtonMemorylistDoNotRemovePlayed);
            this.splitContainer2.Panel1.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
            this.splitContainer2.Panel1MinSize = 50;
            this.splitContainer2.Size = new System.Drawing.Size(336, 274);
            this.splitContainer2.SplitterDistance = 92;
            this.splitContainer2.SplitterWidth = 15;
            this.splitContainer2.TabIndex = 13;
            this.splitContainer2.SizeChanged += new System.EventHandler(this.splitContainer2_SizeChanged);
            this.splitContainer2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer2_Paint);
            this.splitContainer2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitContainer2_MouseUp);
            // 
            // textBoxMemoryListKeyword
            // 
            this.textBoxMemoryListKeyword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxMemoryListKeyword.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(221)))), ((int)(((byte)(224)))));
            this.textBoxMemoryListKeyword.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMemoryListKeyword.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.textBoxMemoryListKeyword.HideSelection = false;
            this.textBoxMemoryListKeyword.Location = new System.Drawing.Point(103, 3);
            this.textBoxMemoryListKeyword.Name = "textBoxMemoryListKeyword";
            this.textBoxMemoryListKeyword.Size = new System.Drawing.Size(211, 21);
            this.textBoxMemoryListKeyword.TabIndex = 22;
            this.textBoxMemoryListKeyword.TabStop = false;
            this.textBoxMemoryListKeyword.Text = "[Enter keyword...]";
            this.textBoxMemoryListKeyword.Enter += new System.EventHandler(this.textBoxMemoryListKeyword_Enter);
            this.textBoxMemoryListKeyword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxMemoryListKeyword_KeyDown);
            this.textBoxMemoryListKeyword.Leave += new System.EventHandler(this.textBoxMemoryListKeyword_Leave);
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSearch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(221)))), ((int)(((byte)(224)))));
            this.textBoxSearch.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSearch.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.textBoxSearch.HideSelection = false;
            this.textBoxSearch.Location = new System.Drawing.Point(32, 3);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(464, 21);
            this.textBoxSearch.TabIndex = 29;
            this.textBoxSearch.TabStop = false;
            this.textBoxSearch.Text = "[Enter keyword...]";
            this.textBoxSearch.Enter += new System.EventHandler(this.textBoxSearch_Enter);
            this.textBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSearch_KeyDown);
            this.textBoxSearch.Leave += new System.EventHandler(this.textBoxSearch_Leave);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder.gif");
            this.imageList1.Images.SetKeyName(1, "file.gif");
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "m3u";
            // 
            // qTreeView1
            // 
            this.qTreeView1.AllowDrop = true;
            this.qTreeView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.qTreeView1.BackColor = System.Drawing.Color.Black;
            this.qTreeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.qTreeView1.HideSelection = false;
            this.qTreeView1.ImageIndex = 0;
            this.qTreeView1.ImageList = this.imageList1;
            this.qTreeView1.Location = new System.Drawing.Point(0, 30);
            this.qTreeView1.Name = "qTreeView1";
            this.qTreeView1.SelectedImageIndex = 0;
            this.qTreeView1.Size = new System.Drawing.Size(573, 244);
            this.qTreeView1.TabIndex = 4;
            this.qTreeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.qTreeView1_ItemDrag);
            this.qTreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.qTreeView1_AfterSelect);
            this.qTreeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.qTreeView1_DragOver);
            this.qTreeView1.DoubleClick += new System.EventHandler(this.qTreeView1_DoubleClick);
            this.qTreeView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.qTreeView1_KeyDown);
            this.qTreeView1.MouseEnter += new System.EventHandler(this.qTreeView1_MouseEnter);
            // 
            // listBoxPlaylist
            // 
            this.listBoxPlaylist.AllowDrop = true;
            this.listBoxPlaylist.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxPlaylist.BackColor = System.Drawing.Color.Black;
            this.listBoxPlaylist.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxPlaylist.DisplayMember = "Title";
            this.listBoxPlaylist.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBoxPlaylist.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxPlaylist.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.listBoxPlaylist.FormattingEnabled = true;
            this.listBoxPlaylist.ItemHeight = 16;
            this.listBoxPlaylist.Location = new System.Drawing.Point(0, 30);
            this.listBoxPlaylist.Margin = new System.Windows.Forms.Padding(0);
            this.listBoxPlaylist.Name = "listBoxPlaylist";
            this.listBoxPlaylist.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxPlaylist.Size = new System.Drawing.Size(573, 242);
            this.listBoxPlaylist.TabIndex = 1;
            this.listBoxPlaylist.ValueMember = "ID";
            this.listBoxPlaylist.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBoxPlaylist_MouseClick);
            this.listBoxPlaylist.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxPlaylist_DrawItem);
            this.listBoxPlaylist.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBoxPlaylist_MeasureItem);
            this.listBoxPlaylist.SelectedIndexChanged += new System.EventHandler(this.listBoxPlaylist_SelectedIndexChanged);
            this.listBoxPlaylist.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBoxPlaylist_DragDrop);
            this.listBoxPlaylist.DragOver += new System.Windows.Forms.DragEventHandler(this.listBoxPlaylist_DragOver);
            this.listBoxPlaylist.DoubleClick += new System.EventHandler(this.listBoxPlaylist_DoubleClick);
            this.listBoxPlaylist.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxPlaylist_KeyDown);
            this.listBoxPlaylist.MouseEnter += new System.EventHandler(this.listBoxPlaylist_MouseEnter);
            // 
            // playListButtonSearch
            // 
            this.playListButtonSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playListButtonSearch.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonSearch.BackgroundImage")));
            this.playListButtonSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonSearch.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonSearch.ButtonImage")));
            this.playListButtonSearch.ButtonImageDisabled = null;
            this.playListButtonSearch.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonSearch.ButtonImageHover")));
            this.playListButtonSearch.Location = new System.Drawing.Point(315, 3);
            this.playListButtonSearch.Name = "playListButtonSearch";
            this.playListButtonSearch.Size = new System.Drawing.Size(21, 21);
            this.playListButtonSearch.TabIndex = 23;
            this.playListButtonSearch.TabStop = false;
            this.playListButtonSearch.ToolTipText = "Start search";
            this.playListButtonSearch.Click += new System.EventHandler(this.playListButtonSearch_Click);
            // 
            // playListButtonMemoryListLoad
            // 
            this.playListButtonMemoryListLoad.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListLoad.BackgroundImage")));
            this.playListButtonMemoryListLoad.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonMemoryListLoad.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListLoad.ButtonImage")));
            this.playListButtonMemoryListLoad.ButtonImageDisabled = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListLoad.ButtonImageDisabled")));
            this.playListButtonMemoryListLoad.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListLoad.ButtonImageHover")));
            this.playListButtonMemoryListLoad.Location = new System.Drawing.Point(54, 3);
            this.playListButtonMemoryListLoad.Name = "playListButtonMemoryListLoad";
            this.playListButtonMemoryListLoad.Size = new System.Drawing.Size(21, 21);
            this.playListButtonMemoryListLoad.TabIndex = 18;
            this.playListButtonMemoryListLoad.TabStop = false;
            this.playListButtonMemoryListLoad.ToolTipText = "Load memorylist";
            this.playListButtonMemoryListLoad.Click += new System.EventHandler(this.playListButtonMemoryListLoad_Click);
            // 
            // playListButtonMemoryListSave
            // 
            this.playListButtonMemoryListSave.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListSave.BackgroundImage")));
            this.playListButtonMemoryListSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonMemoryListSave.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListSave.ButtonImage")));
            this.playListButtonMemoryListSave.ButtonImageDisabled = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListSave.ButtonImageDisabled")));
            this.playListButtonMemoryListSave.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListSave.ButtonImageHover")));
            this.playListButtonMemoryListSave.Enabled = false;
            this.playListButtonMemoryListSave.Location = new System.Drawing.Point(76, 3);
            this.playListButtonMemoryListSave.Name = "playListButtonMemoryListSave";
            this.playListButtonMemoryListSave.Size = new System.Drawing.Size(21, 21);
            this.playListButtonMemoryListSave.TabIndex = 17;
            this.playListButtonMemoryListSave.TabStop = false;
            this.playListButtonMemoryListSave.ToolTipText = "Save memorylist";
            this.playListButtonMemoryListSave.Click += new System.EventHandler(this.playListButtonMemoryListSave_Click);
            // 
            // playListButtonMemoryListClear
            // 
            this.playListButtonMemoryListClear.AllowDrop = true;
            this.playListButtonMemoryListClear.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListClear.BackgroundImage")));
            this.playListButtonMemoryListClear.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonMemoryListClear.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListClear.ButtonImage")));
            this.playListButtonMemoryListClear.ButtonImageDisabled = null;
            this.playListButtonMemoryListClear.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonMemoryListClear.ButtonImageHover")));
            this.playListButtonMemoryListClear.Location = new System.Drawing.Point(32, 3);
            this.playListButtonMemoryListClear.Name = "playListButtonMemoryListClear";
            this.playListButtonMemoryListClear.Size = new System.Drawing.Size(21, 21);
            this.playListButtonMemoryListClear.TabIndex = 12;
            this.playListButtonMemoryListClear.TabStop = false;
            this.playListButtonMemoryListClear.ToolTipText = "Empty memorylist (Ctrl+F12)";
            this.playListButtonMemoryListClear.Click += new System.EventHandler(this.playListButtonMemoryListClear_Click);
            this.playListButtonMemoryListClear.DragDrop += new System.Windows.Forms.DragEventHandler(this.playListButtonMemoryListClear_DragDrop);
            this.playListButtonMemoryListClear.DragOver += new System.Windows.Forms.DragEventHandler(this.playListButtonMemoryListClear_DragOver);
            // 
            // listBoxMemory
            // 
            this.listBoxMemory.AllowDrop = true;
            this.listBoxMemory.BackColor = System.Drawing.Color.Black;
            this.listBoxMemory.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxMemory.DisplayMember = "Title";
            this.listBoxMemory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxMemory.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBoxMemory.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBoxMemory.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.listBoxMemory.FormattingEnabled = true;
            this.listBoxMemory.ItemHeight = 14;
            this.listBoxMemory.Location = new System.Drawing.Point(0, 30);
            this.listBoxMemory.Margin = new System.Windows.Forms.Padding(0);
            this.listBoxMemory.MinimumSize = new System.Drawing.Size(0, 50);
            this.listBoxMemory.Name = "listBoxMemory";
            this.listBoxMemory.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxMemory.Size = new System.Drawing.Size(336, 62);
            this.listBoxMemory.TabIndex = 7;
            this.listBoxMemory.ValueMember = "ID";
            this.listBoxMemory.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBoxMemory_MouseClick);
            this.listBoxMemory.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxMemory_DrawItem);
            this.listBoxMemory.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBoxMemory_MeasureItem);
            this.listBoxMemory.SelectedIndexChanged += new System.EventHandler(this.listBoxMemory_SelectedIndexChanged);
            this.listBoxMemory.DragDrop += new System.Windows.Forms.DragEventHandler(this.listBoxMemory_DragDrop);
            this.listBoxMemory.DragOver += new System.Windows.Forms.DragEventHandler(this.listBoxMemory_DragOver);
            this.listBoxMemory.DoubleClick += new System.EventHandler(this.listBoxMemory_DoubleClick);
            this.listBoxMemory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxMemory_KeyDown);
            this.listBoxMemory.MouseEnter += new System.EventHandler(this.listBoxMemory_MouseEnter);
            // 
            // playListButtonAbortSearch
            // 
            this.playListButtonAbortSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playListButtonAbortSearch.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonAbortSearch.BackgroundImage")));
            this.playListButtonAbortSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonAbortSearch.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonAbortSearch.ButtonImage")));
            this.playListButtonAbortSearch.ButtonImageDisabled = null;
            this.playListButtonAbortSearch.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonAbortSearch.ButtonImageHover")));
            this.playListButtonAbortSearch.Location = new System.Drawing.Point(315, 3);
            this.playListButtonAbortSearch.Name = "playListButtonAbortSearch";
            this.playListButtonAbortSearch.Size = new System.Drawing.Size(21, 21);
            this.playListButtonAbortSearch.TabIndex = 24;
            this.playListButtonAbortSearch.TabStop = false;
            this.playListButtonAbortSearch.ToolTipText = "Abort search";
            this.playListButtonAbortSearch.Visible = false;
            this.playListButtonAbortSearch.Click += new System.EventHandler(this.playListButtonAbortSearch_Click);
            // 
            // playListButtonMemorylistRemovePlayed
            // 
            this.playListButtonMemorylistRemovePlayed.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistRemovePlayed.BackgroundImage")));
            this.playListButtonMemorylistRemovePlayed.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonMemorylistRemovePlayed.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistRemovePlayed.ButtonImage")));
            this.playListButtonMemorylistRemovePlayed.ButtonImageDisabled = null;
            this.playListButtonMemorylistRemovePlayed.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistRemovePlayed.ButtonImageHover")));
            this.playListButtonMemorylistRemovePlayed.Location = new System.Drawing.Point(5, 3);
            this.playListButtonMemorylistRemovePlayed.Name = "playListButtonMemorylistRemovePlayed";
            this.playListButtonMemorylistRemovePlayed.Size = new System.Drawing.Size(21, 21);
            this.playListButtonMemorylistRemovePlayed.TabIndex = 29;
            this.playListButtonMemorylistRemovePlayed.TabStop = false;
            this.playListButtonMemorylistRemovePlayed.ToolTipText = "Remove played files from memorylist";
            this.playListButtonMemorylistRemovePlayed.Click += new System.EventHandler(this.playListButtonMemorylistRemovePlayed_Click);
            // 
            // playListButtonMemorylistDoNotRemovePlayed
            // 
            this.playListButtonMemorylistDoNotRemovePlayed.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistDoNotRemovePlayed.BackgroundImage")));
            this.playListButtonMemorylistDoNotRemovePlayed.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonMemorylistDoNotRemovePlayed.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistDoNotRemovePlayed.ButtonImage")));
            this.playListButtonMemorylistDoNotRemovePlayed.ButtonImageDisabled = null;
            this.playListButtonMemorylistDoNotRemovePlayed.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonMemorylistDoNotRemovePlayed.ButtonImageHover")));
            this.playListButtonMemorylistDoNotRemovePlayed.Location = new System.Drawing.Point(5, 3);
            this.playListButtonMemorylistDoNotRemovePlayed.Name = "playListButtonMemorylistDoNotRemovePlayed";
            this.playListButtonMemorylistDoNotRemovePlayed.Size = new System.Drawing.Size(21, 21);
            this.playListButtonMemorylistDoNotRemovePlayed.TabIndex = 30;
            this.playListButtonMemorylistDoNotRemovePlayed.TabStop = false;
            this.playListButtonMemorylistDoNotRemovePlayed.ToolTipText = "Do not remove played files from memorylist";
            this.playListButtonMemorylistDoNotRemovePlayed.Visible = false;
            this.playListButtonMemorylistDoNotRemovePlayed.Click += new System.EventHandler(this.playListButtonMemorylistDoNotRemovePlayed_Click);
            // 
            // playListButtonShowHideMemoryList
            // 
            this.playListButtonShowHideMemoryList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonShowHideMemoryList.BackgroundImage")));
            this.playListButtonShowHideMemoryList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonShowHideMemoryList.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonShowHideMemoryList.ButtonImage")));
            this.playListButtonShowHideMemoryList.ButtonImageDisabled = null;
            this.playListButtonShowHideMemoryList.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonShowHideMemoryList.ButtonImageHover")));
            this.playListButtonShowHideMemoryList.Location = new System.Drawing.Point(5, 3);
            this.playListButtonShowHideMemoryList.Name = "playListButtonShowHideMemoryList";
            this.playListButtonShowHideMemoryList.Size = new System.Drawing.Size(21, 21);
            this.playListButtonShowHideMemoryList.TabIndex = 34;
            this.playListButtonShowHideMemoryList.TabStop = false;
            this.playListButtonShowHideMemoryList.ToolTipText = "Toggle memorylist visibility (Ctrl+F11)";
            this.playListButtonShowHideMemoryList.Click += new System.EventHandler(this.playListButtonShowHideMemoryList_Click);
            // 
            // playListButtonFontSizePlus
            // 
            this.playListButtonFontSizePlus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playListButtonFontSizePlus.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizePlus.BackgroundImage")));
            this.playListButtonFontSizePlus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonFontSizePlus.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizePlus.ButtonImage")));
            this.playListButtonFontSizePlus.ButtonImageDisabled = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizePlus.ButtonImageDisabled")));
            this.playListButtonFontSizePlus.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizePlus.ButtonImageHover")));
            this.playListButtonFontSizePlus.Location = new System.Drawing.Point(546, 3);
            this.playListButtonFontSizePlus.Name = "playListButtonFontSizePlus";
            this.playListButtonFontSizePlus.Size = new System.Drawing.Size(21, 21);
            this.playListButtonFontSizePlus.TabIndex = 33;
            this.playListButtonFontSizePlus.TabStop = false;
            this.playListButtonFontSizePlus.ToolTipText = "Font size: Large";
            this.playListButtonFontSizePlus.Click += new System.EventHandler(this.playListButtonFontSizePlus_Click);
            // 
            // playListButtonFontSizeNormal
            // 
            this.playListButtonFontSizeNormal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playListButtonFontSizeNormal.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeNormal.BackgroundImage")));
            this.playListButtonFontSizeNormal.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonFontSizeNormal.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeNormal.ButtonImage")));
            this.playListButtonFontSizeNormal.ButtonImageDisabled = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeNormal.ButtonImageDisabled")));
            this.playListButtonFontSizeNormal.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeNormal.ButtonImageHover")));
            this.playListButtonFontSizeNormal.Location = new System.Drawing.Point(524, 3);
            this.playListButtonFontSizeNormal.Name = "playListButtonFontSizeNormal";
            this.playListButtonFontSizeNormal.Size = new System.Drawing.Size(21, 21);
            this.playListButtonFontSizeNormal.TabIndex = 32;
            this.playListButtonFontSizeNormal.TabStop = false;
            this.playListButtonFontSizeNormal.ToolTipText = "Font size: Normal";
            this.playListButtonFontSizeNormal.Click += new System.EventHandler(this.playListButtonFontSizeNormal_Click);
            // 
            // playListButtonFontSizeMinus
            // 
            this.playListButtonFontSizeMinus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.playListButtonFontSizeMinus.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeMinus.BackgroundImage")));
            this.playListButtonFontSizeMinus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playListButtonFontSizeMinus.ButtonImage = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeMinus.ButtonImage")));
            this.playListButtonFontSizeMinus.ButtonImageDisabled = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeMinus.ButtonImageDisabled")));
            this.playListButtonFontSizeMinus.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("playListButtonFontSizeMinus.ButtonImageHover")));
            this.playListButtonFontSizeMinus.Location = new System.Drawing.Point(502, 3);
            this.playListButtonFontSizeMinus.Name = "playListButtonFontSizeMinus";
            this.playListButtonFontSizeMinus.Size = new System.Drawing.Size(21, 21);
            this.playListButtonFontSizeMinus.TabIndex = 31;
            this.playListButtonFontSizeMinus.TabStop = false;
            this.playListButtonFontSizeMinus.ToolTipText = "Font size: Small";
            this.playListButtonFontSizeMinus.Click += new System.EventHandler(this.playListButtonFontSizeMinus_Click);
            // 
            // PLFileListBox
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ContextMenu = this.contextMenu1;
            this.Controls.Add(this.splitContainer1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PLFileListBox";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.Size = new System.Drawing.Size(924, 280);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PLFileListBox_MouseMove);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
