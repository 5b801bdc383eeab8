/*
 * Integration tests start UpdateServer.exe from the solution's out folder on a free loopback port,
 * serving a release tree built in a temporary folder. Each test then runs Updater.exe under mono
 * with AppData redirected. Each test seeds version values under HKEY_CURRENT_USER for the full and
 * Lite keys, runs the updater, and checks the files it wrote and the dlstat value it left.
 * ServerFixture is shared by the class, so all tests use one server process and one release tree.
 * Each UpdaterTests instance makes its own app-data folder inside that tree.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace Updater.Tests
{
    /// <summary>The stand-in update server on a free port, holding one set of releases.</summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Out is the build output folder holding both executables; Releases is the root handed to
        /// the server, with paths laid out as kind/version/file.
        /// </summary>
        public readonly string Out, Releases;
        public readonly int Port;
        private readonly Process server;

        public ServerFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the folder holding Reader3.sln.
            while (!File.Exists(Path.Combine(dir, "Reader3.sln")))
                dir = Path.GetDirectoryName(dir);
            Out = Path.Combine(dir, "out");
            Releases = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
            Put("winplay/1.5/ASUSVIBE.swf", new string('p', 3000));
            Put("winplay_lite/1.5/ASUSVIBELITE.swf", new string('q', 2000));
            Put("lang/1.2/en_US.xml", "<lang><update>Updating </update></lang>");
            // The setup programs: each notes the arguments it was started with beside itself.
            Directory.CreateDirectory(Path.Combine(Releases, "winsetup/2.0"));
            // Compiles a small program at run time that writes its arguments, joined by spaces, to
            // its own path plus ".started", so tests can see how the updater launched it.
            CompilerParameters cp = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(Releases, "winsetup/2.0/BRIVERIAVibeSetup.exe") };
            CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp, "class S { static void Main(string[] a) { System.IO.File.WriteAllText("
                + "System.Reflection.Assembly.GetEntryAssembly().Location + \".started\", string.Join(\" \", a)); } }");
            Assert.Empty(cr.Errors);
            Directory.CreateDirectory(Path.Combine(Releases, "winsetup_lite/2.0"));
            // The Lite setup is the same program under another name.
            File.Copy(cp.OutputAssembly, Path.Combine(Releases, "winsetup_lite/2.0/BRIVERIAVibeLiteSetup.exe"));

            // Port 0 lets the system choose a free port; the listener is stopped so the server can
            // bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Out, "UpdateServer.exe") + "\" " + Port + " \"" + Releases + "\"") { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart, until the server accepts a connection.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); break; } catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
        }

        private void Put(string name, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Releases, name)));
            File.WriteAllText(Path.Combine(Releases, name), text);
        }

        public void Dispose()
        {
            // Deleting Releases also removes every test's app-data folder made inside it.
            server.Kill();
            Directory.Delete(Releases, true);
        }
    }

    public class UpdaterTests : IClassFixture<ServerFixture>
    {
        private const string Vibe = "software\\briveria\\BRIVERIA Vibe", Lite = "software\\briveria\\BRIVERIA VIBE Lite";
        private readonly ServerFixture server;
        private readonly string folder;

        public UpdaterTests(ServerFixture server)
        {
            this.server = server;
            // A new folder for each test instance, so files left by one test do not reach another.
            string appData = Path.Combine(server.Releases, "app" + Guid.NewGuid().ToString("N"));
            folder = Path.Combine(appData, "Briveria", "BRIVERIA Vibe");
            Directory.CreateDirectory(Path.Combine(folder, "lang"));
            // The local text differs from the server's "Updating " text, so a replacement is
            // visible.
            File.WriteAllText(Path.Combine(folder, "lang", "en_US.xml"), "<lang><update>Update </update></lang>");
            // These versions equal the server's releases (setup 2.0, player 1.5, language 1.2), so
            // by default nothing is newer; tests lower one value to start an update.
            Set(Vibe, "RssServiceU", "http://127.0.0.1:" + server.Port, "Language", "en_US", "Version", "2.0", "Player_AP", "1.5", "Lang_AP", "1.2");
            Set(Lite, "Version", "2.0", "Player_AP", "1.5", "Lang_AP", "1.2");
        }

        private static void Set(string key, params string[] pairs)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                for (int i = 0; i < pairs.Length; i += 2)
                    k.SetValue(pairs[i], pairs[i + 1]);
        }

        private static string Get(string key, string name)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                return (string)k.GetValue(name);
        }

        private void Run(string args = "")
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(server.Out, "Updater.exe") + "\" " + args) { UseShellExecute = false };
            // AppData is set two levels above folder, so the updater's two fixed subfolders lead
            // back to folder.
            psi.EnvironmentVariables["AppData"] = Path.GetDirectoryName(Path.GetDirectoryName(folder));
            // MONO_IOMAP=all makes Mono ignore letter case and backslashes in paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // A hung updater is killed before the assert, so it does not outlive the test.
                bool exited = p.WaitForExit(60000);
                if (!exited)
                    p.Kill();
                Assert.True(exited, "Updater did not exit");
            }
        }

        [Fact]
        public void NothingNewerEndsWithDlstat2()
        {
            Run();
            // dlstat is "2" when nothing newer was found or the downloads finished, "9" when a
            // setup was started and "4" when no server address is set.
            Assert.Equal("2", Get(Vibe, "dlstat"));
            Assert.False(File.Exists(Path.Combine(folder, "ASUSVIBE.swf")));
        }

        [Fact]
        public void NewerPlayerIsDownloadedAndRecorded()
        {
            // 1.0 is below the server's 1.5, so the player is fetched.
            Set(Vibe, "Player_AP", "1.0");
            Run();
            Assert.Equal(new string('p', 3000), File.ReadAllText(Path.Combine(folder, "ASUSVIBE.swf")));
            // No leftover .tmp file may remain next to the downloaded player.
            Assert.False(File.Exists(Path.Combine(folder, "ASUSVIBE.swf.tmp")));
            Assert.Equal("1.5", Get(Vibe, "Player_AP"));
            Assert.Equal("2", Get(Vibe, "dlstat"));
        }

        [Fact]
        public void NewerLanguagePackReplacesTheLanguageFile()
        {
            Set(Vibe, "Lang_AP", "1.0");
            Run();
            Assert.Equal("<lang><update>Updating </update></lang>", File.ReadAllText(Path.Combine(folder, "lang", "en_US.xml")));
            Assert.Equal("1.2", Get(Vibe, "Lang_AP"));
        }

        [Fact]
        public void UpdatesWithoutALanguageFile()
        {
            File.Delete(Path.Combine(folder, "lang", "en_US.xml"));
            // Clearing dlstat makes sure the "2" checked below comes from this run.
            Set(Vibe, "Player_AP", "1.0", "dlstat", "");
            Run();
            Assert.Equal(new string('p', 3000), File.ReadAllText(Path.Combine(folder, "ASUSVIBE.swf")));
            Assert.Equal("2", Get(Vibe, "dlstat"));
        }

        [Fact]
        public void NewerVersionStartsTheDownloadedSetup()
        {
            Set(Vibe, "Version", "1.9");
            Run();
            Assert.Equal("9", Get(Vibe, "dlstat"));
            string started = Path.Combine(folder, "BRIVERIAVibeSetup.exe.started");
            // The setup runs on its own, so this waits up to about 10 s for its .started file.
            for (int i = 0; i < 100 && !File.Exists(started); i++)
                System.Threading.Thread.Sleep(100);
            // "/S" must be the only argument.
            Assert.Equal("/S", File.ReadAllText(started));
        }

        [Fact]
        public void LiteUpdatesItsOwnPlayerAndSetup()
        {
            Set(Lite, "Player_AP", "1.0");
            // The asusvibelite argument makes the updater use the Lite key and Lite file names.
            Run("asusvibelite");
            Assert.Equal(new string('q', 2000), File.ReadAllText(Path.Combine(folder, "ASUSVIBELITE.swf")));
            Assert.Equal("1.5", Get(Lite, "Player_AP"));
            Assert.Equal("2", Get(Lite, "dlstat"));

            // A second run in the same test, now with an older setup version.
            Set(Lite, "Version", "1.0");
            Run("asusvibelite");
            Assert.Equal("9", Get(Lite, "dlstat"));
            Assert.True(File.Exists(Path.Combine(folder, "BRIVERIAVibeLiteSetup.exe")));
        }

        [Fact]
        public void NoServerAddressEndsWithDlstat4()
        {
            // Opened writable; both address values are removed so none is left to use.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Vibe, true))
            {
                k.DeleteValue("RssServiceU", false);
                k.DeleteValue("RssService", false);
            }
            Run();
            Assert.Equal("4", Get(Vibe, "dlstat"));
        }
    }
}
