/*
 * Downloads a URL into a new system-named temporary file and returns that file's path to the
 * caller.
 */
using System.IO;
using System.Net;

namespace WelsaRio
{
    public static class WebHelperBL
    {
        public static string DownloadFileToTemporaryPath(string url)
        {
            string path = Path.GetTempFileName();
            using (var client = new WebClient())
            {
                client.DownloadFile(url, path);
            }
            return path;
        }
    }
}
