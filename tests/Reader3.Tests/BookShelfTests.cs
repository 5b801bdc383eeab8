using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Reader3.DM;
using Xunit;

namespace Reader3.Tests
{
    // The library window on a library of its own: five registered books (bought, rental,
    // expired rental, file missing, marked as downloading) and one waiting in the download folder.
    public class BookShelfTests : IClassFixture<BookShelfTests.Library>, IDisposable
    {
        // A shelf disposed without closing stays the reader's shelf: forget it after each test.
        public void Dispose()
        {
            typeof(BookShelf).GetField("staticBookShelf", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// The process ID in the folder name keeps runs in separate processes from sharing files.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "R3ShelfTests-" + Process.GetCurrentProcess().Id);
        static UserPreference Pref;
        static string SkinPath;

        /// <summary>
        /// The fixture is built once for the whole class. Tests that move or change its files or
        /// saved settings put them back for the tests after them.
        /// </summary>
        public class Library : IDisposable
        {
            string[] saved;

            public Library()
            {
                Pref = UserPreference.GetInstance();
                // UseLibrary returns the earlier library settings, which Dispose hands back to
                // Restore.
                saved = BookMaker.UseLibrary(Root + @"\Library");
                Directory.CreateDirectory(Root + @"\src");
                // The log service may already exist from another fixture in the same process, so
                // it is set up only once.
                if (LogService.GetInstance() == null) LogService.Initialize();
                EnvService.Initialize();
                MessageService.Initialize("JP");
                SkinPath = Path.Combine(Path.GetDirectoryName(typeof(BookShelf).Assembly.Location), "system", "ui", "skin", "default");

                // Title readings あいうえお put the books in A-to-E order. Writer readings sort as B,
                // A, D, C, E, so descending by writer gives ECDAB.
                Register("a.jallelix", "BOOKA", "あ", "こう");
                Register("b.jallelix", "BOOKB", "い", "おつ");
                Register("c.jallelix", "BOOKC", "う", "へい");
                Register("d.jallelix", "BOOKD", "え", "てい");
                Register("e.jallelix", "BOOKE", "お", "ぼ");
                // Following the class comment, BOOKB becomes the rental and BOOKC the expired
                // rental through these key files.
                File.WriteAllText(Pref.m_KeyringPath + @"\BOOKB.ck", "R3CK 1 20991231\n");
                File.WriteAllText(Pref.m_KeyringPath + @"\BOOKC.ck", "R3CK 1 20000101\n");
                // BOOKD stays registered while its book file is gone.
                File.Delete(Pref.m_LibraryPath + @"\d.jallelix");
                string inf = Pref.m_InfoPath + @"\BOOKE.inf";
                // The .inf is written back as UTF-16. Only its folder name changes, which marks
                // BOOKE as downloading.
                File.WriteAllText(inf, File.ReadAllText(inf).Replace("FolderName=ライブラリ", "FolderName=ダウンロード中"), Encoding.Unicode);
                // This copy is the one book waiting in the download folder, which folder 0 counts
                // as "1 冊".
                File.Copy(Pref.m_InfoPath + @"\BOOKA.inf", Pref.m_DownloadPath + @"\info\BOOKA.inf");
            }

            static void Register(string name, string id, string reading, string writerReading)
            {
                string src = Root + @"\src\" + name;
                BookMaker.Make(src, "<book><bookid>" + id + "</bookid><bookname>本" + reading + "</bookname><booknamek>" + reading
                    + "</booknamek><writername>著者" + writerReading + "</writername><writernamek>" + writerReading + "</writernamek><comment>about " + id + "</comment></book>",
                    new Size[] { new Size(30, 40), new Size(30, 40) }, null);
                new RegisterBook(src, Pref, false, false);
            }

            public void Dispose()
            {
                BookMaker.Restore(saved);
                Directory.Delete(Root, true);
            }
        }

        static BookShelf Open()
        {
            BookShelf shelf = new BookShelf(new SkinService(SkinPath));
            shelf.Show();
            return shelf;
        }

        static T Get<T>(BookShelf shelf, string field)
        {
            // These reflection helpers need the exact names of BookShelf's private fields and
            // methods. A rename there shows up only when the test runs.
            return (T)typeof(BookShelf).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shelf);
        }

        static object Call(BookShelf shelf, string method, params object[] args)
        {
            return typeof(BookShelf).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shelf, args);
        }

