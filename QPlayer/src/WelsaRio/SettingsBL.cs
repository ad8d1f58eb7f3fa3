/*
 * Keeps what must survive a restart. Playlists live in an XML file under the application-data
 * folder. Window bounds, shuffle and the last playlist position live in the application settings.
 * Per-user registry entries start the program with Windows and open file types with it.
 * GetPlaylists and SavePlaylists round-trip through PlaylistData's XElement constructor and
 * Export. ApplyWindowSettings reads back what SaveWindowSettings stored, and SaveWindowSettings is
 * the only method here that persists the settings with Save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using QPlayer;
using WelsaRio.Properties;

namespace WelsaRio
{
    /// <summary>
    /// The settings that outlive the program: playlists, window, colours, and the registry keys of Windows.
    /// </summary>
    public static class SettingsBL
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ClassesKey = @"Software\Classes";
        private const string FileTypeName = "QPlayer.File";

        /// <summary>
        /// Recomputed on each access as ApplicationData\QPlayer\Playlists.xml, so the load and save
        /// paths can never differ.
        /// </summary>
        private static string PlaylistsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QPlayer", "Playlists.xml"); }
        }

        public static List<PlaylistData> GetPlaylists()
        {
            // A first run has no file yet and gets an empty list rather than an exception.
            if (!File.Exists(PlaylistsFile))
                return new List<PlaylistData>();
            // FileShare.ReadWrite lets the read succeed while another handle still has the file
            // open for writing.
            using (var stream = new FileStream(PlaylistsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return XElement.Load(stream).Elements("Playlist").Select(el => new PlaylistData(el)).ToList();
            }
        }

        public static void SavePlaylists(List<PlaylistData> playlists)
        {
            // Saving would fail if the QPlayer folder did not exist; CreateDirectory does nothing
            // when it is already there.
            Directory.CreateDirectory(Path.GetDirectoryName(PlaylistsFile));
            // The whole file is rewritten each time. An empty list writes an empty Playlists
            // element, which GetPlaylists reads back as zero playlists.
            new XElement("Playlists", playlists.Select(pl => pl.Export())).Save(PlaylistsFile);
        }

        public static double Transparency
        {
            get { return Settings.Default.Transparency; }
        }

        /// <summary>
        /// Colour 1-9 of the settings dialog as saved, the program's own colours until then.
        /// </summary>
        public static Color GetDefaultColor(int n)
        {
            // The value is looked up by name, so n = 3 reads the setting called Color3.
            return (Color)Settings.Default["Color" + n];
        }

        public static void ApplyWindowSettings(frmMain form, Player player)
        {
            Rectangle bounds = Settings.Default.WindowBounds;
            // Saved bounds are used only if they are non-empty and overlap some screen's working
            // area. Bounds saved on a monitor that is now unplugged touch no screen, so the form
            // keeps its default start position.
            if (bounds.Width > 0 && bounds.Height > 0 && Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = bounds;
            }
            form.Opacity = Transparency;
            player.Shuffle = Settings.Default.Shuffle;
        }

        public static void SaveWindowSettings(frmMain form, Player player, PLFileListBox list)
        {
            // When the window is minimized or maximized, Bounds is not its normal size, so
            // RestoreBounds is saved instead and the next start opens at the normal size.
            Settings.Default.WindowBounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            Settings.Default.Shuffle = player.Shuffle;
            // With no tab selected the previous folder and indexes stay as they were saved before.
            if (list.SelectedTab != null)
            {
                Settings.Default.LastPlaylistFolder = list.SelectedTab.playlistData.Folder;
                Settings.Default.LastPlaylistIndex = list.GetFirstSelectedIndex(list.listBoxPlaylist);
                Settings.Default.LastPlaylistFirstIndex = list.listBoxPlaylist.TopIndex;
            }
            Settings.Default.LastPlaylistTopIndex = list.Tabs.GetTopIndex();
            Settings.Default.Save();
        }

        public static void AutoLoadWithWindows(bool enable)
        {
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                // The value is named after the assembly, so DeleteValue below removes the same
                // entry. The quoted path keeps spaces intact, and /min is passed on the command
                // line.
                if (enable)
                    run.SetValue(Assembly.GetExecutingAssembly().GetName().Name, "\"" + Application.ExecutablePath + "\" /min");
                else
                    run.DeleteValue(Assembly.GetExecutingAssembly().GetName().Name, false);
            }
        }

        /// <summary>
        /// Opens the playable file types with this program.
        /// </summary>
        public static void RegisterFileTypes()
        {
            // HKCU\Software\Classes registers for the current user only, with no elevation. The
            // shell replaces %1 with the opened file's path.
            using (RegistryKey command = Registry.CurrentUser.CreateSubKey(ClassesKey + "\\" + FileTypeName + @"\shell\open\command"))
            {
                command.SetValue(string.Empty, "\"" + Application.ExecutablePath + "\" \"%1\"");
            }
            // Distinct keeps an extension listed twice from being written twice. Each extension
            // key's default value points at the QPlayer.File type whose open command is set above.
            foreach (string extension in Common.PlayableFiletypes.Distinct())
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ClassesKey + "\\" + extension))
                {
                    key.SetValue(string.Empty, FileTypeName);
                }
            }
        }
    }
}
