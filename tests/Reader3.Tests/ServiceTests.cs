/*
 * Tests the reader's non-window services against a scratch My Books folder under My Documents,
 * named with the process id. The MyBooks fixture writes the relative MyBooksPath registry value
 * before UserPreference.GetInstance is first called, keeps the result in the static Pref for the
 * tests, and deletes the scratch tree at the end. Tests that change the registry value set it back
 * in finally, so later tests and new preferences agree with the shared one. The services covered
 * are folder layout and path storage, string encryption, messages, the folder list, key files, the
 * profile, the log, URL aliases and the single-reader guard.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Reader3.Tests
{
    public class ServiceTests : IClassFixture<ServiceTests.MyBooks>
    {
        /// <summary>
        /// Per-user settings key. Its MyBooksPath value is stored relative to My Documents unless
        /// it carries a drive, as the tests below show.
        /// </summary>
        const string SettingsKey = @"Software\JALLELIX\jallelix.BookReader3J\Settings";
        static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        /// <summary>
        /// The process id keeps concurrent runs apart. The leading backslash lets the name be
        /// appended straight to the My Documents path.
        /// </summary>
        static readonly string TestRoot = @"\R3Tests-" + Process.GetCurrentProcess().Id;
        /// <summary>
        /// Set by the fixture. xUnit builds a class fixture before any test of the class runs, so
        /// every test here can read it.
        /// </summary>
        static UserPreference Pref;

        // The reader's folders for the whole run: My Books under My Documents, fixed before
        // anything asks UserPreference for them.
        public class MyBooks : IDisposable
        {
            public MyBooks()
            {
                // A relative value, so the library resolves to My Documents + TestRoot + "\My
                // Books".
                SetMyBooksValue(TestRoot + @"\My Books");
                Pref = UserPreference.GetInstance();
            }

            public void Dispose()
            {
                // A recursive delete of the whole scratch root, which also removes the folders
                // that Temp made.
                Directory.Delete(Documents + TestRoot, true);
            }
        }

        /// <summary>
        /// CreateSubKey opens the key, or makes it if missing. With null the value is removed, and
        /// the false argument keeps an already absent value from throwing.
        /// </summary>
        static void SetMyBooksValue(string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                if (value == null) key.DeleteValue("MyBooksPath", false);
                else key.SetValue("MyBooksPath", value);
            }
        }

        /// <summary>
        /// CreateDirectory does nothing when the folder exists, so two calls with one name return
        /// the same folder without error.
        /// </summary>
        static string Temp(string name)
        {
            string dir = Documents + TestRoot + @"\" + name;
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void UserPreferenceBuildsTheFoldersFromMyBooksPath()
        {
            try
            {
                // A fresh instance reads the value now: "\R3Tests-rel\Lib" is joined onto My
                // Documents.
                SetMyBooksValue(@"\R3Tests-rel\Lib");
                UserPreference rel = new UserPreference();
                Assert.Equal(Documents + @"\R3Tests-rel\Lib", rel.m_LibraryPath);
                Assert.Equal(rel.m_LibraryPath + @"\systeminfofolder", rel.m_SystemInfofolder);
                // Building the preference also creates folders on disk, such as the download
                // path's temp folder, so this tree is deleted next.
                Assert.True(Directory.Exists(rel.m_DownloadPath + @"\temp"));
                Directory.Delete(Documents + @"\R3Tests-rel", true);

                // With no value the library falls back to a folder under My Documents that ends in
                // the user name and "My Books"; the keyring sits inside it.
                SetMyBooksValue(null);
                UserPreference absent = new UserPreference();
                Assert.Equal(Documents + @"\JALLELIX\BookReader3J\" + Environment.UserName + @"\My Books", absent.m_LibraryPath);
                Assert.Equal(absent.m_LibraryPath + @"\keyring", absent.m_KeyringPath);
            }
            finally
            {
                // Puts back the value the fixture set, so later tests see the scratch library
                // again.
                SetMyBooksValue(TestRoot + @"\My Books");
            }
        }

        [Fact]
        public void AppRegistrySetsAndReadsMyBooksPath()
        {
            try
            {
                // A path inside My Documents is stored without that prefix: Documents +
                // "\Elsewhere\My Books" is saved as "\Elsewhere\My Books", and GetMyBooksPath
                // joins the prefix back on.
                AppRegistry.SetMybooksPath(Documents + @"\Elsewhere\My Books");
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                {
                    Assert.Equal(@"\Elsewhere\My Books", key.GetValue("MyBooksPath"));
                }
                Assert.Equal(Documents + @"\Elsewhere\My Books", AppRegistry.GetMyBooksPath());

                // A value with a drive is absolute (no such folder can be made here).
                SetMyBooksValue(@"D:\Books");
                Assert.Equal(@"D:\Books", AppRegistry.GetMyBooksPath());
            }
            finally
            {
                SetMyBooksValue(TestRoot + @"\My Books");
            }
        }

        [Fact]
        public void EncDecRoundTripsWithItsKeyOnly()
        {
            EncDec enc = new EncDec();
            // Non-ASCII characters check the round trip. The cipher must not contain the plain
            // text, a wrong key must not give it back, and an empty cipher decrypts to an empty
            // string.
            string cipher = enc.EncryptString("pass wörd 日本", "KEY");
            Assert.DoesNotContain("pass", cipher);
            Assert.Equal("pass wörd 日本", enc.DecryptString(cipher, "KEY"));
            Assert.NotEqual("pass wörd 日本", enc.DecryptString(cipher, "OTHER"));
            Assert.Equal("", enc.DecryptString("", "KEY"));
        }

        [Fact]
        public void MessageServiceSpeaksBothLanguagesAndPassesUnknownIds()
        {
            // Initialize picks the language and returns the instance that GetInstance hands out
            // afterwards; "JP" also sets the font face checked next.
            Assert.Equal("閉じる", MessageService.Initialize("JP").GetMessage("sys-006"));
            Assert.Equal("MS UI Gothic", MessageService.GetInstance().FontFace);
            MessageService us = MessageService.Initialize("us");
            Assert.Same(us, MessageService.GetInstance());
            Assert.Equal("Close", us.GetMessage("sys-006"));
            // Ids can be Japanese words: 目次 has an English text, while an id with no entry, such
            // as 第一章, comes back unchanged.
            Assert.Equal("Contents", us.GetMessage("目次"));
            Assert.Equal("第一章", us.GetMessage("第一章"));
        }

        [Fact]
        public void FolderServerListsDownloadThenLibrary()
        {
            // One library path gives two entries: its download subfolder at index 0, then the
            // library itself at index 1.
            FolderServer folders = new FolderServer(@"C:\My Books");
            Assert.Equal(2, folders.Count);
            Assert.Equal(@"C:\My Books\download", folders.GetFolderPathname(0));
            Assert.Equal(@"C:\My Books", folders.GetFolderPathname(1));
            Assert.NotEqual("V2", folders.GetFolderID(1));
            // Path lookup ignores case.
            Assert.Equal(1, folders.GetPathnameIndex(@"c:\my books"));
            // Removing index 0 moves the library down to 0, and an index past the end gives null
            // rather than throwing.
            folders.RemoveFolder(0);
            Assert.Equal(0, folders.GetPathnameIndex(@"C:\My Books"));
            Assert.Null(folders.GetFolderPathname(1));
        }

        [Fact]
        public void R3CryptoReadsAnExpiredRentalAndNoKey()
        {
            // The key file's first line is a header whose date has passed, followed by key bytes.
            string ck = Temp("keys") + @"\book.ck";
            File.WriteAllText(ck, "R3CK 1 20200131\n\u0001\u0002key data", Encoding.ASCII);
            R3Crypto expired = new R3Crypto(ck);
            Assert.True(expired.IsCryptoReady);
            Assert.Equal(2, expired.CkRentalStatusByHeader);

            R3Crypto missing = new R3Crypto(ck + ".none");
            Assert.False(missing.IsCryptoReady);
            // Without a file, the environment id is sixteen upper-case hex digits.
            Assert.Matches("^[0-9A-F]{16}$", new R3Crypto().GetEnvID());
        }

        [Fact]
        public void EnvServiceStartsFromTheDefaultProfileAndKeepsSettings()
        {
            // Removing profile.xml from the system info folder makes Initialize start from the
            // defaults asserted below.
            File.Delete(Pref.m_SystemInfofolder + @"\profile.xml");
            EnvService env = EnvService.Initialize();
            Assert.Equal("JP", env.LanguageID);
            Assert.Equal(-1, env.HeaderSelection);
            Assert.Equal("d", env.SortType);
            Assert.True(env.IsFirstActivate);

            env.HeaderSelection = 3;
            env.Password = "secret";
            Assert.True(env.SaveEnvXml());
            // The saved file must not show the password as written, yet the next Initialize reads
            // it back, so it is stored in a form the service can turn back.
            Assert.DoesNotContain("secret", File.ReadAllText(Pref.m_SystemInfofolder + @"\profile.xml"));

            // A second Initialize reloads from the file just saved and replaces the instance in
            // use.
            env = EnvService.Initialize();
            Assert.Equal(3, env.HeaderSelection);
            Assert.Equal("secret", env.Password);
        }

        [Fact]
        public void LogServiceWritesBase64LinesAndRotatesPast300KB()
        {
            string log = Pref.m_SystemInfofolder + @"\reader3.log";
            // Older logs are removed so that the file count below covers only what this test
            // makes.
            foreach (string old in Directory.GetFiles(Pref.m_SystemInfofolder, "*.log")) File.Delete(old);
            // 300 KB plus one character of 'x', one byte each in UTF-8: 307201 bytes, just over
            // the limit, so the next write rolls the log over.
            File.WriteAllText(log, new string('x', 300 * 1024 + 1));

            LogService.Initialize().Log(LogService.LogType.Debug, "copy failed");
            // The oversized log is moved aside as a second .log file, and reader3.log starts again
            // with only this entry.
            Assert.Equal(2, Directory.GetFiles(Pref.m_SystemInfofolder, "*.log").Length);
            string[] lines = File.ReadAllLines(log);
            Assert.Single(lines);
            // Each line is Base64 of UTF-8 text: date and time, a type letter ("G" for this Debug
            // entry), then the message at the end.
            string text = Encoding.UTF8.GetString(Convert.FromBase64String(lines[0]));
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d G .* copy failed$", text);
        }

        [Fact]
        public void LinkbackAliasFollowsChainsAndKeepsTheQuery()
        {
            // Entries: a chain from a to b to c, a shop entry with a query, and one whose new URL
            // differs from its old URL only in case.
            string file = Temp("alias") + @"\dealer.xml";
            File.WriteAllText(file, "<alias>"
                + "<site><oldurl>http://a/</oldurl><newurl>http://b/</newurl></site>"
                + "<site><oldurl>http://b/</oldurl><newurl>http://c/</newurl></site>"
                + "<site><oldurl>http://shop/old?x=1</oldurl><newurl>http://shop/new?y=2</newurl></site>"
                + "<site><oldurl>http://Same/</oldurl><newurl>http://same/</newurl></site>"
                + "</alias>");
            LinkbackAlias alias = new LinkbackAlias(file);
            Assert.True(alias.HasFile);
            Assert.Equal("http://c/", alias.GetNewUrl("http://A/"));
            // An entry that leads to itself (case aside) ends the chain.
            string same = null;
            // Runs on a background thread with a five-second Join, so a lookup that never returns
            // fails the test instead of stopping the run.
            Thread lookup = new Thread(() => same = alias.GetNewUrl("http://same/")) { IsBackground = true };
            lookup.Start();
            Assert.True(lookup.Join(5000));
            Assert.Equal("http://same/", same);
            Assert.Equal("http://shop/new?id=7", alias.GetNewUrl("http://SHOP/old?id=7", true));
            Assert.Equal("http://other/?id=7", alias.GetNewUrl("http://other/?id=7", true));
        }

        [Fact]
        public void MutexServiceRefusesASecondReader()
        {
            MutexService.GetInstance()?.Close();   // another test's guard may lock another My Books
            // While this process holds the guard the other process must be refused; after Close it
            // must get the guard.
            MutexService guard = MutexService.GetInstance();
            Assert.NotNull(guard);
            try
            {
                Assert.Equal("True", SecondReaderRefused());
            }
            finally
            {
                guard.Close();
            }
            Assert.Equal("False", SecondReaderRefused());
        }

        // Another process asks for the guard (mono's C# shell, with the reader's assembly), in
        // this process's folder (an earlier test class may have made it before the registry's).
        static string SecondReaderRefused()
        {
            string exe = typeof(MutexService).Assembly.Location;
            // The script points the child's system info folder at R3_GUARD, then prints whether
            // GetInstance returned null: "True" means refused.
            ProcessStartInfo info = new ProcessStartInfo("csharp",
                "-r:\"" + exe + "\" -e \"Reader3.UserPreference.GetInstance().m_SystemInfofolder = System.Environment.GetEnvironmentVariable(\\\"R3_GUARD\\\"); print(Reader3.MutexService.GetInstance() == null);\"");
            // The folder goes through an environment variable, so the path never has to be quoted
            // inside the command line.
            info.EnvironmentVariables["R3_GUARD"] = UserPreference.GetInstance().m_SystemInfofolder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                // All output is read before WaitForExit, so a full output pipe cannot hold the
                // child up.
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }
    }
}