        static ListViewItem Row(BookShelf shelf, string id)
        {
            foreach (ListViewItem item in Get<ListView>(shelf, "bookListView").Items)
            {
                // Column 5 holds the book ID. Ids drops its first four characters, so an order
                // reads as, for example, "ABCDE".
                if (item.SubItems[5].Text == id) return item;
            }
            return null;
        }

        static string Ids(BookShelf shelf)
        {
            StringBuilder ids = new StringBuilder();
            foreach (ListViewItem item in Get<ListView>(shelf, "bookListView").Items) ids.Append(item.SubItems[5].Text.Substring(4));
            return ids.ToString();
        }

        // Selects one row as a click does and asks to read it; returns the caption of the message
        // box that refused it (closed by a timer), or null when none came up.
        static string Read(BookShelf shelf, string id)
        {
            foreach (ListViewItem item in Get<ListView>(shelf, "bookListView").Items) item.Selected = item.SubItems[5].Text == id;
            string caption = null;
            // This is a Windows Forms timer. Its Tick runs on the UI thread inside the message
            // box's own loop, so it can close the box while viewButton_Click is still waiting.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // OpenForms is copied first because closing a form changes the collection during
                // the loop.
                foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                {
                    if (form != shelf && form.Modal) { caption = form.Text; form.Close(); }
                }
            };
            timer.Start();
            Call(shelf, "viewButton_Click", shelf, EventArgs.Empty);
            Call(shelf, "BookShelf_Idle", shelf, EventArgs.Empty);
            timer.Dispose();
            return caption;
        }

        [Fact]
        public void AFolderListsItsBooksWithCountAndColours()
        {
            using (BookShelf shelf = Open())
            {
                // Index 1 is the library folder the shelf opens on. Index 0 is the download
                // folder.
                Assert.Equal(1, Get<FolderButtonList>(shelf, "folderButtonList").SelectedIndex);
                Assert.Equal("5 冊", Get<Label>(shelf, "lblBookCount").Text);
                Assert.Equal(Color.Black, Row(shelf, "BOOKA").SubItems[0].ForeColor);
                Assert.Equal(Color.White, Row(shelf, "BOOKA").SubItems[0].BackColor);
                Assert.Equal(Color.Aquamarine, Row(shelf, "BOOKB").SubItems[4].BackColor);
                Assert.Equal(Color.LightSlateGray, Row(shelf, "BOOKC").SubItems[0].BackColor);
                Assert.Equal(Color.Gray, Row(shelf, "BOOKD").SubItems[0].ForeColor);
                // Column 18 holds the folder name.
                Assert.Equal("ダウンロード中", Row(shelf, "BOOKE").SubItems[18].Text);

                Get<FolderButtonList>(shelf, "folderButtonList").SelectedIndex = 0;
                Assert.Equal("1 冊", Get<Label>(shelf, "lblBookCount").Text);
                Assert.EndsWith("ダウンロード", shelf.Text);
            }
        }

        [Fact]
        public void HeadersSortBothWaysAndTheSortIsRememberedOnRestart()
        {
            using (BookShelf shelf = Open())
            {
                ImageButton title = Get<ImageButton>(shelf, "titleButton");
                Call(shelf, "listViewColumnButton_Click", title, EventArgs.Empty);
                // The first click's direction depends on the sort saved by earlier tests, so click
                // again if the order is not yet descending.
                if (Ids(shelf) != "EDCBA") Call(shelf, "listViewColumnButton_Click", title, EventArgs.Empty);
                Assert.Equal("EDCBA", Ids(shelf));
                Call(shelf, "listViewColumnButton_Click", title, EventArgs.Empty);
                Assert.Equal("ABCDE", Ids(shelf));
                Assert.Equal("u", Get<ImageButton>(shelf, "sortButton").Tag);
                Call(shelf, "sortButton_Click", shelf, EventArgs.Empty);
                Assert.Equal("EDCBA", Ids(shelf));
                Assert.Equal(0, Get<ComboBox>(shelf, "headerComboBox").SelectedIndex);
                // The second shelf below checks what this one leaves behind after closing.
                shelf.Close();
            }
            using (BookShelf shelf = Open())
            {
                Assert.Equal(0, Get<ComboBox>(shelf, "headerComboBox").SelectedIndex);
                Assert.Equal("EDCBA", Ids(shelf));
                Get<ComboBox>(shelf, "headerComboBox").SelectedIndex = 1;
                Call(shelf, "headerComboBox_SelectionChangeCommitted", shelf, EventArgs.Empty);
                // Header 1 sorts by writer reading: descending gives E, C, D, A, B.
                Assert.Equal("ECDAB", Ids(shelf));
            }
        }

