/*
 * Starts the application by first checking for a newer version, before any window is shown. If the
 * user agrees and the updater starts, it returns without opening the main form; otherwise it runs
 * frmMain with the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace mFastRen
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string updateFileUrl = "http://updates.example/mfastren/update.txt";

            if (CheckForUpdate.IsNewVersionAvailable(updateFileUrl)
                && MessageBox.Show("Newer version of mFastRen is available. Do you want to install it?","mFastRen" ,MessageBoxButtons.YesNo)== DialogResult.Yes)
              
            {
                // If the updater cannot be launched, startup falls through to the normal user
                // interface.
                if (CheckForUpdate.StartUpdate(updateFileUrl))
                {
                    Application.Exit();
                    return;
                }
            }
         
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args));
        }
    }
}
