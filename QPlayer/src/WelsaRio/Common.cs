/*
 * Static helpers for a media player's playlists. They join and resolve Windows-style paths, read
 * M3U entries from a local file or an HTTP(S) URL, and resolve relative entries against the
 * playlist's folder. They also sort paths into local files or web streams, and into playable or
 * image types by extension, and build file-dialog filters from the same extension lists. Further
 * helpers format play positions and byte sizes, find which saved playlist folder holds a file,
 * load embedded images, and launch external programs. The only shared state is the static readonly
 * extension lists, which the classification and filter methods read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Security.Permissions;
using System.Diagnostics;
using QPlayer;

namespace WelsaRio
{
    public class Common
    {
        /// <summary>
        /// Joins with exactly one separator between the parts by stripping separators from both
        /// ends of dir2, e.g. ("C:\\a", "\\b\\") gives "C:\\a\\b".
        /// </summary>
        public static string PathCombine(string dir1, string dir2)
        {
            if (!dir1.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dir1 = dir1 + Path.DirectorySeparatorChar;

            while (dir2.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                if (dir2.Length <= 0) break;
                dir2 = dir2.Substring(1);
            }

            while (dir2.EndsWith(Path.DirectorySeparatorChar.ToString()) && dir2.Length > 0)
                dir2 = dir2.Substring(0, dir2.Length - 1);

            return dir1 + dir2;
        }

        /// <summary>
        /// Returns the last non-empty path segment, e.g. "C:\\Music\\Rock\\" gives "Rock". Paths
        /// starting with a backslash skip the existence check, and any exception or missing segment
        /// falls back to "My playlist".
        /// </summary>
        public static string GetPlaylistNameFromDirectory(string directory)
        {
            try
            {
                if (directory.StartsWith("\\") || Directory.Exists(directory))
                {
                    string[] split = directory.Split(new char[] { Path.DirectorySeparatorChar },
                                                                        StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length > 0)
                    {
                        return split[split.Length - 1];
                    }
                }
            }
            catch (Exception) { }
            return "My playlist";
        }



        /// <summary>
        /// Matched against lower-cased extensions, so every entry must be lower case with its
        /// leading dot; the filter builders below rely on that dot too.
        /// </summary>
        public static readonly List<string> PlayableFiletypes = new List<string>(
            new string[] {
            ".wav",
            ".ogg",
            ".mp1", ".m1a", ".mp2", ".m2a", ".mpa", ".mp3", ".mp3pro",
            ".aif", ".aiff", ".bwf",
            ".cda", ".midi", ".mid", ".rmi", ".kar",
            ".wma", ".aac", ".m4a", ".ac3", ".m4a", ".ape", ".mac", ".flac",
            ".fla", ".oga", ".ogg",
            ".mpc", ".mp+", ".mpp",
            ".spx", ".tta", ".wv", ".m3u", ".tta", ".alac"
            });

        /// <summary>
        /// These types are only added to the combined "All playable files" filter;
        /// IsPlayableFiletype does not accept them.
        /// </summary>
        public static readonly List<string> PlayableOtherTypes = new List<string>(
            new string[] {
            ".mpg", ".mpeg", ".mp4", ".mpe", ".mkv", ".avi", ".wmv", ".ts"
            });


        /// <summary>
        /// Read playlist from a .m3u file
        /// </summary>
        /// <param name="path">.m3u file path</param>
        public static string[] ReadPlaylistFilesFromM3U(string path)
        {
            try
            {
                string folder = Path.GetDirectoryName(path);
                List<string> files = new List<string>();


                string content = string.Empty;
                bool isLocalFile = false;

                // Remote playlists are read as UTF-8 over a 10 second timeout, with BOM detection.
                // Their entries are kept exactly as written, because only local playlists set
                // isLocalFile.
                if (path.ToLowerInvariant().StartsWith("http://") || path.ToLowerInvariant().StartsWith("https://"))
                {
                    WebRequest req = WebRequest.Create(path);
                    req.Timeout = 10000;
                    using (WebResponse response = req.GetResponse()) 
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8, true))
                        content = sr.ReadToEnd();
                }
                else
                {
                    // A missing local file leaves content empty, so the method returns an empty
                    // array rather than failing.
                    if (File.Exists(path))
                    {
                        isLocalFile = true;
                        using (StreamReader sr = new StreamReader(path, Encoding.UTF8, true))
                            content = sr.ReadToEnd();
                    }
                }

                // no content
                if(content == string.Empty)
                    return new string[]{};

                // Splitting on '\n' and then removing '\r' handles both Unix and Windows line
                // endings. Lines starting with '#' (M3U directives) and blank lines are dropped.
                string[] lines = content.Split(new char[] { '\n' });
                foreach (var line in lines)
                {
                    string l = line.Trim().Replace("\r", "");
                    if (!l.StartsWith("#") && !string.IsNullOrEmpty(l))
                    {
                        if (isLocalFile)
                        {
                            try
                            {
                                // link to a directory relative from this path
                                if (l.StartsWith("..\\") || (l.StartsWith("\\") && !l.StartsWith("\\\\"))) // but share network path is not allowed
                                {
                                    // An entry such as "..\\x.mp3" or "\\x.mp3" resolves against
                                    // the playlist's folder, not the drive root, as PathJoin
                                    // shows.
                                    l = PathJoin(folder, l);
                                }
                                else if (IsLocalFileOrShare(l))
                                {
                                    // local file or network share
                                    if (!Path.IsPathRooted(l))
                                        l = Path.Combine(folder, l);
                                }
                            }
                            catch (Exception ex) { Logging.Log(ex.ToString()); }
                        }
                        // If resolving throws, the exception is logged and the line is still added
                        // unresolved.
                        files.Add(l);
                    }
                }

                return files.ToArray();
            }
            catch (Exception ex) { Logging.Log(ex.ToString()); }

            // Reached when downloading or reading throws; the error is logged and the caller gets
            // an empty list instead of an exception.
            return new string[] { };
        }

        public static string PathJoin(string path1, string path2)
        {
            // A single leading backslash means "inside path1", e.g. ("C:\\list", "\\a.mp3") gives
            // "C:\\list\\a.mp3". A double backslash is a share path and takes the other branch.
            if (path2.StartsWith("\\") && !path2.StartsWith("\\\\"))
            {
                return Path.Combine(path1, path2.Substring(1));
            }
            else
            {
                if (path1.EndsWith("\\"))
                {
                    path1 = path1.Substring(0, path1.Length - 1);
                }

                // Each "..\\" removes one trailing folder from path1. The lastPart > 3 guard stops
                // before the drive part, e.g. "C:\\music\\list" with "..\\..\\x.mp3" becomes
                // "C:\\music" and then returns "C:\\music\\..\\x.mp3".
                while(path2.StartsWith("..\\"))
                {
                    int lastPart = path1.LastIndexOf("\\");
                    if (lastPart > 3)
                    {
                        path1 = path1.Substring(0, lastPart);
                        path2 = path2.Substring(("..\\").Length);
                    }
                    else
                    {
                        return Path.Combine(path1, path2);
                    }
                }

                return Path.Combine(path1, path2);
            }
        }

        /// <summary>
        /// The check is by prefix only and is case-sensitive, so relative paths and any other
        /// string count as local.
        /// </summary>
        public static bool IsLocalFileOrShare(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (path.StartsWith("http://"))
                return false;
            if (path.StartsWith("https://"))
                return false;
            if (path.StartsWith("mms://"))
                return false;
            return true;
        }

        public static bool FileExistsOrIsWebStream(string path)
        {
            // Web streams pass without a check. A null or empty path also counts as non-local, so
            // it returns true.
            return !IsLocalFileOrShare(path) || File.Exists(path);
        }



        public static string PlayableFileTypeFilterText()
        {
            // Builds the Windows Forms dialog format of description|pattern pairs, e.g. "All
            // playable files (*.?)|*.wav;*.ogg;...|All files (*.*)|*.*|wav (*.wav)|*.wav|...".
            // Per-type entries cover only the audio list.
            string ret = "All playable files (*.?)|" + string.Join(";", PlayableFiletypes.ToArray()).Replace(".", "*.") + ";"
                        + string.Join(";", PlayableOtherTypes.ToArray()).Replace(".", "*.")
                        + "|All files (*.*)|*.*";
            foreach(string filetype in PlayableFiletypes)
            {
                ret += "|" + filetype.Substring(1) + " (*" + filetype + ")|*" + filetype;
            }
            return ret;
        }

        public static string[] PlayableFileTypeFilter()
        {
            // Returns patterns such as "*.wav" and "*.mp3", one per audio extension.
            return string.Join(";", PlayableFiletypes.ToArray()).Replace(".", "*.").Split(new char[] { ';' });
        }

        public static readonly List<string> ImageFileTypes = new List<string>(new string[] {
            ".jpg", ".jpeg", ".gif", ".png", ".bmp"
            });

        public static bool IsImageFiletype(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ImageFileTypes.Contains(ext);
        }

        public static bool IsPlayableFiletype(string path)
        {
            if (IsLocalFileOrShare(path))
            {
                string ext = Path.GetExtension(path).ToLowerInvariant();
                return PlayableFiletypes.Contains(ext);
            }

            if (path.Length > 8 && path.IndexOf('/', 8) > -1) // http://.../file.mp3
            {
                // url
                string ext = Path.GetExtension(path).ToLowerInvariant();
                return PlayableFiletypes.Contains(ext);
            }
            return true;
        }

        public static string GetPlaylistRootFolderForFile(string path)
        {
            return GetPlaylistRootFolderForFile(path, SettingsBL.GetPlaylists());
        }

        public static string GetPlaylistRootFolderForFile(string path, List<PlaylistData> playlistDatas)
        {
            // The match is a case-insensitive prefix, and the first matching playlist in list
            // order wins.
            foreach (PlaylistData pd in playlistDatas)
            {
                if (path.ToLowerInvariant().StartsWith(pd.Folder.ToLowerInvariant()))
                {
                    return pd.Folder;
                }
            }
            // With no matching playlist, the drive or share root is used, e.g. "D:\\x\\y.mp3"
            // gives "D:\\".
            if (!string.IsNullOrEmpty(path))
                return Path.GetPathRoot(path);
            else
                return string.Empty;
        }


        /// <summary>
        /// Get an Image object from the resources in the resource.resx
        /// The resource file is typed as 'Embedded Resource'.
        /// </summary>
        /// <param name="resourceKey">resource image key</param>
        /// <returns>Image object or null if resource not exists</returns>
        public static Image GetResourceImage(string resourceKey)
        {
            new ReflectionPermission(PermissionState.Unrestricted);
            new ResourcePermissionBaseEntry();

            // The resource is looked up in the assembly that called this method, under the
            // "WelsaRio.Resources." prefix.
            Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream("WelsaRio.Resources." + resourceKey);
            if (s == null) return null;
            return Image.FromStream(s);
        }

        public static string ConvertPositionToTimeStr(double seconds)
        {
            // -1 marks an unknown length. Under an hour the format is "mm:ss", so 75 gives
            // "01:15"; from an hour on, 3725 gives "1:02:05".
            if (seconds == 0 || seconds < -1) return "00:00";
            if (seconds == -1) return "xx:xx";
            if (seconds < 3600)
                return DateTime.Today.AddSeconds(seconds).ToString("mm:ss");
            else
                return DateTime.Today.AddSeconds(seconds).ToString("H:mm:ss");
        }

        public static string ConvertSizeToString(long size)
        {
            // Uses decimal units and truncates, e.g. 1,500,000 gives "1 MB" and 999 gives "999 B".
            if (size > 999999999) // .. giga
            {
                int gig = (int)(size / ((long)1000 * 1000 * 1000));
                return gig + " GB";                
            }
            else if (size > 999999) // mega
            {
                int meg = (int)(size / (1000 * 1000));
                return meg + " MB";
            }
            else if (size > 999) // kilo
            {
                int kil = (int)(size / 1000);
                return kil + " KB";
            }
            else
                return (int)size + " B";
        }

        public static string ExecuteProcess(string execFilepath, string arguments, ProcessWindowStyle windowStyle)
        {
            Process process = new Process();
            // Quotes the path so that paths with spaces reach the shell as one file name.
            if (!execFilepath.StartsWith("\""))
            {
                execFilepath = "\"" + execFilepath + "\"";
            }

            // Shell execute lets FileName be a document or URL as well as an executable, and means
            // output cannot be redirected.
            process.StartInfo.UseShellExecute = true;
            if (windowStyle == ProcessWindowStyle.Hidden)
            {
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            else
            {
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.WindowStyle = windowStyle;
            }
            process.StartInfo.RedirectStandardOutput = false;
             
            process.StartInfo.FileName = execFilepath;            
            
            if (arguments != string.Empty)
            {
                // Arguments with no quotes are wrapped as one quoted argument, e.g. a b becomes "a
                // b". A string that already has quotes is passed unchanged.
                if (!arguments.Contains("\""))
                {
                    arguments = "\"" + arguments + "\"";
                }
                process.StartInfo.Arguments = arguments;
            }         
            try
            {
                Logging.Log("Running:\r\n'" + execFilepath + "' '" + arguments + "'.");
                process.Start();
                if (windowStyle == ProcessWindowStyle.Normal
                    || windowStyle == ProcessWindowStyle.Maximized)
                {
                    TryBringMainWindowOnTop(process);
                }
            }
            catch (Exception e) { 
                // Start failures are shown to the user and not thrown, so the caller still gets
                // the "Process started" string.
                MessageBox.Show("Error: " + e.Message, "QPlayer"); 
            }
            process.Dispose();
            return "Process started:" + process.StartInfo.FileName + " " + process.StartInfo.Arguments;
        }

        private static void TryBringMainWindowOnTop(Process p)
        {
            try
            {
                // Right after Start the window may not exist yet. In that case MainWindowHandle is
                // zero and nothing is done.
                if (p != null && !p.HasExited)
                {
                    if (p.MainWindowHandle != IntPtr.Zero)
                    {
                        try
                        {
                            Win32.BringWindowToTop(p.MainWindowHandle);
                            Win32.SetForegroundWindow(p.MainWindowHandle);
                        }
                        catch (Exception ex) { Logging.Log(ex.ToString()); }
                    }
                }
            }
            catch (InvalidOperationException) { }
        }
    }
}
