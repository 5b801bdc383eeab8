using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Win32;
using Obsaza.Utility;
using VelteTro.Entity;
using VelteTro.Handler;
using Xunit;

namespace GarnoVik.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Each row is the installed version, the offered version, and whether isNew counts the
        /// installed one as current: equal or higher is current, and missing parts count as zero,
        /// so 1.2 trails 1.2.1.
        /// </summary>
        [Theory]
        [InlineData("1.2.3", "1.2.3", true)]
        [InlineData("1.3.0", "1.2.9", true)]
        [InlineData("1.5", "2.0", false)]
        [InlineData("1.2", "1.2.1", false)]
        [InlineData("0", "2.0", false)]
        [InlineData("2.0", "0", true)]
        public void VersionCheckerIsNewSaysWhetherTheInstalledOneIsCurrent(string installed, string offered, bool current)
        {
            Assert.Equal(current, VersionChecker.isNew(installed, offered));
        }

        [Fact]
        public void SimplyDownload1ReturnsNGWhenTheServerRefusesTheFile()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // Answers only the first request, with 403 Forbidden, then closes the response.
            server.BeginGetContext(r => { HttpListenerContext c = server.EndGetContext(r); c.Response.StatusCode = 403; c.Response.Close(); }, null);
            string file = Path.GetTempFileName();
            // Runs on a task so the test can give up after 30 seconds instead of hanging if the
            // call keeps retrying.
            Task<SimpleHttp.STATUS> download = Task.Run(() => SimpleHttp.SimplyDownload1(url + "setup.exe", file, 1, 0, true));
            Assert.True(download.Wait(30000), "SimplyDownload1 is still retrying");
            Assert.Equal(SimpleHttp.STATUS.NG, download.Result);
            server.Close();
            File.Delete(file);
        }

        [Fact]
        public void Rc4RoundTripsThroughHexAndBase64()
        {
            string hex = Rc4.HexRC4("secret text", "KEY");
            Assert.Matches("^[0-9A-F]+$", hex);
            Assert.Equal("secret text", Rc4.DeHexRC4(hex, "KEY"));
            byte[] bytes = Convert.FromBase64String(Rc4.StrRC4("secret text", "KEY"));
            // RC4 XORs a key stream, so applying it again with the same key to the Base64-decoded
            // output restores the text.
            Rc4.ByteRC4(ref bytes, System.Text.Encoding.ASCII.GetBytes("KEY"));
            Assert.Equal("secret text", System.Text.Encoding.ASCII.GetString(bytes));
        }

        [Fact]
        public void SimpleBase64EncodesUtf8AndDecodesBack()
        {
            Assert.Equal("w6lhYg==", SimpleBase64.Encode("éab"));
            Assert.Equal("éab", SimpleBase64.Decode("w6lhYg=="));
            // Input that is not Base64 decodes to an empty string rather than throwing.
            Assert.Equal("", SimpleBase64.Decode("not base64!"));
        }

        [Fact]
        public void SimpleEncryptRoundTripsWithAndWithoutKey()
        {
            // The text mixes XML, CJK characters and the control character U+0002, so non-ASCII
            // and control characters must survive the round trip.
            string plain = "<a>日本\u0002x</a>";
            string noKey = SimpleEncrypt.StringEncrypt(plain);
            string withKey = SimpleEncrypt.StringEncrypt(plain, "pw");
            Assert.NotEqual(plain, noKey);
            Assert.NotEqual(noKey, withKey);
            Assert.Equal(plain, SimpleEncrypt.StringDecrypt(noKey));
            Assert.Equal(plain, SimpleEncrypt.StringDecrypt(withKey, "pw"));
            // A wrong key must not give the plain text back, while an empty key must still
            // round-trip.
            Assert.NotEqual(plain, SimpleEncrypt.StringDecrypt(withKey, "other"));
            Assert.Equal(plain, SimpleEncrypt.StringDecrypt(SimpleEncrypt.StringEncrypt(plain, ""), ""));
        }

        [Fact]
        public void SystemInfoToXmlStringListsEveryTag()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(new SystemInfo().toXmlString());
            Assert.Equal("system", doc.DocumentElement.Name);
            // The system element must have 16 children; the tag names are checked exactly as
            // spelled.
            Assert.Equal(16, doc.DocumentElement.ChildNodes.Count);
            Assert.NotNull(doc.DocumentElement.SelectSingleNode("Processor_Name"));
            Assert.NotNull(doc.DocumentElement.SelectSingleNode("ComputerSystemProduct_IdentifyingNumbe"));
        }

        [Fact]
        public void OSCodeIsNegatedOn64Bit()
        {
            int code = OSInfo.GetOSCode();
            // The code is negative exactly when the OS is 64-bit, and its absolute value must be
            // one of the listed codes.
            Assert.Equal(Environment.Is64BitOperatingSystem, code < 0);
            Assert.Contains(Math.Abs(code), new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 999 });
        }

        [Fact]
        public void MachineInfoIsStoredOnFirstCallAndReadBackOnTheSecond()
        {
            // Removing MachineInfo forces the first call to build and store it; the second
            // result's version must show Version 3.1.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("software\\briveria\\BRIVERIA Vibe");
            key.DeleteValue("MachineInfo", false);
            key.SetValue("Version", "3.1");

            MachineInfo first = MachineInfoHandler.getMachineInfo();
            string stored = RegistryHandler.GetBriveriaBrivetixArenaValue("MachineInfo");
            Assert.NotEqual("", stored);

            // The second call must leave the stored value unchanged and give the same CPU, MAC and
            // UUID.
            MachineInfo second = MachineInfoHandler.getMachineInfo();
            Assert.Equal(stored, RegistryHandler.GetBriveriaBrivetixArenaValue("MachineInfo"));
            Assert.Equal(first.CpuID, second.CpuID);
            Assert.Equal(first.MacAddress, second.MacAddress);
            Assert.Equal(first.UUID, second.UUID);
            Assert.Equal("3.1", second.version);
            // Removes both values so later runs again start with no stored machine info.
            key.DeleteValue("MachineInfo", false);
            key.DeleteValue("Version", false);
        }
    }
}
