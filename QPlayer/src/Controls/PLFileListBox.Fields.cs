/*
 * Holds the playlist control's layout sizes, its child controls, menu items, dialogs and
 * background-thread fields, and stops those threads when the control is disposed. Dispose aborts
 * every non-null thread in playlistUpdateThreads, then the search thread, and only then lets the
 * base class dispose the control.
 */
using QPlayer;
using WelsaRio.Controls;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace WelsaRio
{
    public partial class PLFileListBox : UserControl
    {
        /// <summary>
        /// Image sizes: 75 serves both ImageSize and TVImageSize, while movie images get their own
        /// height and width pair, 145 by 98, so they are not square.
        /// </summary>
        private const int ImageSize = 75;
        private const int TVImageSize = 75;
        private const int MovieImageSizeH = 145;
        private const int MovieImageSizeW = 98;
        private const int ImageMargin = 5;

        private IContainer components;
        private MenuItem menuItemFileCut;
        private MenuItem menuItemFileCopy;
        private MenuItem menuItemFilePaste;
        private MenuItem menuItemSettings;
        private MenuItem menuItemBatchScripts;
        private MenuItem menuItemRenameDirectory;
        private MenuItem menuItemOpenFile;
        private MenuItem menuItemFileRename;
        private MenuItem menuItemUpdateList;
        private MenuItem menuItemUpdateAll;
        private MenuItem menuItemOpenDirectoryToExplorer;
        private MenuItem menuItemSendToClipboardList;
        private MenuItem menuItemDeleteFile;
        private MenuItem menuItemRemoveFileFromPlaylist;
        private MenuItem menuItemClearList;
        private MenuItem menuItemToggleMemoryList;
        private MenuItem menuItemOpenWith;
        private MenuItem menuItemFullscreen;
        private MenuItem menuItemAbout;
        private MenuItem menuItemOpenStream;
        private MenuItem menuItemOpen;
        private MenuItem menuItemCheckForUpdates;
        private MenuItem menuItemMove;
        /// <summary>
        /// Both list boxes are public, so code outside this control can reach the playlist and
        /// memory list directly.
        /// </summary>
        public qListBox listBoxPlaylist;
        public qListBox listBoxMemory;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private ContextMenu contextMenu1;
        private qTreeView qTreeView1;
        private ImageList imageList1;
        private FolderBrowserDialog folderBrowserDialog1;
        private PlayListButton playListButtonMemoryListClear;
        private PlayListButton playListButtonMemoryListLoad;
        private PlayListButton playListButtonMemoryListSave;
        private TextBox textBoxMemoryListKeyword;
        private PlayListButton playListButtonAbortSearch;
        private PlayListButton playListButtonSearch;
        private MenuItem menuItemMoveSelectedFilesToTop;
        private MenuItem menuItemCopyToClipboard;
        private MenuItem menuItemEditFileInfoText;
        private PlayListButton playListButtonMemorylistRemovePlayed;
        private PlayListButton playListButtonMemorylistDoNotRemovePlayed;
        private PlayListButton playListButtonFontSizePlus;
        private PlayListButton playListButtonFontSizeNormal;
        private PlayListButton playListButtonFontSizeMinus;
        private TextBox textBoxSearch;
        private PlayListButton playListButtonShowHideMemoryList;
        public OpenFileDialog openFileDialog1;
        public SaveFileDialog saveFileDialog1;
        internal Player player1;
        private ListBoxDragAndDropFilter listBoxDragAndDropFilter;
        private ListBoxDragAndDropFilter memoryListBoxDragAndDropFilter;
        public CustomTabControl Tabs;
        public TabButton SelectedTab;
        /// <summary>
        /// The search runs on this thread, and Dispose aborts it when it is not null.
        /// </summary>
        private Thread searchThread;
        private QPScriptDocument doc;
        private PlaylistData.BROWSEMETHOD lastBrowseMethod;

        /// <summary>
        /// Runs on every call, whatever the value of disposing, so the threads are stopped even
        /// when the finalizer path is taken.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The threads are stopped before base.Dispose releases the child controls.
            foreach (Thread thread in playlistUpdateThreads.Values)
            {
                // Entries in the collection may be null, and those are skipped.
                if (thread != null)
                {
                    try
                    {
                        thread.Abort();
                    }
                    catch { }
                }
            }
            if (searchThread != null)
            {
                try
                {
                    searchThread.Abort();
                }
                catch { }
            }
            // Called last, after every thread has been asked to stop.
            base.Dispose(disposing);
        }
    }
}
