using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// The tree browse method: a playlist folder as folders and the files of its types.
    /// </summary>
    public class qTreeView : TreeView
    {
        private const int FolderImageIndex = 0;
        private const int FileImageIndex = 1;

        public class FolderItem
        {
            public string Path;
            public bool IsDirectory;
        }

        public bool LoadFolder(string folder, string[] fileTypes)
        {
            BeginUpdate();
            try
            {
                // The tree is cleared before the existence check, so a missing folder leaves it
                // empty and returns false.
                Nodes.Clear();
                if (!Directory.Exists(folder))
                    return false;
                AddFolder(Nodes, folder, fileTypes);
                return true;
            }
            finally
            {
                // EndUpdate runs even when listing a folder throws. The exception still reaches
                // the caller.
                EndUpdate();
            }
        }

        public FolderItem GetSelectedFolderItem()
        {
            // Null when nothing is selected or the node carries no FolderItem.
            return SelectedNode == null ? null : SelectedNode.Tag as FolderItem;
        }

        private static void AddFolder(TreeNodeCollection nodes, string folder, string[] fileTypes)
        {
            // Subfolders come first, sorted by full path, each followed at once by its own
            // contents.
            foreach (string directory in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                AddNode(nodes, directory, true);
                // The node just added is the last one in the collection, so the recursion fills
                // that node.
                AddFolder(nodes[nodes.Count - 1].Nodes, directory, fileTypes);
            }
            // Distinct keeps a file once when several patterns, such as "*.mp3" and "*.*", match
            // it.
            foreach (string file in fileTypes.SelectMany(fileType => Directory.GetFiles(folder, fileType)).Distinct().OrderBy(f => f))
            {
                AddNode(nodes, file, false);
            }
        }

        private static void AddNode(TreeNodeCollection nodes, string path, bool isDirectory)
        {
            int image = isDirectory ? FolderImageIndex : FileImageIndex;
            TreeNode node = nodes.Add(null, Path.GetFileName(path), image, image);
            node.Tag = new FolderItem { Path = path, IsDirectory = isDirectory };
        }
    }
}