        [Fact]
        public void ADroppedRowMovesAndTheSavedOrderLoadsAgain()
        {
            using (BookShelf shelf = Open())
            {
                Call(shelf, "listViewColumnButton_Click", Get<ImageButton>(shelf, "titleButton"), EventArgs.Empty);
                if (Ids(shelf) != "EDCBA") Call(shelf, "listViewColumnButton_Click", Get<ImageButton>(shelf, "titleButton"), EventArgs.Empty);
                ListView list = Get<ListView>(shelf, "bookListView");
                foreach (ListViewItem item in list.Items) item.Selected = item.SubItems[5].Text == "BOOKA";
                // DragEventArgs takes screen coordinates. The point lies 40 by 2 pixels into row
                // 1, so BOOKA, last in EDCBA, lands second: EADCB.
                Point target = list.PointToScreen(list.GetItemRect(1).Location + new Size(40, 2));
                Call(shelf, "bookListView_DragDrop", list, new DragEventArgs(new DataObject(Row(shelf, "BOOKA")), 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.Move));
                Assert.Equal("EADCB", Ids(shelf));
                // The saved order is what header 5 loads back below. custom.lst is deleted at the
                // end so later tests do not see it.
                new CustomListServer(Pref.m_LibraryPath, false).SaveListToFile(list);

                Call(shelf, "listViewColumnButton_Click", Get<ImageButton>(shelf, "authorButton"), EventArgs.Empty);
                Assert.NotEqual("EADCB", Ids(shelf));
                Get<ComboBox>(shelf, "headerComboBox").SelectedIndex = 5;
                Call(shelf, "headerComboBox_SelectionChangeCommitted", shelf, EventArgs.Empty);
                Assert.Equal("EADCB", Ids(shelf));
                File.Delete(Pref.m_InfoPath + @"\custom.lst");
            }
        }

        [Fact]
        public void ColumnsHideAndResizeAndTheLayoutComesBackOnRestart()
        {
            int titleWidth;
            using (BookShelf shelf = Open())
            {
                ListView list = Get<ListView>(shelf, "bookListView");
                if (!Get<ImageButton>(shelf, "authorButton").Visible) Call(shelf, "menuShowWriter_Click", shelf, EventArgs.Empty);
                Call(shelf, "menuShowWriter_Click", shelf, EventArgs.Empty);
                Assert.False(Get<ImageButton>(shelf, "authorButton").Visible);
                Assert.Equal(0, list.Columns[1].Width);

                Get<ImageButton>(shelf, "titleButton").Width = 150;
                Call(shelf, "titleSplitter_SplitterMoved", shelf, new SplitterEventArgs(0, 0, 0, 0));
                titleWidth = list.Columns[0].Width;
                // The column width is the button width plus the splitter width, here 150 plus the
                // splitter.
                Assert.Equal(150 + Get<Splitter>(shelf, "titleSplitter").Width, titleWidth);
                Get<ImagePanel>(shelf, "descPanel").Visible = false;
                shelf.Close();
            }
            using (BookShelf shelf = Open())
            {
                Assert.False(Get<ImageButton>(shelf, "authorButton").Visible);
                Assert.Equal(titleWidth, Get<ListView>(shelf, "bookListView").Columns[0].Width);
                Assert.False(Get<ImagePanel>(shelf, "descPanel").Visible);
                // Show the writer column and the information panel again, because later tests
                // share these saved settings.
                Call(shelf, "menuShowWriter_Click", shelf, EventArgs.Empty);
                Call(shelf, "menuBookInfo_Click", shelf, EventArgs.Empty);
                Assert.True(Get<ImageButton>(shelf, "authorButton").Visible);
                shelf.Close();
            }
        }

