/*
 * A WinForms user control that shows saved playlists as a strip of tab buttons above a file list
 * box, and lets the user pick, reorder, add, edit, delete, import and export them. Tabs are
 * rebuilt from SettingsBL.GetPlaylists in LoadPlayLists, and edits are written back with
 * SettingsBL.SavePlaylists, usually in the order of the buttons in tabControl1. That order and the
 * saved list are expected to match, because SwapTabs indexes both with the same numbers.
 * plFileListBox1.SelectedTab holds the current selection, and UpdateTabsSelections restyles every
 * button from it and from the brush fields set by plFileListBox1_TabColorsChanged. Mouse handlers
 * on each button share the mouseDown flag to tell a click apart from a drag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using QPlayer;
using WelsaRio.Controls;

namespace WelsaRio
{
    public class Playlist : UserControl
    {
        /// <summary>
        /// Has the same signature as SetSelectedTab, so UpdateTabsSelections can post that call
        /// with BeginInvoke when a tab button needs marshaling to its own thread.
        /// </summary>
        private delegate void SetSelectedTabDelegate(bool isSelected, TabButton tb, Font font, Color foreColor, Color backColor, Color borderColor);

        private IContainer components;
        private Panel pnlBottom;
        public PLFileListBox plFileListBox1;
        private CustomTabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Label labelPlaylistNext;
        private Label labelPlaylistPrev;
        private Label labelPlaylistNew;
        private Label labelTabMoveMark;
        private Timer timer1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem editPlaylistToolStripMenuItem;
        private ToolStripMenuItem deletePlaylistToolStripMenuItem;
        private ToolStripMenuItem myPlaylistToolStripMenuItem;
        private ToolStripMenuItem openDirectoryToExplorerToolStripMenuItem;
        private WelsaRio.Controls.PlayListButton buttonExport;
        private WelsaRio.Controls.PlayListButton buttonImport;

        /// <summary>
        /// Point size given to every tab button font created in AddPlayList.
        /// </summary>
        private float tabFontSize = 10;

        /// <summary>
        /// Current tab palette; plFileListBox1_TabColorsChanged disposes and replaces these
        /// objects, so hold only their Color values and never cache the brushes or the pen
        /// themselves.
        /// </summary>
        private SolidBrush brushBgColor = new SolidBrush(Color.White);
        private SolidBrush brushForeColor = new SolidBrush(Color.Black);
        private SolidBrush brushSecondaryBgColor = new SolidBrush(Color.Black);
        private SolidBrush brushSecondaryForeColor = new SolidBrush(Color.White);
        private Pen separatorLinePen = new Pen(Color.FromArgb(34, 34, 34));
        /// <summary>
        /// Border colors passed to SetSelectedTab for the selected and unselected tab;
        /// Playlist_Load overwrites both through plFileListBox1_TabColorsChanged.
        /// </summary>
        private Color selectedBorderColor = Color.Black;
        private Color unselectedBorderColor = Color.Black;

        /// <summary>
        /// Set by a left-button press on a tab and cleared once a drag starts, the press ends or a
        /// drag leaves, so btn_MouseUp selects the tab only when no drag started in between.
        /// </summary>
        private bool mouseDown = false;
        /// <summary>
        /// Time of the last left press; btn_MouseMove waits 200 ms after it before starting a drag.
        /// </summary>
        private DateTime mouseDownTime = DateTime.Now;

        /// <summary>
        /// Set by the arrow MouseDown handlers and read on every timer1 tick to choose the scroll
        /// direction.
        /// </summary>
        private bool direction; // false=left, true=right

        /// <summary>
        /// Builds the child controls and wires the file list box to the tab strip before any
        /// handler can fire.
        /// </summary>
        public Playlist()
        {
            InitializeComponent();
            // The list box gets the tab control so it can work with the same tab buttons this
            // control creates.
            plFileListBox1.Tabs = tabControl1;
            plFileListBox1.TabColorsChanged += new PLFileListBox.TabColorsChangedHandler(plFileListBox1_TabColorsChanged);
            plFileListBox1.SelectedTabChanged += new PLFileListBox.SelectedTabChangedHandler(plFileListBox1_SelectedTabChanged);
            // Any settings change rebuilds the whole tab strip through LoadPlayLists.
            plFileListBox1.SettingsChanged += new PLFileListBox.SettingsChangedHandler(LoadPlayLists);
        }

        /// <summary>
        /// Lays out import and export buttons at the left, the tab strip from x 46, the previous,
        /// new and next labels at the top right, and the list box below from y 24; timer1 starts
        /// with a 500 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Playlist));
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.labelTabMoveMark = new System.Windows.Forms.Label();
            this.labelPlaylistNew = new System.Windows.Forms.Label();
            this.labelPlaylistNext = new System.Windows.Forms.Label();
            this.labelPlaylistPrev = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.myPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDirectoryToExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonExport = new WelsaRio.Controls.PlayListButton();
            this.buttonImport = new WelsaRio.Controls.PlayListButton();
            this.plFileListBox1 = new PLFileListBox();
            this.tabControl1 = new CustomTabControl();
            this.pnlBottom.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBottom.BackColor = System.Drawing.Color.Black;
            this.pnlBottom.Controls.Add(this.buttonExport);
            this.pnlBottom.Controls.Add(this.buttonImport);
            this.pnlBottom.Controls.Add(this.labelTabMoveMark);
            this.pnlBottom.Controls.Add(this.labelPlaylistNew);
            this.pnlBottom.Controls.Add(this.labelPlaylistNext);
            this.pnlBottom.Controls.Add(this.labelPlaylistPrev);
            this.pnlBottom.Controls.Add(this.plFileListBox1);
            this.pnlBottom.Controls.Add(this.tabControl1);
            this.pnlBottom.Location = new System.Drawing.Point(0, 0);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(568, 374);
            this.pnlBottom.TabIndex = 1;
            this.pnlBottom.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlBottom_Paint);
            // 
            // labelTabMoveMark
            // 
            this.labelTabMoveMark.ForeColor = System.Drawing.Color.White;
            this.labelTabMoveMark.Image = ((System.Drawing.Image)(resources.GetObject("labelTabMoveMark.Image")));
            this.labelTabMoveMark.Location = new System.Drawing.Point(288, 1);
            this.labelTabMoveMark.Name = "labelTabMoveMark";
            this.labelTabMoveMark.Size = new System.Drawing.Size(5, 3);
            this.labelTabMoveMark.TabIndex = 16;
            this.labelTabMoveMark.Visible = false;
            // 
            // labelPlaylistNew
            // 
            this.labelPlaylistNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPlaylistNew.BackColor = System.Drawing.Color.Transparent;
            this.labelPlaylistNew.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelPlaylistNew.ForeColor = System.Drawing.Color.White;
            this.labelPlaylistNew.Image = ((System.Drawing.Image)(resources.GetObject("labelPlaylistNew.Image")));
            this.labelPlaylistNew.Location = new System.Drawing.Point(534, 3);
            this.labelPlaylistNew.Name = "labelPlaylistNew";
            this.labelPlaylistNew.Size = new System.Drawing.Size(16, 16);
            this.labelPlaylistNew.TabIndex = 15;
            this.labelPlaylistNew.MouseLeave += new System.EventHandler(this.labelPlaylistNew_MouseLeave);
            this.labelPlaylistNew.Click += new System.EventHandler(this.labelPlaylistNew_Click);
            this.labelPlaylistNew.MouseEnter += new System.EventHandler(this.labelPlaylistNew_MouseEnter);
            // 
            // labelPlaylistNext
            // 
            this.labelPlaylistNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPlaylistNext.BackColor = System.Drawing.Color.Transparent;
            this.labelPlaylistNext.ForeColor = System.Drawing.Color.White;
            this.labelPlaylistNext.Image = ((System.Drawing.Image)(resources.GetObject("labelPlaylistNext.Image")));
            this.labelPlaylistNext.Location = new System.Drawing.Point(550, 3);
            this.labelPlaylistNext.Name = "labelPlaylistNext";
            this.labelPlaylistNext.Size = new System.Drawing.Size(16, 16);
            this.labelPlaylistNext.TabIndex = 14;
            this.labelPlaylistNext.MouseLeave += new System.EventHandler(this.labelPlaylistNext_MouseLeave);
            this.labelPlaylistNext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelPlaylistNext_MouseDown);
            this.labelPlaylistNext.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelPlaylistNext_MouseUp);
            this.labelPlaylistNext.MouseEnter += new System.EventHandler(this.labelPlaylistNext_MouseEnter);
            // 
            // labelPlaylistPrev
            // 
            this.labelPlaylistPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPlaylistPrev.BackColor = System.Drawing.Color.Transparent;
            this.labelPlaylistPrev.ForeColor = System.Drawing.Color.White;
            this.labelPlaylistPrev.Image = ((System.Drawing.Image)(resources.GetObject("labelPlaylistPrev.Image")));
            this.labelPlaylistPrev.Location = new System.Drawing.Point(518, 3);
            this.labelPlaylistPrev.Name = "labelPlaylistPrev";
            this.labelPlaylistPrev.Size = new System.Drawing.Size(16, 16);
            this.labelPlaylistPrev.TabIndex = 13;
            this.labelPlaylistPrev.MouseLeave += new System.EventHandler(this.labelPlaylistPrev_MouseLeave);
            this.labelPlaylistPrev.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelPlaylistPrev_MouseDown);
            this.labelPlaylistPrev.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelPlaylistPrev_MouseUp);
            this.labelPlaylistPrev.MouseEnter += new System.EventHandler(this.labelPlaylistPrev_MouseEnter);
            // 
            // tabPage1
            // 
            this.tabPage1.Location = new System.Drawing.Point(4, 26);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(560, 0);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 26);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(560, 0);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myPlaylistToolStripMenuItem,
            this.openDirectoryToExplorerToolStripMenuItem,
            this.editPlaylistToolStripMenuItem,
            this.deletePlaylistToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(217, 92);
            // 
            // myPlaylistToolStripMenuItem
            // 
            this.myPlaylistToolStripMenuItem.Enabled = false;
            this.myPlaylistToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myPlaylistToolStripMenuItem.Name = "myPlaylistToolStripMenuItem";
            this.myPlaylistToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.myPlaylistToolStripMenuItem.Text = "My Playlist";
            // 
            // openDirectoryToExplorerToolStripMenuItem
            // 
            this.openDirectoryToExplorerToolStripMenuItem.Name = "openDirectoryToExplorerToolStripMenuItem";
            this.openDirectoryToExplorerToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.openDirectoryToExplorerToolStripMenuItem.Text = "Open Directory To Explorer";
            this.openDirectoryToExplorerToolStripMenuItem.Click += new System.EventHandler(this.openDirectoryToExplorerToolStripMenuItem_Click);
            // 
            // editPlaylistToolStripMenuItem
            // 
            this.editPlaylistToolStripMenuItem.Name = "editPlaylistToolStripMenuItem";
            this.editPlaylistToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.editPlaylistToolStripMenuItem.Text = "Edit";
            this.editPlaylistToolStripMenuItem.Click += new System.EventHandler(this.editPlaylistToolStripMenuItem_Click);
            // 
            // deletePlaylistToolStripMenuItem
            // 
            this.deletePlaylistToolStripMenuItem.Name = "deletePlaylistToolStripMenuItem";
            this.deletePlaylistToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.deletePlaylistToolStripMenuItem.Text = "Delete";
            this.deletePlaylistToolStripMenuItem.Click += new System.EventHandler(this.deletePlaylistToolStripMenuItem_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.AllowDrop = true;
            this.buttonExport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonExport.BackgroundImage")));
            this.buttonExport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonExport.ButtonImage = ((System.Drawing.Image)(resources.GetObject("buttonExport.ButtonImage")));
            this.buttonExport.ButtonImageDisabled = null;
            this.buttonExport.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("buttonExport.ButtonImageHover")));
            this.buttonExport.Location = new System.Drawing.Point(24, 5);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(17, 14);
            this.buttonExport.TabIndex = 20;
            this.buttonExport.TabStop = false;
            this.buttonExport.ToolTipText = "Export all playlists (tabs)";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.AllowDrop = true;
            this.buttonImport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonImport.BackgroundImage")));
            this.buttonImport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonImport.ButtonImage = ((System.Drawing.Image)(resources.GetObject("buttonImport.ButtonImage")));
            this.buttonImport.ButtonImageDisabled = null;
            this.buttonImport.ButtonImageHover = ((System.Drawing.Image)(resources.GetObject("buttonImport.ButtonImageHover")));
            this.buttonImport.Location = new System.Drawing.Point(4, 5);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(17, 14);
            this.buttonImport.TabIndex = 19;
            this.buttonImport.TabStop = false;
            this.buttonImport.ToolTipText = "Import all playlists (tabs)";
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // plFileListBox1
            // 
            this.plFileListBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plFileListBox1.BackColor = System.Drawing.Color.Transparent;
            this.plFileListBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.plFileListBox1.Location = new System.Drawing.Point(0, 24);
            this.plFileListBox1.Margin = new System.Windows.Forms.Padding(0);
            this.plFileListBox1.Name = "plFileListBox1";
            this.plFileListBox1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.plFileListBox1.Size = new System.Drawing.Size(568, 350);
            this.plFileListBox1.TabIndex = 9;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(46, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(469, 20);
            this.tabControl1.TabIndex = 12;
            // 
            // Playlist
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.pnlBottom);
            this.DoubleBuffered = true;
            this.Name = "Playlist";
            this.Size = new System.Drawing.Size(568, 374);
            this.Load += new System.EventHandler(this.Playlist_Load);
            this.pnlBottom.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs once the control loads: builds the tabs, then applies the default palette through
        /// the same handler that later color changes use.
        /// </summary>
        private void Playlist_Load(object sender, EventArgs e)
        {
            // Subscribed here rather than in the constructor, so the arrow labels only react once
            // the control has loaded.
            tabControl1.TabCanGoChanged += new CustomTabControl.TabCanGoChangedHandler(tabControl1_TabCanGoChanged);
            LoadPlayLists();
            // Each index is passed as it stands to SettingsBL.GetDefaultColor; the values go to
            // the color handler in its own parameter order, which is not the order they are read
            // in.
            Color bgColor = SettingsBL.GetDefaultColor(1);
            Color secondaryBgColor = SettingsBL.GetDefaultColor(2);
            Color separatorLineColor = SettingsBL.GetDefaultColor(3);
            Color foreColor = SettingsBL.GetDefaultColor(4);
            Color secondaryForeColor = SettingsBL.GetDefaultColor(5);
            Color selectedBorderColor = SettingsBL.GetDefaultColor(8);
            Color unselectedBorderColor = SettingsBL.GetDefaultColor(9);
            plFileListBox1_TabColorsChanged(bgColor, foreColor, secondaryBgColor, secondaryForeColor, separatorLineColor, selectedBorderColor, unselectedBorderColor);
        }

        /// <summary>
        /// Sets only the bottom padding of the list box, in pixels, and leaves the other three
        /// sides at zero.
        /// </summary>
        public void SetFooterMargin(int h)
        {
            plFileListBox1.Padding = new Padding(0, 0, 0, h);
        }

        /// <summary>
        /// Rebuilds every tab button from the stored playlists and then chooses which one is
        /// selected, keeping the current selection and scroll position when its folder still
        /// exists.
        /// </summary>
        public void LoadPlayLists()
        {
            // Captured before ClearItems, because the rebuild replaces every button and the new
            // one for the same folder has to be found by folder.
            TabButton selectedTabButton = plFileListBox1.SelectedTab;
            int topIndex = tabControl1.GetTopIndex();
            // No selected tab means this is the first build, so the last folder, index and scroll
            // position saved in application settings are restored.
            bool isFirstLoad = plFileListBox1.SelectedTab == null;
            string selectTabFolder = "";
            if (isFirstLoad)
            {
                selectTabFolder = WelsaRio.Properties.Settings.Default["LastPlaylistFolder"] != null ? WelsaRio.Properties.Settings.Default.LastPlaylistFolder : "";
            }

            // All old buttons are dropped here; the selected button read above is no longer in the
            // strip after this line.
            tabControl1.ClearItems();

            bool selectApplied = false;
            string firstFolder = string.Empty;
            List<PlaylistData> playlists = SettingsBL.GetPlaylists();
            foreach (PlaylistData item in playlists)
            {
                if (firstFolder == string.Empty)
                {
                    firstFolder = item.Folder;
                }

                AddPlayList(item);

                // AddPlayList stores this same PlaylistData object on the button, so the saved
                // indices set below also reach the new tab.
                if (item.FolderEquals(selectTabFolder))
                {
                    // A missing setting falls back to 0, which means the first item.
                    item.LastSelectedIndex = WelsaRio.Properties.Settings.Default["LastPlaylistIndex"] != null ? WelsaRio.Properties.Settings.Default.LastPlaylistIndex : 0;
                    item.LastFirstVisibleIndex = WelsaRio.Properties.Settings.Default["LastPlaylistFirstIndex"] != null ? WelsaRio.Properties.Settings.Default.LastPlaylistFirstIndex : 0;
                    selectApplied = true;
                }
            }

            // Reached when nothing was selected or the selected folder is gone, for example after
            // it was deleted from settings; the saved folder wins if it matched a playlist,
            // otherwise the first playlist is loaded, and with no playlists nothing is loaded.
            if (selectedTabButton == null || GetTabButtonByFolder(selectedTabButton.playlistData.Folder) == null)
            {
                if (selectTabFolder != string.Empty && selectApplied != false)
                {
                    plFileListBox1.LoadPlaylistByFolder(selectTabFolder, false);
                }
                else if (firstFolder != string.Empty)
                {
                    plFileListBox1.LoadPlaylistByFolder(firstFolder, false);
                }

                //restore playlist scroll position
                if (isFirstLoad)
                {
                    // Only a positive saved top index is applied; 0 leaves the strip at its start.
                    int lastPlaylistTopIndex = WelsaRio.Properties.Settings.Default["LastPlaylistTopIndex"] != null ? WelsaRio.Properties.Settings.Default.LastPlaylistTopIndex : 0;
                    if (lastPlaylistTopIndex > 0)
                    {
                        tabControl1.TrySetTopIndex(lastPlaylistTopIndex);
                    }
                }
            }
            else
            {
                // Reselects the rebuilt button for the same folder and scrolls the strip back to
                // where it was before the rebuild.
                plFileListBox1.SelectedTab = GetTabButtonByFolder(selectedTabButton.playlistData.Folder);
                tabControl1.TrySetTopIndex(topIndex);
            }

            // Restyles every new button, since AddPlayList gives each one the unselected colors.
            UpdateTabsSelections();
        }

        /// <summary>
        /// A drag that leaves a tab hides the insertion mark and ends the pending press, so the
        /// later MouseUp does not select the tab.
        /// </summary>
        private void btn_DragLeave(object sender, EventArgs e)
        {
            labelTabMoveMark.Visible = false;
            labelTabMoveMark.Update();
            mouseDown = false;
        }

        /// <summary>
        /// When mouse left tabbutton, hide moving mark
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Leave(object sender, EventArgs e)
        {
            if (labelTabMoveMark.Visible)
            {
                labelTabMoveMark.Visible = false;
            }
        }

        /// <summary>
        /// A right click opens the context menu for this button and remembers the button for the
        /// menu handlers; a left or other press only arms click or drag detection.
        /// </summary>
        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The menu handlers read this field later, so it must be set before the menu is
                // shown.
                contextMenuSelectedButton = ((TabButton)sender);
                if (contextMenuSelectedButton == null || contextMenuSelectedButton.playlistData == null)
                {
                    return;
                }
                myPlaylistToolStripMenuItem.Text = "Playlist: " + contextMenuSelectedButton.playlistData.Name;

                contextMenuStrip1.Show((TabButton)sender, e.Location);
                return;
            }

            // Records when the press started so btn_MouseMove can tell a click with a small wobble
            // from a drag.
            mouseDownTime = DateTime.Now;

            mouseDown = true;
        }

        /// <summary>
        /// Starts a drag of the tab button itself once the button has been held for at least 200 ms
        /// while moving; for example, a move 150 ms after the press returns early and a move at 250
        /// ms starts the drag.
        /// </summary>
        private void btn_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                if (mouseDownTime.AddMilliseconds(200) > DateTime.Now)
                {
                    return;
                }
                // DoDragDrop blocks until the drop ends, so clearing mouseDown afterwards keeps
                // the release from also selecting the tab.
                this.DoDragDrop((TabButton)sender, DragDropEffects.All);
                mouseDown = false;
            }
        }

        /// <summary>
        /// Hides the insertion mark on every release, and selects the tab only when the press never
        /// turned into a drag.
        /// </summary>
        private void btn_MouseUp(object sender, MouseEventArgs e)
        {
            labelTabMoveMark.Visible = false;
            labelTabMoveMark.Update();

            if (mouseDown)
            {
                mouseDown = false;

                SelectButton(sender as TabButton);
            }
        }

        /// <summary>
        /// Puts the insertion mark one pixel left of the hovered tab, in pnlBottom coordinates, by
        /// adding the strip's own left offset.
        /// </summary>
        private void btn_TabMoving(TabButton tb1, TabButton tb2)
        {
            labelTabMoveMark.Left = tabControl1.Left + tb2.Left - 1;
            labelTabMoveMark.Visible = true;
        }

        /// <summary>
        /// Moves the dragged tab to the drop target's position with a chain of adjacent swaps, each
        /// of which also saves settings.
        /// </summary>
        private void btn_TabMoved(TabButton tb1, TabButton tb2)
        {
            labelTabMoveMark.Visible = false;
            labelTabMoveMark.Update();

            // Both buttons must still belong to the strip; otherwise nothing is moved.
            if (tabControl1.Controls.Contains(tb1) && tabControl1.Controls.Contains(tb2))
            {
                int indexFrom = tabControl1.Controls.IndexOf(tb1);
                int indexTo = tabControl1.Controls.IndexOf(tb2);

                // Moving right bubbles the dragged tab forward; for example, from index 1 to 3 the
                // swaps are (2,1) then (3,2), so the tab ends at 3 and the tabs in between shift
                // left by one.
                if (indexFrom < indexTo)
                {
                    for (int i = indexFrom; i < indexTo; i++)
                    {
                        SwapTabs(i + 1, i);
                    }
                }
                else if (indexFrom > indexTo)
                {
                    // Moving left bubbles it backward; for example, from 3 to 1 the loop runs i =
                    // 2 then 1, swapping (3,2) and (2,1), so the tab ends at 1 and the tabs
                    // between shift right.
                    for (int i = indexFrom - 1; i > indexTo - 1; i--)
                    {
                        SwapTabs(i + 1, i);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps two playlists by exchanging their field values in a freshly loaded settings list,
        /// then points the two buttons at those entries and saves; both indices must be valid in
        /// the saved list and in tabControl1.Controls.
        /// </summary>
        private void SwapTabs(int indexFrom, int indexTo)
        {
            // The list is reloaded on every swap, so each swap in a chain sees the result the
            // previous one saved.
            List<PlaylistData> playlists = SettingsBL.GetPlaylists();
            string tmpName = playlists[indexFrom].Name;
            string tmpFolder = playlists[indexFrom].Folder;
            string[] tmpFileTypes = playlists[indexFrom].FileTypes;
            PlaylistData.BROWSEMETHOD tmpBrowseMethod = playlists[indexFrom].BrowseMethod;
            int tmpLastFirstVisibleIndex = playlists[indexFrom].LastFirstVisibleIndex;
            int tmpLastSelectedIndex = playlists[indexFrom].LastSelectedIndex;
            bool tmpAllowSearch = playlists[indexFrom].AllowSearch;

            // Every field listed is exchanged one by one; a field added to PlaylistData later and
            // not listed here would stay with its old position instead of moving with the tab.
            playlists[indexFrom].Name = playlists[indexTo].Name;
            playlists[indexFrom].Folder = playlists[indexTo].Folder;
            playlists[indexFrom].FileTypes = playlists[indexTo].FileTypes;
            playlists[indexFrom].BrowseMethod = playlists[indexTo].BrowseMethod;
            playlists[indexFrom].LastFirstVisibleIndex = playlists[indexTo].LastFirstVisibleIndex;
            playlists[indexFrom].LastSelectedIndex = playlists[indexTo].LastSelectedIndex;
            playlists[indexFrom].AllowSearch = playlists[indexTo].AllowSearch;

            playlists[indexTo].Name = tmpName;
            playlists[indexTo].Folder = tmpFolder;
            playlists[indexTo].FileTypes = tmpFileTypes;
            playlists[indexTo].BrowseMethod = tmpBrowseMethod;
            playlists[indexTo].LastFirstVisibleIndex = tmpLastFirstVisibleIndex;
            playlists[indexTo].LastSelectedIndex = tmpLastSelectedIndex;
            playlists[indexTo].AllowSearch = tmpAllowSearch;

            // Text and Tag both get the swapped name, matching how AddPlayList fills them.
            tabControl1.Controls[indexFrom].Tag = tabControl1.Controls[indexFrom].Text = playlists[indexFrom].Name;
            tabControl1.Controls[indexTo].Tag = tabControl1.Controls[indexTo].Text = playlists[indexTo].Name;
            ((TabButton)tabControl1.Controls[indexFrom]).playlistData = playlists[indexFrom];
            ((TabButton)tabControl1.Controls[indexTo]).playlistData = playlists[indexTo];

            using (Graphics g = this.CreateGraphics())
            {
                // Widths are re-measured because the two names differ in length: measured text
                // width plus 25 pixels.
                tabControl1.Controls[indexFrom].Width = (int)g.MeasureString(tabControl1.Controls[indexFrom].Text, tabControl1.Controls[indexFrom].Font).Width + 25;
                tabControl1.Controls[indexTo].Width = (int)g.MeasureString(tabControl1.Controls[indexTo].Text, tabControl1.Controls[indexTo].Font).Width + 25;
            }

            tabControl1.Controls[indexFrom].Refresh();
            tabControl1.Controls[indexTo].Refresh();

            // Saves the new order, repositions the buttons and restyles the selection; the status
            // icons are hidden afterwards, once the reflow has run.
            SaveAndReloadPlaylists(playlists);
            ((TabButton)tabControl1.Controls[indexFrom]).HideNotExistsImage();
            ((TabButton)tabControl1.Controls[indexTo]).HideNotExistsImage();
            ((TabButton)tabControl1.Controls[indexFrom]).HideRefreshImage();
            ((TabButton)tabControl1.Controls[indexTo]).HideRefreshImage();
        }

        //drag & drop support ---------------------

        private void btn_DragDropDirectory(string[] files, TabButton tb)
        {
            // Handles folders dropped onto a tab: each path that is an existing directory becomes
            // a new playlist tab, and files or missing paths are skipped.
            labelTabMoveMark.Visible = false;
            labelTabMoveMark.Update();

            // Layout is suspended and resumed around each directory, and the finally block resumes
            // it even if creating the tab throws.
            foreach (string directory in files)
            {
                if (System.IO.Directory.Exists(directory))
                {
                    this.SuspendLayout();
                    try
                    {
                        PlaylistData pd = new PlaylistData();
                        // Adds a trailing backslash only when one is missing, so "C:\Music" and
                        // "C:\Music\" both store "C:\Music\".
                        pd.Folder = directory.EndsWith("\\") ? directory : directory + "\\";

                        pd.FileTypes = new string[] { "*.mp3" };
                        pd.Name = Common.GetPlaylistNameFromDirectory(directory);
                        pd.BrowseMethod = PlaylistData.BROWSEMETHOD.ListBox;

                        PlaylistFileTypeFinderThread fileTypeFinder = new PlaylistFileTypeFinderThread();
                        // Replaces the "*.mp3" default set just above with the file types found in
                        // the folder.
                        pd.FileTypes = fileTypeFinder.GetAsyncFileTypes(pd.Folder, true);

                        TabButton item = AddPlayList(pd);
                        item.Refresh();
                    }
                    finally
                    {
                        this.ResumeLayout();
                    }
                }
            }

            //save tab-based playlists only
            SavePlaylistsFromTabs();
            // Saves from the tab order rather than from settings, so the new tabs are stored in
            // the order they appear.
            tabControl1.UpdateControlPositions();
            UpdateTabsSelections();

            plFileListBox1.listBoxPlaylist.Focus();
        }

        //drag & drop support end -----------------

        private TabButton AddPlayList(PlaylistData playlist)
        {
            // Creates a tab button for one playlist, attaches it to this playlist object, wires
            // all mouse and drag events to this control and appends it to the strip; it does not
            // save settings.
            TabButton btn = new TabButton();
            btn.Text = playlist.Name;
            btn.Tag = playlist.Name;
            btn.Font = new Font(btn.Font.FontFamily, tabFontSize, FontStyle.Regular);

            using (Graphics g = this.CreateGraphics())
            {
                // Width is the measured name width plus 28 pixels.
                btn.Width = (int)g.MeasureString(playlist.Name, btn.Font).Width + 28;
            }

            // Every button shares the same handlers, which find the button through their sender or
            // parameters.
            btn.MouseDown += new MouseEventHandler(btn_MouseDown);
            btn.MouseMove += new MouseEventHandler(btn_MouseMove);
            btn.MouseUp += new MouseEventHandler(btn_MouseUp);
            btn.DragLeave += new EventHandler(btn_DragLeave);
            btn.TabMoving += new TabButton.TabMovingHandler(btn_TabMoving);
            btn.TabMoved += new TabButton.TabMovedHandler(btn_TabMoved);
            btn.Leave += new EventHandler(btn_Leave);
            btn.DragDropDirectory += new TabButton.DragDropDirectoryHandler(btn_DragDropDirectory);

            btn.ForeColor = brushForeColor.Color;
            btn.BackColor = brushSecondaryBgColor.Color;

            // The button keeps a reference to the same PlaylistData object, not a copy, so changes
            // to it show up on the tab.
            btn.playlistData = playlist;
            tabControl1.AddItem(btn);
            return btn;
        }

        /// <summary>
        /// Loads the clicked tab's playlist and remembers its folder as the one to reopen on the
        /// next first load.
        /// </summary>
        private void SelectButton(TabButton btn)
        {
            // A button already removed from the strip is not loaded, but the tabs are still
            // restyled and the list box still gets focus.
            if (tabControl1.Controls.Contains(btn))
            {
                plFileListBox1.LoadPlaylistByTabButton(btn, false, true);

                if (btn.playlistData != null)
                    WelsaRio.Properties.Settings.Default.LastPlaylistFolder = btn.playlistData.Folder;
            }
            UpdateTabsSelections();
            plFileListBox1.listBoxPlaylist.Focus();
        }

        /// <summary>
        /// Rebuilds the stored playlist list purely from the current buttons, so tab order,
        /// additions and removals all reach settings in one save.
        /// </summary>
        private void SavePlaylistsFromTabs()
        {
            List<PlaylistData> playlists = new List<PlaylistData>();
            foreach (TabButton btn in tabControl1.Controls)
            {
                playlists.Add(btn.playlistData);
            }
            SettingsBL.SavePlaylists(playlists);
        }

        /// <summary>
        /// Returns the first button whose playlist matches the folder through FolderEquals, or null
        /// when no tab matches.
        /// </summary>
        private TabButton GetTabButtonByFolder(string folder)
        {
            foreach (TabButton btn in tabControl1.Controls)
            {
                if (btn.playlistData.FolderEquals(folder))
                {
                    return btn;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared tail of SwapTabs: save, reflow the strip, restyle and return focus to the list.
        /// </summary>
        private void SaveAndReloadPlaylists(List<PlaylistData> playlists)
        {
            SettingsBL.SavePlaylists(playlists);
            tabControl1.UpdateControlPositions();
            UpdateTabsSelections();
            plFileListBox1.listBoxPlaylist.Focus();
        }

        /// <summary>
        /// Styles every tab as selected or unselected by comparing it with
        /// plFileListBox1.SelectedTab, and posts the call with BeginInvoke when the button needs
        /// marshaling to its own thread.
        /// </summary>
        private void UpdateTabsSelections()
        {
            foreach (TabButton tb in tabControl1.Controls)
            {
                // Reference comparison, so only the exact button object held by the list box
                // counts as selected.
                if (tb == plFileListBox1.SelectedTab)
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new SetSelectedTabDelegate(SetSelectedTab), new object[] { true, tb,
                            new Font(tb.Font.FontFamily, tb.Font.Size, FontStyle.Bold), brushForeColor.Color, brushBgColor.Color, selectedBorderColor });
                    }
                    else
                    {
                        SetSelectedTab(true, tb, new Font(tb.Font.FontFamily, tb.Font.Size, FontStyle.Regular),
                        brushForeColor.Color, brushBgColor.Color, selectedBorderColor);
                    }
                }
                else
                {
                    if (tb.InvokeRequired)
                    {
                        tb.BeginInvoke(new SetSelectedTabDelegate(SetSelectedTab), new object[] { false, tb,
                            new Font(tb.Font.FontFamily, tb.Font.Size, FontStyle.Bold), brushSecondaryForeColor.Color,
                            brushSecondaryBgColor.Color, unselectedBorderColor });
                    }
                    else
                    {
                        SetSelectedTab(false, tb, new Font(tb.Font.FontFamily, tb.Font.Size, FontStyle.Regular),
                                        brushSecondaryForeColor.Color, brushSecondaryBgColor.Color, unselectedBorderColor);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one tab's style; the selected tab is 20 px tall at top 0 and others are 18 px at
        /// top 2, so all bottoms line up at 20 and the selected tab stands 2 px higher.
        /// </summary>
        private void SetSelectedTab(bool isSelected, TabButton tb, Font font, Color foreColor, Color backColor, Color borderColor)
        {
            tb.Height = (isSelected ? 20 : 18);
            tb.Top = (isSelected ? 0 : 2);
            // A font equal to the current one is disposed and not assigned, so a new Font built on
            // every restyle does not pile up.
            if (tb.Font.Equals(font))
                font.Dispose();
            else
                tb.Font = font;
            tb.ForeColor = foreColor;
            tb.BackColor = backColor;
            tb.BorderColor = borderColor;
        }


        /// <summary>
        /// When playlist selection changed
        /// </summary>
        /// <param name="tb"></param>
        void plFileListBox1_SelectedTabChanged(TabButton tb)
        {
            tabControl1.UpdateControlPositions();
            UpdateTabsSelections();
        }

        /// <summary>
        /// Swaps in a new palette for the tabs and the separator lines, then restyles every tab and
        /// repaints the panel so the new colors show at once.
        /// </summary>
        void plFileListBox1_TabColorsChanged(Color bgColor, Color foreColor, Color secondaryBgColor, Color secondaryForeColor, Color separatorLineColor, Color selectedBorderColor, Color unselectedBorderColor)
        {
            // The old brushes and pen are disposed before the fields are replaced, so each color
            // change leaves no GDI objects behind.
            brushBgColor.Dispose();
            brushForeColor.Dispose();
            brushSecondaryBgColor.Dispose();
            brushSecondaryForeColor.Dispose();
            separatorLinePen.Dispose();
            brushBgColor = new SolidBrush(bgColor);
            brushForeColor = new SolidBrush(foreColor);
            brushSecondaryBgColor = new SolidBrush(secondaryBgColor);
            brushSecondaryForeColor = new SolidBrush(secondaryForeColor);
            separatorLinePen = new Pen(separatorLineColor);
            this.selectedBorderColor = selectedBorderColor;
            this.unselectedBorderColor = unselectedBorderColor;
            // The tab control gets only the foreground color; the other colors reach the buttons
            // through UpdateTabsSelections.
            tabControl1.SetTabButtonCustomColors(foreColor);
            UpdateTabsSelections();
            pnlBottom.Refresh();
        }

        /// <summary>
        /// Draws two horizontal separators across the panel: one pixel above the list box, and one
        /// at the list bottom minus its bottom margin minus 6 pixels.
        /// </summary>
        private void pnlBottom_Paint(object sender, PaintEventArgs e)
        {
            // Each line is drawn first solid in the background color and then dotted with the
            // separator pen, so the gaps between dots show the background color.
            Pen p1 = new Pen(brushBgColor.Color);
            separatorLinePen.DashStyle = DashStyle.Dot;
            e.Graphics.DrawLine(p1, 0, plFileListBox1.Top - 1, pnlBottom.ClientRectangle.Width, plFileListBox1.Top - 1); //above playlist
            e.Graphics.DrawLine(separatorLinePen, 0, plFileListBox1.Top - 1, pnlBottom.ClientRectangle.Width, plFileListBox1.Top - 1);

            //below playlist above add,remove buttons
            int y = plFileListBox1.Bottom - plFileListBox1.GetPlaylistBottomMargin() - 6;
            e.Graphics.DrawLine(p1, 0, y, pnlBottom.ClientRectangle.Width, y); 
            e.Graphics.DrawLine(separatorLinePen, 0, y, pnlBottom.ClientRectangle.Width, y); 
            p1.Dispose();
        }

        /// <summary>
        /// Repeats the scroll while an arrow is held; after the first 500 ms tick the interval
        /// drops to 150 ms, so holding for 1 second gives the initial step plus ticks at about 500,
        /// 650, 800 and 950 ms.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (direction)
            {
                tabControl1.NextItem();
            }
            else
            {
                tabControl1.PrevItem();
            }

            timer1.Interval = 150;
        }

        /// <summary>
        /// Hides an arrow when the strip cannot scroll further that way, which also stops its hover
        /// image from being set.
        /// </summary>
        private void tabControl1_TabCanGoChanged(bool canGoPrev, bool canGoNext)
        {
            labelPlaylistPrev.Visible = canGoPrev;
            labelPlaylistNext.Visible = canGoNext;
        }

        //context menu start
        TabButton contextMenuSelectedButton;

        /// <summary>
        /// Opens the right-clicked playlist's folder in Windows Explorer, or shows a message when
        /// the folder no longer exists.
        /// </summary>
        private void openDirectoryToExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (System.IO.Directory.Exists(contextMenuSelectedButton.playlistData.Folder))
            {
                // The path is wrapped in double quotes so a folder with spaces reaches Explorer as
                // one argument.
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("explorer.exe", "\"" + contextMenuSelectedButton.playlistData.Folder + "\"");
                System.Diagnostics.Process.Start(start);
            }
            else
            {
                MessageBox.Show(String.Format("Cannot find directory '{0}'.", contextMenuSelectedButton.playlistData.Folder), "QPlayer");
            }
        }

        /// <summary>
        /// Edits the right-clicked playlist in a dialog, then updates its tab and saves; the file
        /// list is reloaded only when the change affects which files are listed.
        /// </summary>
        private void editPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextMenuSelectedButton == null)
            {
                return;
            }
            // Old values are captured before the dialog so they can be compared afterwards; file
            // types are joined with ';' to compare them as one string.
            string oldFolder = contextMenuSelectedButton.playlistData.Folder;
            string oldFileTypes = String.Join(";", contextMenuSelectedButton.playlistData.FileTypes);
            PlaylistData.BROWSEMETHOD oldBrowseMethod = contextMenuSelectedButton.playlistData.BrowseMethod;

            frmPlaylistEdit editform = new frmPlaylistEdit();
            editform.Data = contextMenuSelectedButton.playlistData;
            if (editform.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                contextMenuSelectedButton.Text = editform.Data.Name;
                contextMenuSelectedButton.Tag = editform.Data.Name;

                using (Graphics g = this.CreateGraphics())
                {
                    // A new name changes the tab width: measured text plus 25 pixels.
                    contextMenuSelectedButton.Width = (int)g.MeasureString(contextMenuSelectedButton.Text, contextMenuSelectedButton.Font).Width + 25;
                }

                contextMenuSelectedButton.Refresh();
                SavePlaylistsFromTabs();
                tabControl1.UpdateControlPositions();
                UpdateTabsSelections();
                // A rename alone does not reload the list; a different folder, a different
                // file-type string (case is ignored, so "*.MP3" equals "*.mp3") or a different
                // browse method does.
                if (!contextMenuSelectedButton.playlistData.FolderEquals(oldFolder) || 
                    !oldFileTypes.Equals(String.Join(";", contextMenuSelectedButton.playlistData.FileTypes), StringComparison.InvariantCultureIgnoreCase) ||
                    oldBrowseMethod != contextMenuSelectedButton.playlistData.BrowseMethod)
                {
                    plFileListBox1.LoadPlaylistByFolder(contextMenuSelectedButton.playlistData.Folder, true);
                }

                plFileListBox1.listBoxPlaylist.Focus();
            }
            else
            {
                plFileListBox1.listBoxPlaylist.Focus();
            }
        }

        /// <summary>
        /// Removes the right-clicked playlist's tab and saves the remaining tabs as the playlist
        /// list.
        /// </summary>
        private void deletePlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextMenuSelectedButton == null)
            {
                return;
            }

            // The button is looked up again by folder, so the first tab with an equal folder is
            // the one removed.
            TabButton btn = GetTabButtonByFolder(contextMenuSelectedButton.playlistData.Folder);
            if (btn != null)
            {
                tabControl1.Controls.Remove(btn);
                SavePlaylistsFromTabs();
                tabControl1.UpdateControlPositions();
                UpdateTabsSelections();
                plFileListBox1.listBoxPlaylist.Focus();
            }
            plFileListBox1.listBoxPlaylist.Focus();
        }

        /// <summary>
        /// Moves one tab at once and arms the repeat timer with a 500 ms first delay; stopping the
        /// timer before changing Interval restarts the delay count for this press.
        /// </summary>
        private void labelPlaylistPrev_MouseDown(object sender, MouseEventArgs e)
        {
            direction = false;
            timer1.Enabled = false;
            timer1.Interval = 500; // first pause before quick scroll
            timer1.Enabled = true;
            tabControl1.PrevItem();
        }

        private void labelPlaylistNext_MouseDown(object sender, MouseEventArgs e)
        {
            direction = true;
            timer1.Enabled = false;
            timer1.Interval = 500; // first pause before quick scroll
            timer1.Enabled = true;
            tabControl1.NextItem();
        }

        /// <summary>
        /// Releasing either arrow stops the repeat scrolling.
        /// </summary>
        private void labelPlaylistPrev_MouseUp(object sender, MouseEventArgs e)
        {
            timer1.Enabled = false;
        }

        private void labelPlaylistNext_MouseUp(object sender, MouseEventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Opens the edit dialog with a default name and "*.mp3"; on OK the playlist is appended to
        /// settings, given a tab, scrolled into view and loaded, and on Cancel nothing is stored.
        /// </summary>
        private void labelPlaylistNew_Click(object sender, EventArgs e)
        {
            frmPlaylistEdit editform = new frmPlaylistEdit();
            PlaylistData playlistData = new PlaylistData();
            playlistData.Name = "My Playlist";
            playlistData.FileTypes = new string[] { "*.mp3" };
            editform.Data = playlistData;
            editform.Text = "QPlayer - New playlist";
            if (editform.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The new playlist goes to the end of the stored list, which matches the tab being
                // appended at the end of the strip.
                List<PlaylistData> playlists = SettingsBL.GetPlaylists();
                playlists.Add(editform.Data);
                SettingsBL.SavePlaylists(playlists);
                AddPlayList(editform.Data);

                TabButton tb = (TabButton)tabControl1.Controls[tabControl1.Controls.Count - 1];
                tabControl1.TryEnsureTabVisibility(tabControl1.Controls.Count - 1);
                // select the last tab (the last that has been created)
                plFileListBox1.LoadPlaylistByTabButton(tb, false, false);
            }

            UpdateTabsSelections();
            plFileListBox1.listBoxPlaylist.Focus();
        }

        /// <summary>
        /// The hover image appears only while the label is enabled; leaving always restores the
        /// normal image.
        /// </summary>
        private void labelPlaylistNew_MouseEnter(object sender, EventArgs e)
        {
            if (labelPlaylistNew.Enabled)
            {
                labelPlaylistNew.Image = Common.GetResourceImage("plus_mousehover.gif");
            }
        }

        private void labelPlaylistNew_MouseLeave(object sender, EventArgs e)
        {
            labelPlaylistNew.Image = Common.GetResourceImage("plus_enabled.gif");
        }

        private void labelPlaylistNext_MouseEnter(object sender, EventArgs e)
        {
            if (labelPlaylistNext.Visible)
            {
                labelPlaylistNext.Image = Common.GetResourceImage("arrow_right_mousehover.gif");
            }
        }

        private void labelPlaylistNext_MouseLeave(object sender, EventArgs e)
        {
            labelPlaylistNext.Image = Common.GetResourceImage("arrow_right_enabled.gif");
        }

        private void labelPlaylistPrev_MouseEnter(object sender, EventArgs e)
        {
            if (labelPlaylistPrev.Visible)
            {
                labelPlaylistPrev.Image = Common.GetResourceImage("arrow_left_mousehover.gif");
            }
        }

        private void labelPlaylistPrev_MouseLeave(object sender, EventArgs e)
        {
            labelPlaylistPrev.Image = Common.GetResourceImage("arrow_left_enabled.gif");
        }
        //context menu end

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Reuses the list box's save dialog; the filter and extension are set on every click,
            // and the file name is cleared so an earlier choice is not offered again.
            plFileListBox1.saveFileDialog1.Filter = "Qml playlist archive file|*.qml";
            plFileListBox1.saveFileDialog1.DefaultExt = ".qml";
            plFileListBox1.saveFileDialog1.FileName = "";
            if (plFileListBox1.saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PlaylistExport p = new PlaylistExport();
                // Export returns false on failure, which is reported with a message box.
                if (!p.Export(plFileListBox1.saveFileDialog1.FileName))
                {
                    MessageBox.Show("Cannot export playlist.", "QPlayer");
                }
            }
        }

        /// <summary>
        /// Imports a .qml archive chosen in the list box's open dialog; the tabs are rebuilt only
        /// when the import succeeds.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            plFileListBox1.openFileDialog1.Filter = "Qml playlist archive file|*.qml";
            plFileListBox1.openFileDialog1.DefaultExt = ".qml";
            plFileListBox1.openFileDialog1.FileName = "";
            if (plFileListBox1.openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PlaylistExport p = new PlaylistExport();
                // A failed import returns before LoadPlayLists, so the tabs stay as they were.
                if (!p.Import(plFileListBox1.openFileDialog1.FileName))
                {
                    MessageBox.Show("Invalid import playlist.", "QPlayer");
                    return;
                }
                // Rebuilds the tabs from the imported settings; the current selection is kept only
                // when its folder still exists.
                LoadPlayLists();
            }
        }
    }
}
