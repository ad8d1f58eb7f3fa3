/*
 * Decides whether a newer release is published and, if so, launches a separate updater.
 * IsNewVersionAvailable downloads a text file through GetHtml, takes its first non-empty line as a
 * dotted version and compares it part by part with Application.ProductVersion. StartUpdate then
 * runs GetLatestVersion.exe from the application folder with the same URL. It asks for elevation
 * through the runas verb when IsVistaOrHigher and IsAdmin show it is needed. Both public methods
 * turn the exceptions they catch (web, number format, process start) into a false return value.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.ComponentModel;
using System.Net;

namespace mFastRen
{
    public class CheckForUpdate
    {
       


        public static bool IsNewVersionAvailable(string updateFileUrl)
        {
            try
            {
                 //read version info from url
                 string versionInfo = GetHtml(updateFileUrl);
                 // Splitting on both \r and \n with empty entries removed means CRLF endings, LF
                 // endings and blank leading lines all leave the first real line in lines[0].
                 string[] lines = (versionInfo).Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                 if (lines.Length > 0)
                 {
                     string[] newVersionNumber = lines[0].Split('.');

                     string[] installedVersionNumber = Application.ProductVersion.Split('.');

                     if (newVersionNumber.Length == 1)
                     {
                         int nv1 = int.Parse(newVersionNumber[0]);
                         int iv1 = int.Parse(installedVersionNumber[0]);

                         return nv1 > iv1;
                     }
                     else if (newVersionNumber.Length == 2)
                     {
                         int nv1 = int.Parse(newVersionNumber[0]);
                         int iv1 = int.Parse(installedVersionNumber[0]);
                         int nv2 = int.Parse(newVersionNumber[1]);
                         int iv2 = int.Parse(installedVersionNumber[1]);


                         // Parts are compared in order: a later part counts only when all earlier
                         // parts are equal, so 2.0 beats 1.9 and 1.10 beats 1.9 because parts are
                         // compared as integers.
                         return nv1 > iv1 || (nv1 == iv1 && nv2 > iv2);
                     }
                     else if (newVersionNumber.Length == 3)
                     {
                         int nv1 = int.Parse(newVersionNumber[0]);
                         int iv1 = int.Parse(installedVersionNumber[0]);
                         int nv2 = int.Parse(newVersionNumber[1]);
                         int iv2 = int.Parse(installedVersionNumber[1]);
                         int nv3 = int.Parse(newVersionNumber[2]);
                         int iv3 = int.Parse(installedVersionNumber[2]);

                         return nv1 > iv1 || (nv1 == iv1 && nv2 > iv2) || (nv1 == iv1 && nv2 == iv2 && nv3 > iv3);
                     }
                     else if (newVersionNumber.Length == 4)
                     {
                         int nv1 = int.Parse(newVersionNumber[0]);
                         int iv1 = int.Parse(installedVersionNumber[0]);
                         int nv2 = int.Parse(newVersionNumber[1]);
                         int iv2 = int.Parse(installedVersionNumber[1]);
                         int nv3 = int.Parse(newVersionNumber[2]);
                         int iv3 = int.Parse(installedVersionNumber[2]);
                         int nv4 = int.Parse(newVersionNumber[3]);
                         int iv4 = int.Parse(installedVersionNumber[3]);


                         return nv1 > iv1 || (nv1 == iv1 && nv2 > iv2) || (nv1 == iv1 && nv2 == iv2 && nv3 > iv3) || (nv1 == iv1 && nv2 == iv2 && nv3 == iv3 && nv4 > iv4);
                     } 
                 
                 }

        }
            catch (WebException) 
            {
                // A failed download or a timeout is treated as no update, so startup continues
                // normally.
                return false;
            }
            catch (FormatException)
            {
                // Reached when a version part is not an integer, for example "1.2b".
                return false;
            }
            // Reached for an empty response or a remote line with more than four parts.
            return false;
        }


        /// <summary>
        /// Launches the updater and returns true as soon as the process has started, without
        /// waiting for it. Returns false if the updater file is missing, or if Process.Start throws
        /// Win32Exception, for example when the elevation prompt is declined.
        /// </summary>
        public static bool StartUpdate(string updateFileUrl)
        {
            
        string updateExe = Path.GetDirectoryName(Application.ExecutablePath) + "\\GetLatestVersion.exe";

        if (!File.Exists(updateExe))
        return false;

        ProcessStartInfo startInfo = new ProcessStartInfo();
        // The runas verb only takes effect when UseShellExecute is true.
        startInfo.UseShellExecute = true;
        startInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
         startInfo.FileName = updateExe;
        // Quoted so the URL reaches the updater as a single argument even if it contains spaces.
        startInfo.Arguments = "\"" + updateFileUrl + "\"";
        
        
        //check version of os
        if (IsVistaOrHigher() && !IsAdmin())
        startInfo.Verb = "runas";

       try
       {
        Process.Start(startInfo);
       }
        catch (Win32Exception)
        {
                return false;
        }
       

        return true;
        }


        private static bool IsVistaOrHigher()
        {
            // Windows Vista reports major version 6, so any major version above 5 counts as Vista
            // or later.
            return Environment.OSVersion.Version.Major > 5;
        }

        /// <summary>
        /// Checks the current process token for the built-in Administrators role; under UAC a
        /// non-elevated administrator reports false, which leads StartUpdate to request runas.
        /// </summary>
        private static bool IsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Reads the whole response body into a string using the system default code page; the 5000
        /// ms timeout limits how long GetResponse waits.
        /// </summary>
        private static string GetHtml(string url)
        {

            WebRequest request = WebRequest.Create(url);
            
            request.Timeout = 5000;
            using (WebResponse response = request.GetResponse())
            {

                using (Stream stream = response.GetResponseStream())
                {

                    using (StreamReader reader = new StreamReader(stream, Encoding.Default))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
