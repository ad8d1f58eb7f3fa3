/*
 * Moves saved playlists to and from an XML file. Export writes each playlist from SettingsBL under
 * a Playlists root, and Import reads Playlist elements back and saves them through SettingsBL.
 * Both report failure as false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using QPlayer;

namespace WelsaRio
{
    public class PlaylistExport
    {
        public bool Import(string filename)
        {
            try
            {
                XElement exportRoot;
                // A file containing a DTD makes the reader throw, which ends the import with
                // false.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(filename, readerSettings))
                {
                    exportRoot = XElement.Load(reader);
                }

                var addPlaylists = new List<PlaylistData>();
                foreach (var el in exportRoot.Elements("Playlist"))
                {
                    try
                    {
                        // An element that PlaylistData cannot be built from is skipped, so one bad
                        // playlist does not stop the rest.
                        addPlaylists.Add(new PlaylistData(el));
                    }
                    catch (Exception)
                    {
                    }
                }
                // Returns true only when at least one playlist was read and saved.
                if (addPlaylists.Count > 0)
                {
                    SettingsBL.SavePlaylists(addPlaylists);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Export(string filename)
        {
            try
            {
                XElement exportRoot = new XElement("Playlists");
                foreach (var el in WelsaRio.SettingsBL.GetPlaylists())
                {
                    exportRoot.Add(el.Export());
                }

                exportRoot.Save(filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
