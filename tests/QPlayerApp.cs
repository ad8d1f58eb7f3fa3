/*
 * Helpers that run the player's main window inside the test process. They point it at a private
 * home folder, generated WAV files and local HTTP, HTTPS and update servers. A module initializer
 * redirects HOME, the XDG folders and PATH before any test code runs, so settings, playlists and
 * helper programs are resolved inside the test run. The servers take free loopback ports, and each
 * Dispose stops its server and resets any process-wide web setting it changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QPlayer;
using WelsaRio;
using Xunit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The C# compiler recognises this attribute by its full name. Defining it here lets Isolate
    /// run as a module initializer on frameworks that do not ship the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests
{
    /// <summary>Gives the test run a home of its own: settings, playlists and the registry stay out of the user's.</summary>
    internal static class TestHome
    {
        /// <summary>
        /// A new GUID per run keeps parallel or repeated runs from sharing settings.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "games-tests", "home-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once when the test assembly loads, before any class in it is used.
        /// </summary>
        [ModuleInitializer]
        internal static void Isolate()
        {
            Directory.CreateDirectory(Folder);
            // Application-data and settings lookups that follow these variables, such as the
            // folder SettingsBL stores playlists in, resolve inside Folder.
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, ".local", "share"));
            // Prepending the repository's stubs/bin makes its programs win over same-named ones
            // installed on the system.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(UpdateServer.RepositoryRoot(), "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>A program on the PATH, in front of the stand-ins, that writes the arguments it gets to a file.</summary>
        public static string RecordingProgram(string name)
        {
            // A new folder per call, so two recording programs with the same name never overwrite
            // each other's record file.
            string folder = Ui.TempFolder();
            string record = Path.Combine(folder, name + ".args");
            // The shell script writes all its arguments on one line. Started as name "x a b", it
            // leaves "a b" in x.args.
            File.WriteAllText(Path.Combine(folder, name), "#!/bin/sh\necho \"$*\" > \"" + record + "\"\n");
            // The script can only run once it is executable, so this waits for chmod to finish.
            Process.Start("chmod", "+x \"" + Path.Combine(folder, name) + "\"").WaitForExit();
            // Prepended after the initializer's stubs/bin entry, so this folder is searched first.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            return record;
        }

        /// <summary>Answers Mono's open or save file dialog with a file.</summary>
        public static Action<Form> FileDialogAnswer(string path)
        {
            return dialog =>
            {
                // The last ComboBox found is taken as the file-name box. The type is compared
                // exactly, so subclasses are skipped, and a dialog without one is left untouched.
                Control fileName = Ui.AllControls(dialog).LastOrDefault(c => c.GetType() == typeof(ComboBox));
                if (fileName == null) return;
                fileName.Text = path;
                // Pressing the accept button closes the dialog with the typed path as its result.
                dialog.AcceptButton.PerformClick();
            };
        }
    }

    /// <summary>
    /// The test host stands for QPlayer.exe: its folder gets what the build puts beside the program (the bass.dll
    /// placeholder, appdate.exe), since the program looks for them beside Application.ExecutablePath.
    /// </summary>
    internal static class ProgramFolder
    {
        /// <summary>
        /// The test host's startup folder plays the program folder, so this is where
        /// Application.ExecutablePath looks.
        /// </summary>
        public static readonly string Path = Application.StartupPath;

        /// <summary>
        /// The static constructor runs on first access to ProgramFolder. QPlayerWindow reads Path
        /// before creating the form to force the copies first.
        /// </summary>
        static ProgramFolder()
        {
            foreach (string platform in new[] { "x64", "x86" })
            {
                Directory.CreateDirectory(System.IO.Path.Combine(Path, platform));
                // Overwriting keeps the copies current when the folder survives from an earlier
                // run.
                File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, platform, "bass.dll"), System.IO.Path.Combine(Path, platform, "bass.dll"), true);
            }
            File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appdate.exe"), System.IO.Path.Combine(Path, "appdate.exe"), true);
        }
    }

    internal static class Music
    {
        /// <summary>A silent 16-bit mono WAV file of the given length (8000 samples a second).</summary>
        public static string Wav(string folder, string relativePath, double seconds)
        {
            string path = Path.Combine(folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The sample count is truncated, then doubled for 2 bytes a sample: 30 seconds gives
            // 240000 samples, or 480000 data bytes.
            int data = (int)(seconds * 8000) * 2;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF size counts everything after this field: the 36 header bytes that follow,
                // plus the data.
                writer.Write(36 + data);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // Format chunk: 16 bytes long, PCM (1), one channel, 8000 samples a second, 16000
                // bytes a second, 2-byte blocks, 16 bits per sample.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(16000);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(data);
                // Zero bytes are silence in 16-bit PCM.
                writer.Write(new byte[data]);
            }
            return path;
        }

        /// <summary>A music folder: two albums of WAV files, the first with a picture.</summary>
        public static string Library(double seconds = 30)
        {
            string folder = Ui.TempFolder();
            // Two files share Artist/Album One and one sits alone under Other, so tests see two
            // albums with different folder depths.
            Wav(folder, "Artist/Album One/01 First.wav", seconds);
            Wav(folder, "Artist/Album One/02 Second.wav", seconds);
            Wav(folder, "Other/03 Third.wav", seconds);
            using (var picture = new System.Drawing.Bitmap(20, 20))
                picture.Save(Path.Combine(folder, "Artist/Album One/album_thumb.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
            return folder;
        }

        public static void UsePlaylists(params string[] folders)
        {
            // One playlist per folder, named after the folder's last part, showing WAV and MP3
            // files. These playlists replace whatever was saved before.
            SettingsBL.SavePlaylists(folders.Select(f => new PlaylistData { Name = Path.GetFileName(f), Folder = f, FileTypes = new[] { "*.wav", "*.mp3" } }).ToList());
            // Clearing the last folder and the memory list keeps a window from restoring state
            // left by an earlier test.
            WelsaRio.Properties.Settings.Default.LastPlaylistFolder = string.Empty;
            WelsaRio.Properties.Settings.Default.MemoryListFiles = null;
        }
    }

    /// <summary>QPlayer's main window as Program starts it, with what the tests reach inside it.</summary>
    internal sealed class QPlayerWindow : IDisposable
    {
        public readonly frmMain Form;

        public QPlayerWindow(params string[] args)
        {
            Assert.NotNull(ProgramFolder.Path);
            // Passing args lets tests start the window as if files or switches had been given on
            // the command line.
            Form = new frmMain(args);
            Form.Show();
            // The constructor waits up to 5000 ms for the playlist to fill. DoEvents then handles
            // the messages queued meanwhile, so tests start from a settled window.
            Ui.WaitFor(() => List.listBoxPlaylist.Items.Count > 0, 5000);
            Application.DoEvents();
        }

        public Player Player => Ui.Get<Player>(Form, "player1");
        public Playlist Playlist => Ui.Get<Playlist>(Form, "playlist");
        public PLFileListBox List => Playlist.plFileListBox1;
        public ListBox Memory => List.listBoxMemory;
        public string Title => Form.Text;
        public string Status => Ui.Get<Label>(Player, "labelStatusText").Text;
        public string Position => Ui.Get<Label>(Player, "labelPosition").Text;

        public PlaylistFile[] Files => List.listBoxPlaylist.Items.Cast<PlaylistFile>().ToArray();

        /// <summary>
        /// Gives -1 for a missing name. Select then sets SelectedIndex to -1, which leaves nothing
        /// selected.
        /// </summary>
        public int IndexOf(string name) => Array.FindIndex(Files, f => Path.GetFileName(f.Path) == name);

        public void Select(string name)
        {
            List.listBoxPlaylist.ClearSelected();
            List.listBoxPlaylist.SelectedIndex = IndexOf(name);
        }

        public void PlayFromList(string name)
        {
            Select(name);
            // The list's private double-click handler is called directly, as a user double-click
            // would call it.
            Ui.Call(List, "listBoxPlaylist_DoubleClick", List.listBoxPlaylist, EventArgs.Empty);
        }

        /// <summary>
        /// Null while nothing is playing, so a test can assert playback stopped as well as which
        /// file plays.
        /// </summary>
        public string Playing => Player.IsPlaying ? Path.GetFileName(Player.filename) : null;

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }

    /// <summary>Serves one file at its URL on this machine, as a web server of the user's would.</summary>
    internal sealed class WebFile : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public WebFile(string name, byte[] body)
        {
            // A fresh free port per instance lets several WebFiles run at once.
            string prefix = "http://127.0.0.1:" + UpdateServer.FreePort() + "/";
            Url = prefix + name;
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Every request gets the same body whatever its path. The background thread keeps the
            // process from hanging at exit, and Close in Dispose makes GetContext throw, which
            // ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>Serves one file over https on this machine, with a certificate of its own that the test run accepts.</summary>
    internal sealed class SecureWebFile : IDisposable
    {
        private readonly Process process;
        public readonly string Url;

        public SecureWebFile(string name, string text)
        {
            string folder = Ui.TempFolder();
            File.WriteAllText(Path.Combine(folder, name), text);
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 1 -keyout key.pem -out cert.pem")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardError = true
            }).WaitForExit();
            int port = UpdateServer.FreePort();
            // The generated Python server serves the working folder over TLS, so the written file
            // is reachable at its name.
            File.WriteAllText(Path.Combine(folder, "serve.py"), "import http.server, ssl\n" +
                "server = http.server.HTTPServer(('127.0.0.1', " + port + "), http.server.SimpleHTTPRequestHandler)\n" +
                "context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)\ncontext.load_cert_chain('cert.pem', 'key.pem')\n" +
                "server.socket = context.wrap_socket(server.socket, server_side=True)\nserver.serve_forever()\n");
            process = Process.Start(new ProcessStartInfo("python3", "serve.py") { WorkingDirectory = folder, UseShellExecute = false });
            // The port is polled until it accepts connections, so the test fails here with a
            // message if the server never starts.
            Assert.True(Ui.WaitFor(() => UpdateServer.CanConnect(port)), "the https server did not start");
            // Every certificate is accepted process-wide while this object lives. Dispose resets
            // the callback to null.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            Url = "https://127.0.0.1:" + port + "/" + name;
        }

        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            // Python's serve_forever never returns, so the server has to be killed, then waited
            // for.
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>The update and error-report server stand-in (stubs/updates/server.py), as the programs' proxy.</summary>
    internal sealed class UpdateServer : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// OutputDataReceived fires on another thread, so reads and appends share a lock.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        public readonly int Port = FreePort();

        public UpdateServer(string newestVersion)
        {
            string script = Path.Combine(RepositoryRoot(), "stubs", "updates", "server.py");
            // The script gets the newest version to report and the port to listen on.
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + newestVersion + " " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            // Standard error is read asynchronously so it never fills up, but it is not stored.
            process.BeginErrorReadLine();
            Assert.True(Ui.WaitFor(() => CanConnect(Port)), "the update server did not start");
            // With the server as the default proxy, any WebRequest or WebClient that uses it
            // reaches this server whatever host the URL names.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port. The probe is stopped at once, so the port
            // is free again for the caller.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// True once something on loopback accepts a TCP connection at the port; a refused
        /// connection gives false.
        /// </summary>
        public static bool CanConnect(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static string RepositoryRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output until the folder holding Games.sln. Reaching the
            // file-system root without it ends in an exception.
            while (!File.Exists(Path.Combine(folder, "Games.sln")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            return folder;
        }

        public void Dispose()
        {
            // The default proxy is reset first, so later requests no longer go to a server that is
            // about to stop.
            WebRequest.DefaultWebProxy = null;
            // The server may already have exited, for example after failing, and Kill would throw
            // on an exited process.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}
