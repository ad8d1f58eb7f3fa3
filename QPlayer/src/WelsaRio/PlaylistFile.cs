/*
 * Builds the display data for one playlist entry from its path and the playlist root folder. For
 * local or share paths the constructor derives titles from the path relative to root, reads extra
 * info from a sidecar .txt, appends " (L)" when a sidecar .qlr exists, and formats the creation
 * date and size. Other paths use the path itself as every title. Bitrate, frequency, mode and
 * duration stay empty until ReadFileInformation fills them from BASS tag info.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

using Un4seen.Bass.AddOn.Tags;

namespace WelsaRio
{
  public class PlaylistFile
  {
    #region Properties

    public int ListBoxIndex { get; set; } // ListBox row index, used in search

    public string RootFolder { get; set; }
    public string Path { get; set; }
    public string Title { get; set; }
    public string SongTitle { get; set; }

    // new fields
    public string FileSize { get; set; } // formatted size string
    public string CreationTime { get; set; } // formatted time string yyyy.MM.dd
    public string AlbumTitle { get; set; } // like "Bogart - The Detroit Tapes LIVE REC 14.11.2010"
    public string Bitrate { get; set; } // formatted bitrate string
    public string Frequency { get; set; } // formatted frequency string
    public string Duration { get; set; } // formatted time string
    public string Mode { get; set; } // Stereo form channel type.
    public string Directory { get; set; } // full path of file directory
    public Image AlbumThumbImage { get; set; }
    public bool FirstAlbumFile { get; set; }
    public string Info { get; set; } // extra info
    public string AlbumInfoRtfFile { get; set; } // full path of rtf file directory
    #endregion Properties

    #region Constructor

    public PlaylistFile(string path, string root)
    {
      RootFolder = root;
      Path = path;
      // Directory is derived for every path, and the sidecar paths below are built from it with a
      // backslash.
      Directory = System.IO.Path.GetDirectoryName(Path);
      if (Common.IsLocalFileOrShare(path))
      {
        var fi = new FileInfo(path);
        // get qlr file
        string qlrPath = Directory + "\\" + System.IO.Path.GetFileNameWithoutExtension(path) + ".qlr";
        bool hasQlr = File.Exists(qlrPath);
        // get txt file
        string file = Directory + "\\" + System.IO.Path.GetFileNameWithoutExtension(path) + ".txt";
        // A .txt with the same base name supplies Info. In a file starting "[General]" only the
        // value of the first "Info=" line is kept, or the whole text if there is no such line.
        // Other files starting "[" give an empty Info, and any other file is used whole. A read
        // error leaves Info empty.
        if (File.Exists(file))
        {
          string rtfData = string.Empty;
          try
          {
            using (StreamReader sr = new StreamReader(file, Encoding.UTF8, true))
            {
              rtfData = sr.ReadToEnd();
            }
            if (rtfData.StartsWith("[General]"))
            {
              foreach (string line in rtfData.Split('\n'))
              {
                if (line.StartsWith("Info="))
                {
                  // Substring(5) drops the "Info=" prefix, and Trim also removes the '\r' left
                  // when CRLF text is split on '\n'.
                  rtfData = line.Substring(5).Trim();
                  break;
                }
              }
            }
            else if (rtfData.StartsWith("["))
              rtfData = string.Empty;
          }
          catch (Exception)
          {
          }
          Info = rtfData.Trim();
        }

        // root is expected to be a prefix of path. Example: root "D:\Music\" and path
        // "D:\Music\Band\Album\01.mp3" give "Band\Album\01.mp3", so Title is "Band - Album -
        // 01.mp3".
        string relativePath = path.Substring(root.Length).TrimStart('/').Replace('/', '\\'); // Mono: "<root>\/<rest>"
        Title = hasQlr ? relativePath.Replace("\\", " - ") + " (L)" : relativePath.Replace("\\", " - ");

        // Continuing the example, removing "01.mp3" and trimming gives "Band - Album". A file
        // directly in root leaves nothing, so the album becomes "Unknown".
        AlbumTitle = relativePath.Replace("\\", " - ").Replace(System.IO.Path.GetFileName(path), string.Empty).TrimEnd(' ', '-');
        if (string.IsNullOrEmpty(AlbumTitle))
          AlbumTitle = "Unknown";

        SongTitle = hasQlr
                      ? System.IO.Path.GetFileNameWithoutExtension(path) + " (L)"
                      : System.IO.Path.GetFileNameWithoutExtension(path);
        // If reading the date or size throws an IOException, both fields show "?".
        try
        {
          CreationTime = fi.CreationTime.ToString("yyyy.MM.dd");
          FileSize = Common.ConvertSizeToString(fi.Length);
        }
        catch (IOException)
        {
          CreationTime = "?";
          FileSize = "?";
        }
      }
      else
      {
        // Non-local paths do no sidecar lookup and use the raw path for all three titles.
        Title = path;
        SongTitle = path;
        AlbumTitle = path;
      }

      Bitrate = string.Empty;
      Frequency = string.Empty;
      Mode = string.Empty;
      Duration = string.Empty;
    }

    #endregion Constructor

    #region Public methods

    /// <summary>
    /// Set playlist song information, set empty strings if filename is emty.
    /// </summary>
    /// <param name="_tagInfo"></param>
    public void ReadFileInformation(TAG_INFO _tagInfo)
    {
      // Needs both a path and tag info, for example bitrate 320 and freq 44100 give "320kbs" and
      // "44100hz". Otherwise the audio fields are cleared so values from an earlier read do not
      // remain.
      if (!String.IsNullOrEmpty(Path) && _tagInfo != null)
      {
        Bitrate = _tagInfo.bitrate + "kbs";
        Frequency = _tagInfo.channelinfo.freq + "hz";
        Mode = _tagInfo.channelinfo.chans + "CH " + Un4seen.Bass.Utils.BASSChannelTypeToString(_tagInfo.channelinfo.ctype);
        Duration = Common.ConvertPositionToTimeStr(_tagInfo.duration);
      }
      else
      {
        Bitrate = string.Empty;
        Frequency = string.Empty;
        Mode = string.Empty;
        Duration = string.Empty;
      }
    }
    #endregion Public methods
  }
}
