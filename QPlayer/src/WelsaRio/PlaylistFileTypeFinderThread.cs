/*
 * Collects the distinct playable file extensions under a folder as sorted wildcard patterns such
 * as *.mp3. GetFileTypes reads the folder and the recursion flag from the public fields and calls
 * GetAsyncFileTypes. It then passes the result to FileTypeFetchFinished subscribers on the thread
 * that ran it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelsaRio
{
    public class PlaylistFileTypeFinderThread
    {
        public string RootFolder;
        public bool Recursive;

        public delegate void FileTypeFetchFinishedHandler(string[] filetypes);
        public event FileTypeFetchFinishedHandler FileTypeFetchFinished;

        public string[] GetAsyncFileTypes(string rootFolder, bool recursive)
        {
            List<string> filetypes = new List<string>();

            try
            {
                if (Directory.Exists(rootFolder))
                {
                    // The option only matters in the non-recursive branch below, where it is
                    // always TopDirectoryOnly; recursive listing goes through
                    // PlaylistUpdateThread.GetFiles.
                    SearchOption option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                    try
                    {
                        foreach (string f in recursive ? PlaylistUpdateThread.GetFiles(rootFolder, "*.*") : Directory.GetFiles(rootFolder, "*.*", option))
                        {
                            // Extensions are lowercased before lookup and dedup, so .MP3 and .mp3
                            // give one *.mp3.
                            string ext = Path.GetExtension(f).ToLowerInvariant();

                            if (Common.PlayableFiletypes.Contains(ext) || Common.PlayableOtherTypes.Contains(ext))
                            {
                                string filetype = "*" + ext;
                                if (!filetypes.Contains(filetype))
                                {
                                    filetypes.Add(filetype);
                                }
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // A listing error is logged, and the types found before it are still
                        // returned.
                        Logging.Log(ex.ToString());
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        Logging.Log(ex.ToString());
                    }
                    catch (IOException ex)
                    {
                        Logging.Log(ex.ToString());
                    }
                    catch (Exception ex)
                    {

                        Logging.Log(ex.ToString());
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {

                return new string[] { };
            }

            if (filetypes.Count > 0)
            {
                string[] retVal = filetypes.ToArray();
                // Sorted with the default string comparer; a missing folder or no matches gives an
                // empty array.
                Array.Sort(retVal);
                return retVal;
            }
            else
            {
                return new string[] { };
            }
        }

        public void GetFileTypes()
        {
            try
            {
                // RootFolder and Recursive must be set before this runs, because it takes no
                // arguments.
                string[] filetypes = GetAsyncFileTypes(RootFolder, Recursive);

                //Invoke result.
                if (FileTypeFetchFinished != null)
                {
                    // With no subscribers the result is discarded.
                    FileTypeFetchFinished(filetypes);
                }

            }
            catch (System.Threading.ThreadAbortException)
            {
            }
        }
    }
}
