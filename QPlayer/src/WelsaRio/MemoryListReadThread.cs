using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using WelsaRio.Properties;

namespace WelsaRio
{
  /// <summary>
  /// Reads the memory list, from an .m3u file or else as the program saved it, on the thread that the caller starts.
  /// </summary>
  public class MemoryListReadThread
  {
    public delegate void ReadedItemHandler(PlaylistFile playlistFile);
    public event ReadedItemHandler ReadedItem;

    public string Path;

    public void ReadList()
    {
      // An abort ends reading quietly; other exceptions reach the caller.
      try
      {
        string m3u = Path;
        // With no Path, the saved setting is read, and a null setting gives an empty list.
        string[] files = string.IsNullOrEmpty(m3u)
          ? (Settings.Default.MemoryListFiles ?? new StringCollection()).Cast<string>().ToArray()
          : Common.ReadPlaylistFilesFromM3U(m3u);
        var playlists = SettingsBL.GetPlaylists();
        foreach (string file in files)
        {
          // Missing local files are skipped without notice; web streams are kept.
          if (!Common.FileExistsOrIsWebStream(file))
            continue;
          var playlistFile = new PlaylistFile(file, Common.GetPlaylistRootFolderForFile(file, playlists));
          // The album_thumb.jpg in the file's folder is stretched to 75x75; the thumbnail is null
          // when that file is absent or unreadable.
          playlistFile.AlbumThumbImage = DrawingBL.GetThumbnailImage(playlistFile.Directory + "\\album_thumb.jpg", 75, 75, false);
          if (ReadedItem != null)
            ReadedItem(playlistFile);
        }
      }
      catch (ThreadAbortException)
      {
      }
    }
  }
}
