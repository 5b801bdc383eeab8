using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Obsaza.Utility;
using TalriLor;
using VelteTro.Handler;
using Xunit;

namespace DraveLor.Tests
{
    /// <summary>
    /// Starts the stand-in storage service on a free port and points the program's portal
    /// setting at it.
    /// </summary>
    public class StandIn : IDisposable
    {
        public readonly string Out, Url;
        private readonly Process server;

        public StandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds Reader3.sln, so the solution
            // file must lie in some ancestor folder.
            while (!File.Exists(Path.Combine(dir, "Reader3.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            Out = Path.Combine(dir, "out") + "/";
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the server process can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The accounts are given as user=password pairs: tom with tom123, and ann with a
            // password holding & and +, which the CAS test uses.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Out + "StorageServer.exe\" " + port + " tom=tom123 ann=p&w+d") { UseShellExecute = false, RedirectStandardOutput = true });
            ManualResetEventSlim ready = new ManualResetEventSlim();
            // The first line the server prints marks it as listening; Wait returns then or after
            // 20 seconds, whichever comes first.
            server.OutputDataReceived += (s, e) => ready.Set();
            server.BeginOutputReadLine();
            ready.Wait(20000);
            Url = "http://127.0.0.1:" + port;
            RegistryHandler.SetBriveriaBrivetixArenaValue("ServicePortalURL", Url);
        }

        public void Dispose()
        {
            // Runs once, after all tests in the class are done; uploads from earlier tests stay on
            // the server until then, which is why each test uploads into its own server folder
            // name.
            server.Kill();
        }
    }

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh work folder, while the
    /// StandIn fixture and its stored uploads are shared.
    /// </summary>
    public class CommanderTests : IClassFixture<StandIn>, IDisposable
    {
        private readonly StandIn standIn;
        /// <summary>
        /// A GUID-named folder under the temp path keeps repeated or parallel runs apart; Dispose
        /// deletes it with everything in it.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "dravelor-" + Guid.NewGuid().ToString("N"));

        public CommanderTests(StandIn standIn)
        {
            this.standIn = standIn;
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        private string Run(params string[] args)
        {
            // Each argument is wrapped in double quotes, so paths and passwords with spaces or &
            // stay one argument; quotes inside an argument are not escaped.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + standIn.Out + "DraveLor.exe\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true };
            // Tells Mono to map Windows-style paths and case-insensitive names, so the program's
            // file handling works on this platform.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>A folder with a 40000-byte file, a hidden file and a subfolder with a file.</summary>
        private string Tree()
        {
            string dir = Path.Combine(work, "tree");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            byte[] data = new byte[40000];
            // Seed 3 gives the same 40000 bytes on every run.
            new Random(3).NextBytes(data);
            File.WriteAllBytes(Path.Combine(dir, "a.bin"), data);
            // The dot prefix makes this a hidden file by Unix convention; the upload and download
            // tests check that it is left out.
            File.WriteAllText(Path.Combine(dir, ".hidden"), "not for upload");
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "in the subfolder");
            return dir;
        }

        private string NewFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(work, name), text);
            return Path.Combine(work, name);
        }

        private XmlDocument Browse(string user, string command, string rootID)
        {
            // The program writes its browse result to this file; every call reuses the same path
            // and overwrites it.
            string xml = Path.Combine(work, "browse.xml");
            // Only two accounts are handled: auto logs in with the password auto, and every other
            // user with tom123.
            Assert.Contains("Browsing successfully", Run(user, user == "auto" ? "auto" : "tom123", command, xml, rootID));
            XmlDocument doc = new XmlDocument();
            doc.Load(xml);
            return doc;
        }

        private string IdOf(string xpath)
        {
            // Browses tom's whole store from the top with utilitybrowse, which nests subfolders,
            // and returns the id of the first node the XPath matches; a missing node ends the test
            // with a null reference exception.
            XmlElement item = (XmlElement)Browse("tom", "utilitybrowse", "").SelectSingleNode(xpath);
            return item.GetAttribute("id");
        }

        [Fact]
        public void FewerThanFiveArgumentsPrintTheUsage()
        {
            // Four arguments are one short of the five needed, so only the usage text is expected.
            Assert.Contains("Arguments: userid password command", Run("tom", "tom123", "upload", work));
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            // Argument order is user, password, command, local path and server folder name.
            string output = Run("tom", "wrong", "upload", NewFile("x.txt", "x"), "Refused");
            Assert.Contains("RequestServiceGateway Fail:userid or password error", output);
            Assert.DoesNotContain("Uploading successfully", output);
        }

        [Fact]
        public void AMissingPathIsReported()
        {
            Assert.Contains("File or Folder not existed", Run("tom", "tom123", "upload", Path.Combine(work, "none"), "Missing"));
        }

        [Fact]
        public void UploadedFolderSkipsHiddenFilesAndKeepsSubfolders()
        {
            Assert.Contains("Complete!", Run("tom", "tom123", "upload", Tree(), "Folders"));
            XmlNode tree = Browse("tom", "utilitybrowse", "").SelectSingleNode("browse/folder[@display='Folders']/folder[@display='tree']");
            Assert.Equal("40000", ((XmlElement)tree.SelectSingleNode("file[@display='a.bin']")).GetAttribute("size"));
            Assert.NotNull(tree.SelectSingleNode("folder[@display='sub']/file[@display='b.txt']"));
            // Two children, a.bin and sub, show that .hidden was not uploaded.
            Assert.Equal(2, tree.ChildNodes.Count);
        }

        [Fact]
        public void BrowseListsOneFolderLevel()
        {
            Run("tom", "tom123", "upload", NewFile("listed.txt", "listed"), "Browsed");
            XmlElement folder = (XmlElement)Browse("tom", "browse", "").SelectSingleNode("browse/folder[@display='Browsed']");
            // Plain browse lists one level: the new folder shows no children until it is browsed
            // again by its own id.
            Assert.False(folder.HasChildNodes);
            XmlElement file = (XmlElement)Browse("tom", "browse", folder.GetAttribute("id")).SelectSingleNode("browse/file");
            Assert.Equal("listed.txt", file.GetAttribute("display"));
            // 6 is the byte length of the text listed.
            Assert.Equal("6", file.GetAttribute("size"));
        }

        [Fact]
        public void DownloadedFileEqualsTheOriginal()
        {
            string file = NewFile("down.txt", "bytes to fetch back");
            Run("tom", "tom123", "upload", file, "DownFile");
            string copy = Path.Combine(work, "copy.txt");
            Assert.Contains("Downloading successfully", Run("tom", "tom123", "download", copy, IdOf("//folder[@display='DownFile']/file")));
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
        }

        [Fact]
        public void DownloadedFolderEqualsTheOriginal()
        {
            string tree = Tree();
            Run("tom", "tom123", "upload", tree, "DownFolder");
            string copy = Path.Combine(work, "copy");
            Run("tom", "tom123", "download", copy, IdOf("//folder[@display='DownFolder']/folder"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(tree, "a.bin")), File.ReadAllBytes(Path.Combine(copy, "a.bin")));
            Assert.Equal("in the subfolder", File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));
            Assert.False(File.Exists(Path.Combine(copy, ".hidden")));
        }

