/*
 * Searches the files of searchable playlists for names that contain every search term, reporting
 * each match through SearchResult and then raising SearchCompleted. The caller sets Keyword before
 * calling SearchFiles, which requires a SearchResult subscriber. SeparateKeywords turns Keyword
 * into lowercase terms, keeping double-quoted phrases whole. For each playlist with AllowSearch
 * set and an existing folder, the files of each file type come from PlaylistUpdateThread.GetFiles
 * and are matched against the terms, and each match gets a square album thumbnail loaded from
 * album_thumb.jpg in its directory. Access and IO errors skip only the current file type, and a
 * ThreadAbortException ends the search quietly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using QPlayer;

namespace WelsaRio
{
    /// <summary>
    /// Arama kutusunda arama yapan sınıf.
    /// </summary>
    public class PlaylistSearchThread
    {
        /// <summary>
        /// PlaylistSearchThread arama sonucu döndüğünde TETİKLENİR.
        /// </summary>
        /// <param name="playlistFile">Bulunan dosya</param>
        public delegate void SearchResultFoundHandler(PlaylistFile playlistFile);

        /// <summary>
        /// PlaylistSearchThread aramayı bitirdiğinde TETİKLENİR.
        /// </summary>
        public delegate void SearchCompletedHandler();

        /// <summary>
        /// Albüm resimlerinin boyutu - KAREYE DOĞRU OLMALIDIR
        /// </summary>
        private const int ImageSize = 55;

        /// <summary>
        /// Arama tetiklendiğinde tetiklenir.
        /// </summary>
        public event SearchResultFoundHandler SearchResult;

        /// <summary>
        /// Arama sonlandığında tetiklenir.
        /// </summary>
        public event SearchCompletedHandler SearchCompleted;

        /// <summary>
        /// Aranacak anahtar kelime.
        /// </summary>
        public string Keyword = string.Empty;

        /// <summary>
        /// Anahtar kelimeyi anahtar kelimelere böler.
        /// </summary>
        private string[] SeparateKeywords(string keyword)
        {
            // word builds up the current term; insideQuote flips at each double quote.
            string word = string.Empty;
            bool insideQuote = false;
            List<string> keywords = new List<string>();

            // Anahtar kelimenin boş boşluklarını temizle
            string cleanText = keyword.Trim().ToLowerInvariant();

            // For instance, Foo "Bar Baz" qux yields "foo", "bar baz" and "qux".
            for (int i = 0; i < cleanText.Length; i++)
            {
                char chr = cleanText[i];
                // Any quote, opening or closing, ends the pending term, so ab"cd" yields "ab" and
                // "cd".
                if (chr == '"')
                {
                    if (word.Length > 0)
                    {
                        keywords.Add(word.Trim());
                        word = string.Empty;
                    }
                    insideQuote = !insideQuote;
                }
                else if (chr == ' ' && insideQuote != false)
                {
                    // Spaces inside quotes stay part of the phrase; only its outer spaces are
                    // removed by Trim when it is added.
                    word += " ";
                }
                else if (chr == ' ' && insideQuote == false)
                {
                    // Runs of spaces outside quotes produce no empty terms, because only non-empty
                    // words are added.
                    if (word.Length > 0)
                    {
                        keywords.Add(word.Trim());
                        word = string.Empty;
                    }
                }
                else
                {
                    word += chr;
                }
            }
            // Adds the last term, including the text of a quote that was never closed.
            if (word.Length > 0)
            {
                keywords.Add(word.Trim());
                word = string.Empty;
            }

            // A blank Keyword gives an empty array, and then every file matches in SearchFiles
            // because containsAll stays true.
            return keywords.ToArray();
        }

        /// <summary>
        /// Arama fonksiyonu.
        /// </summary>
        public void SearchFiles()
        {
			// Fails before any scanning if nobody listens for results.
			if (SearchResult == null)
				throw new Exception("SearchResult event is not initiliazed.");

            string[] keywords = SeparateKeywords(this.Keyword);

            // Counts results reported across all playlists; once it reaches 5000, listing stops
            // for the current file type.
            int numFiles = 0;
            try
            {
                foreach (PlaylistData pl in SettingsBL.GetPlaylists())
                {
                    if (!pl.AllowSearch || !Directory.Exists(pl.Folder))
                        continue;

                    foreach (string fileType in pl.FileTypes)
                    {
                        // The try wraps one file type, so an error while listing one type does not
                        // stop the others.
                        try
                        {
                            foreach (string file in PlaylistUpdateThread.GetFiles(pl.Folder, fileType))
                            {
                                if (numFiles >= 5000)
                                    break;

                                // Terms are already lowercase, so lowering the file name makes the
                                // Contains test case-insensitive.
                                string lFile = file.ToLowerInvariant();

                                bool containsAll = true;
                                // Every term must occur somewhere in the file name, in any order;
                                // all terms are checked without stopping early.
                                foreach (string keyword in keywords)
                                {
                                    if (!lFile.Contains(keyword))
                                        containsAll = false;
                                }
                                if (containsAll)
                                {
                                    PlaylistFile playlistFile = new PlaylistFile(file, pl.Folder);
                                    string thumbFile = playlistFile.Directory + "\\album_thumb.jpg";
                                    // The thumbnail file itself, compared case-insensitively, is
                                    // not reported as a result.
                                    if (file.ToUpper() != thumbFile.ToUpper())
                                    {
                                        playlistFile.FirstAlbumFile = true;
                                        // Thumbnails are ImageSize by ImageSize, 55 pixels square.
                                        playlistFile.AlbumThumbImage = DrawingBL.GetThumbnailImage(playlistFile.Directory + "\\album_thumb.jpg", ImageSize, ImageSize, false);
                                        // The handler runs on whatever thread called SearchFiles.
                                        SearchResult(playlistFile);
                                        numFiles += 1;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException) { } // dont have permission 
                        catch (DirectoryNotFoundException) { } // IOException ürünüdür normalde
                        catch (IOException) { }
                    }
                }

                // Skipped when a ThreadAbortException ends the search.
                if (SearchCompleted != null)
                    SearchCompleted();
            }
            catch (ThreadAbortException) { }
        }
    }

}
