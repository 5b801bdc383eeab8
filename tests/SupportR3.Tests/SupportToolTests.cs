/*
 * Tests drive the support tool's form by calling its private event handlers through reflection on
 * a separate STA thread, and collect the text of every message box raised so each test can compare
 * it with catalogued messages. A class fixture points the reader's My Books setting at a folder
 * under My Documents named for this process, and puts stubs/explorer on PATH. Fresh rebuilds that
 * folder before each test. NewInfo.spo files are packed with the compression library's encoder
 * from fields that each end in a 0xff byte. Made support.spo files are opened as zip archives and
 * checked against the same field layout, along with what the keyring and temp folders hold
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using COMPCORECOMLib;
using Microsoft.Win32;
using Reader3;
using Xunit;

namespace SupportR3.Tests
{
    public class SupportToolTests : IClassFixture<SupportToolTests.MyBooks>
    {
        /// <summary>
        /// The key under HKEY_CURRENT_USER that SetValue writes; the form reads its My Books
        /// settings from it.
        /// </summary>
        const string SettingsKey = @"Software\JALLELIX\jallelix.BookReader3J\Settings";
        /// <summary>
        /// The process id keeps separate runs on one machine apart; for example, process 4321 gives
        /// \SupportR3Tests-4321.
        /// </summary>
        static readonly string Rel = @"\SupportR3Tests-" + Process.GetCurrentProcess().Id;
        static readonly string Root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Rel;
        static readonly string Books = Root + @"\My Books";

        // The registry names a My Books of the test's own, as the reader names it. Mono keeps
        // registry values per process once read, so other test runs do not disturb it.
        public class MyBooks : IDisposable
        {
            public MyBooks()
            {
                SetValue("MyBooksPath", Rel + @"\My Books");
                // No move is flagged at the start; RefusesBothJobsWhileMyBooksMovesOrADownloadRuns
                // sets this value to "true" and deletes it again.
                SetValue("MyBooks", null);
                // The explorer.exe stand-in, as the README's start command puts it on PATH.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs", "explorer"))) dir = Path.GetDirectoryName(dir);
                // The ':' separator is the Unix PATH separator, since the tests run under Mono.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs", "explorer") + ":" + Environment.GetEnvironmentVariable("PATH"));
            }

            public void Dispose()
            {
                // Removes the whole per-process root, including the desk folders made by NewInfo.
                Directory.Delete(Root, true);
            }
        }

        // An empty My Books with its folders, then the given files (name, text).
        static void Fresh(params string[] files)
        {
            // Only My Books is wiped, so desk folders under Root stay until the fixture is
            // disposed.
            if (Directory.Exists(Books)) Directory.Delete(Books, true);
            foreach (string dir in new[] { "keyring", "info", @"download\info", @"download\temp", "temp" })
            {
                Directory.CreateDirectory(Books + @"\" + dir);
            }
            // Arguments come in name/text pairs; for example, Fresh(@"keyring\k1.ck", "ck1")
            // writes one file, and an odd count throws on files[i + 1].
            for (int i = 0; i < files.Length; i += 2)
            {
                // ASCII keeps the file bytes equal to the ones Fields builds for comparison.
                File.WriteAllText(Books + @"\" + files[i], files[i + 1], Encoding.ASCII);
            }
        }

        static string Read(string name)
        {
            return File.ReadAllText(Books + @"\" + name, Encoding.ASCII);
        }

        // A NewInfo.spo as the support desk sends it: the given support.tmp fields, packed.
        static string NewInfo(string dir, params string[] fields)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(dir + @"\support.tmp", Fields(fields));
            // Packs support.tmp into NewInfo.spo in the same folder and fails the test if the
            // encoder reports an error.
            Assert.Equal(CmpError.COMP_ERROR_NONE, new CompCoreClass().DoEncode("NewInfo.spo", dir, "support.tmp", 0, CmpKind.COMP_KIND_COPY_CHAL_OK));
            // Leaves only the packed file in the folder.
            File.Delete(dir + @"\support.tmp");
            return dir + @"\NewInfo.spo";
        }

        static DragEventArgs Drop(params string[] paths)
        {
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        }

        static void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                // Passing false to DeleteValue means a missing value raises no error.
                if (value == null) key.DeleteValue(name, false);
                else key.SetValue(name, value);
            }
        }

        static string Mes(string id)
        {
            // Tests compare against catalogue texts, so a change of wording does not break them.
            return MessageService.GetInstance().GetMessage(id);
        }

        static void Call(SupportMainForm form, string handler, params object[] args)
        {
            // Invoke wraps any exception the handler throws in a TargetInvocationException, and a
            // misspelt handler name makes GetMethod return null.
            typeof(SupportMainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        static T Field<T>(SupportMainForm form, string name)
        {
            return (T)typeof(SupportMainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Runs the steps on a UI thread of their own and answers every message box they raise;
        // returns the boxes' texts in order.
        static List<string> Run(Action steps)
        {
            List<string> texts = new List<string>();
            Exception error = null;
            // Reads the text from Mono's private message box form, so Run depends on Mono's
            // Windows Forms internals.
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Thread thread = new Thread(() =>
            {
                // A Windows Forms timer ticks only while this thread pumps messages, such as
                // inside a message box's modal loop; every 100 ms it records and closes each open
                // box.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // ToArray copies the list first, because closing a box changes
                    // Application.OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        texts.Add((string)text.GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                try { steps(); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            // Windows Forms and drag-and-drop need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The original exception stays available as the InnerException.
            if (error != null) throw new Exception("steps failed", error);
            return texts;
        }

        /// <summary>
        /// Each field is followed by 0xff, the last one included, so an empty field is a lone 0xff;
        /// for example, Fields("a", "") gives 'a', 0xff, 0xff.
        /// </summary>
        static byte[] Fields(params string[] fields)
        {
            List<byte> bytes = new List<byte>();
            foreach (string f in fields)
            {
                bytes.AddRange(Encoding.ASCII.GetBytes(f));
                bytes.Add(0xff);
            }
            return bytes.ToArray();
        }

        [Fact]
        public void MakesSupportSpoFromTheKeysAndTheInfFilesOfEveryFolder()
        {
            // lone.ck has no matching .pk and is missing from the expected fields.
            Fresh(@"keyring\k1.ck", "R3CK 0 20991231\nck1", @"keyring\k1.pk", "pk1", @"keyring\lone.ck", "no pk",
                @"info\lib.inf", "[book]\nL", @"download\info\dl.inf", "[book]\nD");

            List<string> boxes = Run(() => Call(new SupportMainForm(), "buttonOk_Click", null, EventArgs.Empty));

            Assert.Equal(new[] { Mes("sys-013") }, boxes);
            // The unpacked support.tmp must be gone once support.spo is made.
            Assert.False(File.Exists(Books + @"\temp\support.tmp"));
            using (ZipArchive spo = new ZipArchive(File.OpenRead(Books + @"\temp\support.spo")))
            using (MemoryStream tmp = new MemoryStream())
            {
                spo.GetEntry("support.tmp").Open().CopyTo(tmp);
                // Expected layout: environment ID, then name, .ck text and .pk text for each key,
                // an empty field, then name and text of each .inf with download\info before info,
                // and a closing empty field.
                Assert.Equal(Fields(new R3Crypto().GetEnvID(), "k1.ck", "R3CK 0 20991231\nck1", "pk1", "",
                    "dl.inf", "[book]\nD", "lib.inf", "[book]\nL", ""), tmp.ToArray());
            }
        }

        [Fact]
        public void CancelWhileTheInfFilesAreCopiedLeavesNoSupportFile()
        {
            Fresh(@"keyring\k1.ck", "ck1", @"keyring\k1.pk", "pk1", @"info\a.inf", "[book]\nA", @"info\b.inf", "[book]\nB");

            List<string> boxes = Run(() =>
            {
                SupportMainForm form = new SupportMainForm();
                // Cancel is clicked as soon as the copy lets the window's messages run: the timer is
                // due by then, as nothing runs them before.
                System.Windows.Forms.Timer click = new System.Windows.Forms.Timer { Interval = 1 };
                // Stopping first makes Cancel fire only once.
                click.Tick += (s, e) => { click.Stop(); Call(form, "buttonCancel_Click", null, EventArgs.Empty); };
                click.Start();
                // Lets the 1 ms interval pass, so the first message pump inside the copy fires
                // Cancel.
                Thread.Sleep(50);
                Call(form, "buttonOk_Click", null, EventArgs.Empty);
            });

            // A cancel raises no message box.
            Assert.Empty(boxes);
            Assert.False(File.Exists(Books + @"\temp\support.tmp"));
            Assert.False(File.Exists(Books + @"\temp\support.spo"));
        }

        [Fact]
        public void RestoresTheKeysFromNewInfoSpoGivenAsArgument()
        {
            Fresh(@"keyring\k1.ck", "old", @"keyring\k1.pk", "old");
            // A read-only key file must still be replaced.
            File.SetAttributes(Books + @"\keyring\k1.pk", FileAttributes.ReadOnly);
            // Two keys, the empty field that ends the key list, then one .inf pair and a closing
            // empty field.
            string spo = NewInfo(Root + @"\desk", "ENV", "k1.ck", "ck1", "pk1", "k2.ck", "ck2", "pk2", "", "x.inf", "[book]", "");

            List<string> boxes = Run(() => Call(new SupportMainForm(spo), "buttonUpdate_Click", null, EventArgs.Empty));

            Assert.Equal(new[] { Mes("sys-014") }, boxes);
            Assert.Equal(new[] { "ck1", "pk1", "ck2", "pk2" }, new[] { Read(@"keyring\k1.ck"), Read(@"keyring\k1.pk"), Read(@"keyring\k2.ck"), Read(@"keyring\k2.pk") });
            // The .inf part of NewInfo.spo is not written into the keyring.
            Assert.False(File.Exists(Books + @"\keyring\x.inf"));
            Assert.False(File.Exists(Books + @"\temp\support.tmp"));
        }

        [Fact]
        public void TakesADroppedNewInfoSpoAndWarnsOfAFileOfAnotherName()
        {
            Fresh(@"keyring\k1.ck", "old", @"keyring\k1.pk", "old");
            string spo = NewInfo(Root + @"\desk", "ENV", "k1.ck", "ck1", "pk1", "", "");

            List<string> boxes = Run(() =>
            {
                SupportMainForm form = new SupportMainForm();
                // A file named support.spo is refused with sys-015; the next drop lists another
                // file first, then the NewInfo.spo, and raises no box.
                Call(form, "SupportMainForm_DragDrop", form, Drop(Root + @"\desk\support.spo"));
                Call(form, "SupportMainForm_DragDrop", form, Drop(Root + @"\desk\notes.txt", spo));
                Assert.Equal(spo, Field<TextBox>(form, "textBoxSpoPath").Text);
                Call(form, "buttonUpdate_Click", null, EventArgs.Empty);
            });

            Assert.Equal(new[] { Mes("sys-015"), Mes("sys-014") }, boxes);
            Assert.Equal("ck1", Read(@"keyring\k1.ck"));
        }

        [Fact]
        public void RefusesBothJobsWhileMyBooksMovesOrADownloadRuns()
        {
            Fresh(@"keyring\k1.ck", "old", @"keyring\k1.pk", "old");
            string spo = NewInfo(Root + @"\desk", "ENV", "k1.ck", "ck1", "pk1", "", "");
            // Each job on a thread of its own: AppExit ends the thread's message loop.
            Func<List<string>> both = () => Run(() => Call(new SupportMainForm(), "buttonOk_Click", null, EventArgs.Empty))
                .Concat(Run(() => Call(new SupportMainForm(spo), "buttonUpdate_Click", null, EventArgs.Empty))).ToList();

            // The finally block clears the flag even when a step fails, so later tests do not see
            // a move.
            SetValue("MyBooks", "true");
            List<string> boxes;
            try { boxes = both(); }
            finally { SetValue("MyBooks", null); }
            Assert.Equal(new[] { Mes("sys-027"), Mes("sys-027") }, boxes);

            // A file in download\temp marks a download as running.
            File.WriteAllText(Books + @"\download\temp\part.inf", "");
            Assert.Equal(new[] { Mes("sys-028"), Mes("sys-028") }, both());

            Assert.False(File.Exists(Books + @"\temp\support.spo"));
            Assert.Equal("old", Read(@"keyring\k1.ck"));
        }

        [Fact]
        public void RefusesAMissingNewInfoSpoAndANameWithADirectoryPart()
        {
            Fresh(@"keyring\k1.ck", "old", @"keyring\k1.pk", "old");
            // The first key name has a directory part, and a valid k1.ck entry follows it.
            string spo = NewInfo(Root + @"\desk", "ENV", @"..\evil.ck", "x", "y", "k1.ck", "ck1", "pk1", "", "");

            List<string> boxes = Run(() =>
            {
                Call(new SupportMainForm(Root + @"\nowhere\NewInfo.spo"), "buttonUpdate_Click", null, EventArgs.Empty);
                Call(new SupportMainForm(spo), "buttonUpdate_Click", null, EventArgs.Empty);
            });

            // sys-024 comes from the missing file and sys-030 from the name with a directory part.
            Assert.Equal(new[] { Mes("sys-024"), Mes("sys-030") }, boxes);
            Assert.False(File.Exists(Books + @"\evil.ck"));
            // The valid entry after the bad name is not applied either.
            Assert.Equal("old", Read(@"keyring\k1.ck"));
        }

        [Fact]
        public void RefusesToStartOrMakeSupportSpoWithoutKeyFiles()
        {
            // A .pk without its .ck counts as no key files.
            Fresh(@"keyring\k1.pk", "pk only");

            List<string> boxes = Run(() =>
            {
                SupportMainForm form = new SupportMainForm();
                form.Show();
                // Without key files, Show ends with sys-029 and the form disposing itself.
                Assert.True(form.IsDisposed);
            });
            boxes.AddRange(Run(() => Call(new SupportMainForm(), "buttonOk_Click", null, EventArgs.Empty)));

            Assert.Equal(new[] { Mes("sys-029"), Mes("sys-022") }, boxes);
            Assert.False(File.Exists(Books + @"\temp\support.spo"));
        }

        // Mono counts root (the group root) in the built-in Administrators role.
        [Fact]
        public void TheAdministratorIsSeenAsSuch()
        {
            Assert.Equal(Environment.UserName == "root", new Role().IsAdmin());
        }
    }
}