        [Fact]
        public void UploadWithOReplacesAnExistingFile()
        {
            string file = NewFile("same.txt", "first");
            Run("tom", "tom123", "upload", file, "Overwrite");
            File.WriteAllText(file, "second version");
            // Without /o, a second upload under the same name is refused; with /o it replaces the
            // file, and the download then shows the new text.
            Assert.Contains("File already existed error!", Run("tom", "tom123", "upload", file, "Overwrite"));
            Assert.Contains("Uploading successfully", Run("tom", "tom123", "upload", file, "Overwrite", "/o"));
            string copy = Path.Combine(work, "copy.txt");
            Run("tom", "tom123", "download", copy, IdOf("//folder[@display='Overwrite']/file[@display='same.txt']"));
            Assert.Equal("second version", File.ReadAllText(copy));
        }

        [Fact]
        public void PhotoUploadGoesIntoAnAlbumThatPhotoBrowseLists()
        {
            Run("tom", "tom123", "photoupload", NewFile("photo.jpg", "jpeg bytes"), "Album");
            // The two - arguments fill the path and root id slots; the pattern expects a numeric
            // id, album and name joined by a backslash, and 10, the byte length of the text jpeg
            // bytes.
            Assert.Matches(@"file \d+ Album\\photo\.jpg 10", Run("tom", "tom123", "photobrowse", "-", "-"));
        }

