/*
 * Handles one-shot command-line switches first (turn autostart off or on, register file types),
 * each of which ends the process before any window is created. Otherwise it installs a crash
 * handler and talks to an instance that is already running: a folder refresh or a file path is
 * posted to it as an app message, and this process exits if that instance exists. If this process
 * continues, it deletes debug.txt in the working directory and attaches taskbar extensions on
 * Windows 7 or later. It then registers the audio wrapper, makes sure at least one playlist is
 * saved, and runs the main form, showing a crash dialog for any exception that escapes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using  Evmevio.Windows7.WindowsForms;

using Un4seen.Bass;

using WelsaRio;

namespace QPlayer
{
  internal static class Program
  {
    [STAThread]
    private static void Main(string[] args)
    {
      // check startup arguments
      foreach (var arg in args)
      {
        // Switches are matched case-insensitively at any position in args, and the first one found
        // is acted on.
        if (arg.ToLowerInvariant() == "/disablestartwithwindows")
        {
          SettingsBL.AutoLoadWithWindows(false);
          Application.Exit();
          return;
        }
        if (arg.ToLowerInvariant() == "/startwithwindows")
        {
          SettingsBL.AutoLoadWithWindows(true);
          Application.Exit();
          return;
        }
        if (arg.ToLowerInvariant() == "/registerfiletypes")
        {
          SettingsBL.RegisterFileTypes();
          Application.Exit();
          return;
        }
      }

      // Registered before any form exists so that exceptions on the UI thread during Run go to the
      // log and frmCrash.
      Application.ThreadException += Application_ThreadException;

      // call .Net 3.5 code before anything else done
      try
      {
        ".net 3.5 check".Cast<char>()
          .Select(c => c)
          .FirstOrDefault();
      }
      catch (Exception)
      {
        MessageBox.Show("You must install .net framework 3.5 to use QPlayer.", "QPlayer");
        Application.Exit();
        return;
      }

      // check running instance
      var lib = new WindowAPI();
      // refresh folder from external command
      if (args.Length > 1 && args[0].StartsWith("-r"))
      {
        // For "-r <folder>" the folder is posted as a RefreshList message and this process exits
        // right after posting.
        string directory = args[1];
        lib.PostTextToEarlierInstance(AppMessageFilter.AppMessageType.RefreshList, directory);
        Application.Exit();
        return;
      }

      // check file start parameters, when exists and another instance is running
      // player shouldn't restart but open selected file in the playlist
      if (args.Length > 0 && !args[0].StartsWith("/"))
      {
        // Any first argument not starting with "/" is treated as a file to play and is forwarded
        // as PlayFile when another instance is found; otherwise this instance starts and frmMain
        // receives the args.
        if (lib.HandleRunningInstance(false))
        {
          lib.PostTextToEarlierInstance(AppMessageFilter.AppMessageType.PlayFile, args[0]);
          Application.Exit();
          return;
        }
      }
      // otherwise, when another instance is running just show it
      else if (lib.HandleRunningInstance(true))
      {
        // With no arguments or only slash switches, a running instance is found with
        // HandleRunningInstance(true) and this process quits.
        Application.Exit();
        return;
      }

      // delete old debug file
      try
      {
        // The relative path resolves against the working directory, while Logging writes to the
        // startup folder; any failure here is ignored.
        if (File.Exists("./debug.txt"))
          File.Delete("./debug.txt");
      }
      catch (Exception)
      {
      }

      // 6.1 is the Windows 7 version number, so older systems skip the taskbar hookup.
      bool win7OrLater = Environment.OSVersion.Version >= new Version(6, 1);
      if (win7OrLater)
      {
        TaskBarExtensions.Attach();
      }

      Application.EnableVisualStyles();

      // register the Un4seen .Net Framework Wrapper
      BassNet.Registration("user@example.com", "BASS_REGISTRATION_KEY");

      // get first playlists and create if no playlists exists
      var playlists = SettingsBL.GetPlaylists();
      // On first run a default playlist of playable file types is created for the public music
      // folder, falling back to My Music if that folder is missing and to C:\temp if the lookup
      // throws, and it is saved so frmMain finds at least one playlist.
      if (playlists.Count == 0)
      {
        var playlistData = new PlaylistData {FileTypes = Common.PlayableFileTypeFilter(), Name = "My Playlist"};
        playlistData.Folder = Environment.ExpandEnvironmentVariables("%public%\\music");
        try
        {
          if (!Directory.Exists(playlistData.Folder))
          {
            playlistData.Folder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
          }
        }
        catch(Exception)
        {
          playlistData.Folder = "C:\\temp";
        }
        playlists.Add(playlistData);
        SettingsBL.SavePlaylists(playlists);
      }

      try
      {
        // An exception escaping Run is logged, shown modally in frmCrash, and then ends the
        // application.
        Application.Run(new frmMain(args));
      }
      catch (Exception ex)
      {
        Logging.Log(ex.ToString());
        var f = new frmCrash { ExceptionText = ex.ToString() };
        f.ShowDialog();
        Application.Exit();
      }
    }

    /// <summary>
    /// Same crash path for UI-thread exceptions: log the text, show it modally, then exit.
    /// </summary>
    private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
      Logging.Log(e.Exception.ToString());
      var f = new frmCrash { ExceptionText = e.Exception.ToString() };
      f.ShowDialog();
      Application.Exit();
    }
  }
}
