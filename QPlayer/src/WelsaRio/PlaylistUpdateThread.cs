using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace WelsaRio
{
  /// <summary>
  /// Reads the files of a playlist folder (and its sub-folders) on the thread that the caller starts.
  /// </summary>
  public class PlaylistUpdateThread
  {
    public delegate void FileFetchFinishedHandler(List<PlaylistFile> files, string rootFolder, bool folderExists, bool tryToKeepPosition, bool recursive);
    public event FileFetchFinishedHandler FileFetchFinished;

    public string RootFolder;
    public string[] FileTypes;
    public bool TryKeepPosition;
    public int ImageSizeH;
    public int ImageSizeW;

    /// <summary>
    /// Lists the files album by album (folder by folder); the first file of each album carries its picture.
    /// </summary>
    public void GetFiles()
    {
      // The fields are copied once, so changes made to them while this runs do not affect this
      // run.
      string rootFolder = RootFolder;
      string[] fileTypes = FileTypes;
      bool tryKeepPosition = TryKeepPosition;
      int imageSizeW = ImageSizeW;
      int imageSizeH = ImageSizeH;
      try
      {
        var files = new List<PlaylistFile>();
        bool folderExists = Directory.Exists(rootFolder);
        if (folderExists)
        {
          string lastDirectory = null;
          // Distinct removes the duplicates that overlapping patterns give, such as "*.mp3"
          // together with "*.*".
          IEnumerable<string> paths = fileTypes.SelectMany(fileType => GetFiles(rootFolder, fileType)).Distinct();
          // Sorting by folder first keeps the files of one folder next to each other, which the
          // lastDirectory check needs. For example, a\x, b\y, a\z become a\x, a\z, b\y. Without
          // the sort, folder a would be marked twice.
          foreach (string path in paths.OrderBy(p => Path.GetDirectoryName(p), StringComparer.InvariantCultureIgnoreCase).ThenBy(p => Path.GetFileName(p), StringComparer.InvariantCultureIgnoreCase))
          {
            var playlistFile = new PlaylistFile(path, rootFolder);
            if (playlistFile.Directory != lastDirectory)
            {
              playlistFile.FirstAlbumFile = true;
              playlistFile.AlbumThumbImage = DrawingBL.GetThumbnailImage(playlistFile.Directory + "\\album_thumb.jpg", imageSizeW, imageSizeH, false);
              lastDirectory = playlistFile.Directory;
            }
            files.Add(playlistFile);
          }
        }
        // Raised on this thread. When the folder is missing the list is empty, and the recursive
        // flag is always true.
        if (FileFetchFinished != null)
          FileFetchFinished(files, rootFolder, folderExists, tryKeepPosition, true);
      }
      catch (ThreadAbortException)
      {
      }
    }

    /// <summary>The files of a folder and its sub-folders; a sub-folder that cannot be read is left out on its own.</summary>
    internal static string[] GetFiles(string folder, string fileType)
    {
      // Each sub-folder's failure is caught in its own call. A failure reading this folder itself
      // also drops this folder's own files.
      try
      {
        return Directory.GetFiles(folder, fileType).Concat(Directory.GetDirectories(folder).SelectMany(subFolder => GetFiles(subFolder, fileType))).ToArray();
      }
      catch (UnauthorizedAccessException ex)
      {
        Logging.Log(ex.ToString());
      }
      catch (IOException ex)
      {
        Logging.Log(ex.ToString());
      }
      return new string[] { };
    }
  }
}