        [Fact]
        public void AutoActivatesThisMachineWithItsOwnStorage()
        {
            // The auto account works on storage apart from tom's, so tom's browse must not see
            // AutoFolder.
            Assert.Contains("Uploading successfully", Run("auto", "auto", "upload", NewFile("auto.txt", "auto"), "AutoFolder"));
            Assert.NotNull(Browse("auto", "browse", "").SelectSingleNode("browse/folder[@display='AutoFolder']"));
            Assert.Null(Browse("tom", "browse", "").SelectSingleNode("browse/folder[@display='AutoFolder']"));
        }

        [Fact]
        public void GatewayGivesTokensStatisticsAndContent()
        {
            string file = NewFile("stat.txt", "twelve bytes");
            Run("tom", "tom123", "upload", file, "Stats");
            GarnoVik.ServicePortal portal = new GarnoVik.ServicePortal(standIn.Url, "tom", "tom123");
            // Must run before the gateway is built, since it sets serviceGatewayURL.
            portal.requestServiceGateway();
            GarnoVik.ServiceGateway gateway = new GarnoVik.ServiceGateway(portal.serviceGatewayURL, "tom", "tom123");
            string token = gateway.requestToken(MachineInfoHandler.getMachineInfo(), "");
            Assert.NotEqual("", token);

            // A null return marks success here; the statistics land in fileStatList, where the
            // Stats folder must total 12, the byte length of twelve bytes.
            Assert.Null(gateway.getFileStatistics("tom", token, "en_US"));
            GarnoVik.ServiceGatewayFileStatistics stat = gateway.fileStatList.Cast<GarnoVik.ServiceGatewayFileStatistics>().Single(s => s.display == "Stats");
            Assert.Equal(12, stat.total);

            // A wrong password yields an empty token rather than an exception.
            Assert.Equal("", new GarnoVik.ServiceGateway(portal.serviceGatewayURL, "tom", "wrong").requestToken(MachineInfoHandler.getMachineInfo(), ""));
        }

        [Fact]
        public void CasLoginGivesTicketsAndRssGivesTheRegion()
        {
            string tgt = new CasServer(standIn.Url + "/cas/tickets", "tom", "tom123").GetTgt();
            // The ticket-granting ticket comes back as a URL under the tickets endpoint, and a
            // service ticket requested with it starts with ST-.
            Assert.StartsWith(standIn.Url + "/cas/tickets/TGT-", tgt);
            Assert.StartsWith("ST-", new CasServer(standIn.Url + "/cas/tickets", "tom", "tom123").getServiceTicket(tgt));
            Assert.Null(new CasServer(standIn.Url + "/cas/tickets", "tom", "wrong").GetTgt());
            // ann's password holds & and +, so this passes only if the credentials reach the
            // server intact.
            Assert.StartsWith(standIn.Url + "/cas/tickets/TGT-", new CasServer(standIn.Url + "/cas/tickets", "ann", "p&w+d").GetTgt());

            string region = new RssService(standIn.Url + "/", "ST").GetRegion();
            Assert.NotEmpty(region);
        }
    }
}