        [Fact]
        public void TheShelfViewAndItsSizeAreKept()
        {
            using (BookShelf shelf = Open())
            {
                ImageBookListView view = Get<ImageBookListView>(shelf, "imageBookList");
                // First bring the shelf into list mode, so the next click always switches to the
                // image view.
                if (!Get<bool>(shelf, "fListMode")) Call(shelf, "listStyleButton_Click", shelf, EventArgs.Empty);
                Call(shelf, "listStyleButton_Click", shelf, EventArgs.Empty);
                Assert.True(view.Visible);
                Assert.Equal(5, view.ImageTray.Controls.Count);
                Call(shelf, "menuSmallSize_Click", shelf, EventArgs.Empty);
                Assert.Equal(18, view.ImageTray.Controls[0].Width);
                shelf.Close();
            }
            using (BookShelf shelf = Open())
            {
                Assert.False(Get<bool>(shelf, "fListMode"));
                Assert.Equal(ImageBookListView.BookImageSize.Small, Get<ImageBookListView>(shelf, "imageBookList").BookSize);
                // Put back the large size and list mode for the tests that follow.
                Call(shelf, "menuLargeSize_Click", shelf, EventArgs.Empty);
                Call(shelf, "listStyleButton_Click", shelf, EventArgs.Empty);
                shelf.Close();
            }
        }

        [Fact]
        public void TheInformationPanelShowsTheChosenBook()
        {
            using (BookShelf shelf = Open())
            {
                Get<ImagePanel>(shelf, "descPanel").Visible = true;
                Row(shelf, "BOOKB").Selected = true;
                Call(shelf, "ShowBookInformation", Row(shelf, "BOOKB"));
                Assert.Equal("BOOKB", Get<string>(shelf, "lastBookID"));
                Assert.Equal("about BOOKB", Get<ImageCaptionBox>(shelf, "descCaptionBox").Text);
                Assert.NotNull(Get<PictureBox>(shelf, "thumbPicBox").Image);
                // The null goes inside an array. Passing null alone would make args itself null,
                // and Invoke would find no argument for the parameter.
                Call(shelf, "ShowBookInformation", new object[] { null });
                Assert.Equal("", Get<string>(shelf, "lastBookID"));
            }
        }

        [Fact]
        public void MissingExpiredAndDownloadingBooksAreRefused()
        {
            using (BookShelf shelf = Open())
            {
                // A missing file and an expired rental both give the book-selection box. A book
                // being downloaded gives the information box.
                Assert.Equal("書籍の選択", Read(shelf, "BOOKD"));
                Assert.Equal("書籍の選択", Read(shelf, "BOOKC"));
                Assert.Equal("情報", Read(shelf, "BOOKE"));
                Assert.False(Get<bool>(shelf, "reqExecuteViewer"));
                // Trying to read BOOKE moved its .inf to the download info folder and took its row
                // away. It is moved back for the other tests.
                Assert.True(File.Exists(Pref.m_DownloadPath + @"\info\BOOKE.inf"));
                Assert.Null(Row(shelf, "BOOKE"));
                File.Move(Pref.m_DownloadPath + @"\info\BOOKE.inf", Pref.m_InfoPath + @"\BOOKE.inf");
            }
        }

        [Fact]
        public void UpdateReloadsTheFolder()
        {
            using (BookShelf shelf = Open())
            {
                string inf = Pref.m_InfoPath + @"\BOOKA.inf";
                // With its .inf moved out, BOOKA drops from the list on reload. Moving it back
                // restores the count.
                File.Move(inf, Root + @"\BOOKA.inf");
                Call(shelf, "menuUpdateListView_Click", shelf, EventArgs.Empty);
                Assert.Equal("4 冊", Get<Label>(shelf, "lblBookCount").Text);
                File.Move(Root + @"\BOOKA.inf", inf);
                Call(shelf, "menuUpdateListView_Click", shelf, EventArgs.Empty);
                Assert.Equal("5 冊", Get<Label>(shelf, "lblBookCount").Text);
            }
        }
    }
}
