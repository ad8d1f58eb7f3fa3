/*
 * Checks an update server for a newer release of this program, launches the separate appdate.exe
 * installer, and posts error reports, all through static methods with no shared state.
 * IsNewVersionAvailable first requires appdate.exe beside the executable. It then takes the first
 * non-empty line of the server's response as the latest version and builds a packet URL from the
 * prefix and that line. If the packet answers with a positive length, it compares the version part
 * by part with Application.ProductVersion. StartInstall hands a packet location to appdate.exe,
 * asking for elevation where needed.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Security.Principal;
using System.Web;

namespace WelsaRio
{
    class AppdateBL
    {
        public static bool IsNewVersionAvailable(string prefix, out string updateZipFile, out string noUpdateReasonText)
        {
            // This default reason stays set when the comparison finds nothing newer, and also when
            // true is returned.
            noUpdateReasonText = "No newer update available.";

            if (!File.Exists(GetAppdateExecutablePath()))
            {
                updateZipFile = String.Empty;
                noUpdateReasonText = "Cannot update becouse of appdate.exe is missing.";
                return false;
            }

            string latestVersion = GetLatestAppVersionLine(prefix);
            if (string.IsNullOrEmpty(latestVersion))
            {
                updateZipFile = String.Empty;
                noUpdateReasonText = "Cannot update becouse of update information is missing.";
                return false;
            }

            // The URL is assigned before the existence check, so the caller receives it even when
            // false is returned later.
            updateZipFile = GetProgramUpdatePacketUrl(prefix, latestVersion);
            if (!UpdatePacketExists(updateZipFile))
            {
                noUpdateReasonText = "Cannot find update file from server.";
                return false;
            }

            string[] latestVersionParts = latestVersion.Split('.');
            string[] executingAssemblyVersion = Application.ProductVersion.Split('.');

            if (latestVersionParts.Length == 1)
            {
                int newMajor = int.Parse(latestVersionParts[0]);
                int executingMajor = int.Parse(executingAssemblyVersion[0]);

                return (newMajor > executingMajor);
            }
            else if (latestVersionParts.Length == 2)
            {
                int newMajor = int.Parse(latestVersionParts[0]);
                int executingMajor = int.Parse(executingAssemblyVersion[0]);
                int newMinor = int.Parse(latestVersionParts[1]);
                int executingMinor = int.Parse(executingAssemblyVersion[1]);

                return (newMajor > executingMajor || (newMajor == executingMajor && newMinor > executingMinor));
            }
            else if (latestVersionParts.Length == 3)
            {
                int newMajor = int.Parse(latestVersionParts[0]);
                int executingMajor = int.Parse(executingAssemblyVersion[0]);
                int newMinor = int.Parse(latestVersionParts[1]);
                int executingMinor = int.Parse(executingAssemblyVersion[1]);
                int newRevision = int.Parse(latestVersionParts[2]);
                int executingRevision = int.Parse(executingAssemblyVersion[2]);

                return (
                    newMajor > executingMajor || 
                    (newMajor == executingMajor && newMinor > executingMinor) ||
                    (newMajor == executingMajor && newMinor == executingMinor && newRevision > executingRevision)
                    );
            }
            else if (latestVersionParts.Length == 4)
            {
                int newMajor = int.Parse(latestVersionParts[0]);
                int executingMajor = int.Parse(executingAssemblyVersion[0]);
                int newMinor = int.Parse(latestVersionParts[1]);
                int executingMinor = int.Parse(executingAssemblyVersion[1]);
                int newRevision = int.Parse(latestVersionParts[2]);
                int executingRevision = int.Parse(executingAssemblyVersion[2]);
                int newBuild = int.Parse(latestVersionParts[3]);
                int executingBuild = int.Parse(executingAssemblyVersion[3]);

                return (
                    newMajor > executingMajor ||
                    (newMajor == executingMajor && newMinor > executingMinor) ||
                    (newMajor == executingMajor && newMinor == executingMinor && newRevision > executingRevision) ||
                    (newMajor == executingMajor && newMinor == executingMinor && newRevision == executingRevision && newBuild > executingBuild)
                    );
            }
            else
            {
                // A server line with more than four parts is never treated as newer.
                return false;
            }
        }

        /// <summary>
        /// Because the split drops empty entries, leading blank lines are skipped, so
        /// "\r\n1.2.3\r\n" yields "1.2.3". Only WebException maps to an empty string; other
        /// exceptions propagate.
        /// </summary>
        private static string GetLatestAppVersionLine(string prefix)
        {
            try
            {
                string html = GetUpdateFileHtml(prefix);

                string[] lines = html.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                if (lines.Length > 0)
                {
                    return lines[0];
                }
                else
                {
                    return String.Empty;
                }
            }
            catch (WebException)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads the whole response body as UTF-8 with a 10-second timeout, and disposes the
        /// response, stream and reader on every path.
        /// </summary>
        private static string GetUpdateFileHtml(string prefix)
        {
            string updateFile = GetUpdateUrl(prefix);

            WebRequest webrequest = WebRequest.Create(updateFile);
            webrequest.Timeout = 10000; // 10 sec timeout

            using (WebResponse webresponse = webrequest.GetResponse())
            {
                using (Stream stream = webresponse.GetResponseStream())
                {
                    using (StreamReader streamreader = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        return streamreader.ReadToEnd();
                    }
                }
            }
        }

        private static string GetUpdateUrl(string prefix)
        {
            // The prefix is lower-cased, so "QPlayer" and "qplayer" query the same entry; a null
            // prefix throws NullReferenceException.
            return "http://updates.example/programupdate.php?prefix=" + prefix.ToLowerInvariant();
        }

        private static string GetProgramUpdatePacketUrl(string prefix, string versionLine)
        {
            // The version line is inserted verbatim: prefix "QPlayer" and line "1.2.3" give
            // .../update/qplayer/1.2.3.update.
            return "http://updates.example/update/" + prefix.ToLowerInvariant() + "/" + versionLine + ".update";
        }

        /// <summary>
        /// A packet counts as present only when the response reports ContentLength above zero, so
        /// an unknown length (-1) counts as missing; any exception, including a timeout, also gives
        /// false.
        /// </summary>
        private static bool UpdatePacketExists(string url)
        {
            try
            {
                WebRequest webrequest = WebRequest.Create(url);
                webrequest.Timeout = 10000; // 10 sec timeout

                using (WebResponse webresponse = webrequest.GetResponse())
                {
                    return webresponse.ContentLength > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts appdate.exe with four quoted arguments: assembly name, packet location,
        /// application directory and executable path. It returns true as soon as the process
        /// starts, without waiting for it.
        /// </summary>
        public static bool StartInstall(string zipFile)
        {
            string appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string path = Path.GetDirectoryName(Application.ExecutablePath);
            string exepath = Application.ExecutablePath;
            string appdatepath = GetAppdateExecutablePath();

            if (!File.Exists(appdatepath))
                return false;

            // Double quotes are removed so the value cannot end its quoted argument early, and
            // null becomes an empty argument.
            string safeZipFile = (zipFile ?? String.Empty).Replace("\"", String.Empty);

            ProcessStartInfo processInfo = new ProcessStartInfo();
            // Shell execute is needed for the "runas" verb below to have any effect.
            processInfo.UseShellExecute = true;
            processInfo.WorkingDirectory = path;
            processInfo.FileName = appdatepath;
            processInfo.Arguments = "\""+ appName +"\" \""+ safeZipFile +"\" \""+ path +"\" \""+ exepath +"\"";

            // Elevation is requested only on Windows major version 6 or later and when the current
            // token is not in the Administrators role.
            if (IsVistaOrHigher() && !IsAdmin())
            {
                processInfo.Verb = "runas";
            }

            try
            {
                Process.Start(processInfo);
            }
            catch (Win32Exception)
            {
                return false;
            }

            return true;
        }

        private static string GetAppdateExecutablePath()
        {
            return Path.GetDirectoryName(Application.ExecutablePath) +"\\appdate.exe";
        }

        /// <summary>
        /// Vista reports version 6.0, so XP (5.1) and older never use the runas verb.
        /// </summary>
        private static bool IsVistaOrHigher()
        {
            return Environment.OSVersion.Version.Major > 5;
        }

        /// <summary>
        /// Under UAC, an administrator's non-elevated token is not in the Administrators role, so
        /// such users are also prompted.
        /// </summary>
        private static bool IsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Posts the description, exception text and an application string to the report endpoint,
        /// logging either the response text or the caught exception. The URL is built before the
        /// try, so a null prefix throws to the caller.
        /// </summary>
        public static void SendErrorReport(string prefix, string description, string exceptionText)
        {
            string url = "http://updates.example/senderrorreport.php?prefix=" + prefix.ToLowerInvariant();

            try
            {
                PostSubmitter ps = new PostSubmitter();
                ps.Url = url;
                ps.PostItems.Add("description", description);
                ps.PostItems.Add("exception", exceptionText);
                // The application string joins assembly name, product version and the executable's
                // last write date in d.M.yyyy form.
                ps.PostItems.Add("application", Assembly.GetExecutingAssembly().GetName().Name +" - v"+ Application.ProductVersion +" - "+ File.GetLastWriteTime(Application.ExecutablePath).ToString("d.M.yyyy"));
                ps.Type = PostSubmitter.PostTypeEnum.Post;
                string responseText = ps.Post();

                Logging.Log(responseText);
            }
            catch (Exception x)
            {
                Logging.Log(x.ToString());
            }
        }
    }
}
