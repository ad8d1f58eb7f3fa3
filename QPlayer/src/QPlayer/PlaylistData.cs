using System;
using System.Xml.Linq;

namespace QPlayer
{
  /// <summary>
  /// A playlist (tab): a folder, the file types to list from it and how to browse them.
  /// </summary>
  public class PlaylistData
  {
    /// <summary>
    /// Export writes these by name and Enum.Parse reads them case-sensitively. A renamed member
    /// makes saved playlists throw on load.
    /// </summary>
    public enum BROWSEMETHOD
    {
      ListBox,
      ListBox_Movie,
      ListBox_TV,
      Tree
    }

    public string Name { get; set; }
    public string Folder { get; set; }
    public string[] FileTypes { get; set; }
    public BROWSEMETHOD BrowseMethod { get; set; }
    public bool AllowSearch { get; set; }
    public int LastSelectedIndex { get; set; }
    public int LastFirstVisibleIndex { get; set; }

    public PlaylistData()
    {
      Name = string.Empty;
      Folder = string.Empty;
      FileTypes = new string[] { };
      AllowSearch = true;
    }

    /// <summary>
    /// Reads a playlist that Export wrote; throws when the element is not one.
    /// </summary>
    public PlaylistData(XElement element)
    {
      Name = (string)element.Attribute("Name") ?? throw new FormatException("Playlist has no name.");
      Folder = (string)element.Attribute("Folder") ?? throw new FormatException("Playlist has no folder.");
      // Types are stored joined by ';'. Empty entries are dropped, so a missing attribute gives an
      // empty array.
      FileTypes = ((string)element.Attribute("FileTypes") ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      BrowseMethod = (BROWSEMETHOD)Enum.Parse(typeof(BROWSEMETHOD), (string)element.Attribute("BrowseMethod") ?? "ListBox");
      // A missing attribute gives the default. A present but malformed value throws
      // FormatException.
      AllowSearch = (bool?)element.Attribute("AllowSearch") ?? true;
      LastSelectedIndex = (int?)element.Attribute("LastSelectedIndex") ?? 0;
      LastFirstVisibleIndex = (int?)element.Attribute("LastFirstVisibleIndex") ?? 0;
    }

    public XElement Export()
    {
      return new XElement("Playlist",
        new XAttribute("Name", Name),
        new XAttribute("Folder", Folder),
        new XAttribute("FileTypes", string.Join(";", FileTypes)),
        new XAttribute("BrowseMethod", BrowseMethod),
        new XAttribute("AllowSearch", AllowSearch),
        new XAttribute("LastSelectedIndex", LastSelectedIndex),
        new XAttribute("LastFirstVisibleIndex", LastFirstVisibleIndex));
    }

    /// <summary>
    /// Same folder, whatever the case and a trailing separator.
    /// </summary>
    public bool FolderEquals(string folder)
    {
      // "C:\Music\" equals "c:\music"; a null folder never matches.
      return folder != null && string.Equals(Folder.TrimEnd('\\', '/'), folder.TrimEnd('\\', '/'), StringComparison.InvariantCultureIgnoreCase);
    }
  }
}
