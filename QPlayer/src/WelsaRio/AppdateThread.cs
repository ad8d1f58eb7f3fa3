using System;
using System.Net;
using System.Threading;

namespace WelsaRio
{
    /// <summary>
    /// Checks for a newer version and downloads it in the background; reports through its events, from its thread.
    /// An aborted check reports nothing; its thread ends with its request (a web request cannot be interrupted).
    /// </summary>
    public class AppdateThread
    {
        public delegate void NewUpdateAvailableHandler(string zipFilename);
        public delegate void NoUpdatesAvailableHandler(string reasonText);

        public event NewUpdateAvailableHandler NewUpdateAvailable;
        public event NoUpdatesAvailableHandler NoUpdatesAvailable;

        private volatile Thread thread;

        public void CheckAndDownloadUpdates(string prefix, string targetFile)
        {
            // A previous thread then no longer matches the field, so its results are dropped.
            Abort();
            thread = new Thread(() => CheckAndDownload(prefix, targetFile));
            thread.Name = "QPlayer update thread";
            // Background, so an unfinished check does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        public void Abort()
        {
            // Clearing the field is all aborting does; the thread runs on but reports nothing.
            thread = null;
        }

        private void CheckAndDownload(string prefix, string targetFile)
        {
            string reason;
            try
            {
                string updateFile;
                if (AppdateBL.IsNewVersionAvailable(prefix, out updateFile, out reason))
                {
                    using (var client = new WebClient())
                    {
                        client.DownloadFile(updateFile, targetFile);
                    }
                    // Only the most recently started thread reports. An aborted one still finishes
                    // its download.
                    if (NewUpdateAvailable != null && thread == Thread.CurrentThread)
                        NewUpdateAvailable(targetFile);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including version parsing and the download, is reported through
                // NoUpdatesAvailable.
                reason = "Cannot update: " + ex.Message;
            }
            if (NoUpdatesAvailable != null && thread == Thread.CurrentThread)
                NoUpdatesAvailable(reason);
        }
    }
}
