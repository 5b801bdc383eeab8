using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using jallelix.BookReader3J;
using Microsoft.Win32;
using Reader3.DM;
using Xunit;

namespace Reader3.Tests
{
    public class BookTests : IClassFixture<BookTests.Library>
    {
        static readonly string Root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\R3BookTests-" + Process.GetCurrentProcess().Id;
        static UserPreference Pref;

        const string Description = "<?xml version=\"1.0\" encoding=\"utf-8\"?><book><bookid>TALE1</bookid><id>978-0</id>"
            + "<bookname>物語</bookname><writername>作者</writername><writernamek>サクシャ</writernamek><comment>\n  A tale.\n</comment>"
            + "<opentype>RightFirst</opentype><chapter><name>目次</name><page>1</page></chapter><chapter><name>奥付</name><page>2</page></chapter></book>";
        const string Lang = "<lang><message page=\"1\" x=\"5\" y=\"6\" width=\"70\" height=\"20\">Hello</message></lang>";
        static readonly Size[] Pages = { new Size(30, 40), new Size(60, 40), new Size(30, 41) };

        // The reader's folders, once for the class: the shared UserPreference (made as ServiceTests
        // makes it, if this class runs first) points at this class's own library while it runs.
        public class Library : IDisposable
        {
            string[] saved;

            public Library()
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\JALLELIX\jallelix.BookReader3J\Settings"))
                {
                    key.SetValue("MyBooksPath", @"\R3Tests-" + Process.GetCurrentProcess().Id + @"\My Books");
                }
                Pref = UserPreference.GetInstance();
                if (LogService.GetInstance() == null) LogService.Initialize();
                saved = new string[] { Pref.m_LibraryPath, Pref.m_InfoPath, Pref.m_KeyringPath };
                Pref.m_LibraryPath = Root + @"\Library";
                Pref.m_InfoPath = Pref.m_LibraryPath + @"\info";
                Pref.m_KeyringPath = Pref.m_LibraryPath + @"\keyring";
                Directory.CreateDirectory(Pref.m_InfoPath);
                Directory.CreateDirectory(Pref.m_KeyringPath);
                Directory.CreateDirectory(Root + @"\src");
            }

            public void Dispose()
            {
                Pref.m_LibraryPath = saved[0];
                Pref.m_InfoPath = saved[1];
                Pref.m_KeyringPath = saved[2];
                Directory.Delete(Root, true);
            }
        }

        static string MakeBook(string name)
        {
            string file = Root + @"\src\" + name;
            BookMaker.Make(file, Description, Pages, Lang);
            return file;
        }

        static Size BitmapSize(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (Image image = Image.FromStream(fs))
            {
                return image.Size;
            }
        }

        [Fact]
        public void RegisterBookCopiesTheBookAndWritesItsRecordAndThumbnails()
        {
            string src = MakeBook("tale.en.jallelix");
            File.WriteAllText(Path.ChangeExtension(src, ".lna"), "licence");
            RegisterBook reg = new RegisterBook(src, Pref, false, false);
            Assert.False(reg.Error);
            Assert.True(File.Exists(src));
            Assert.True(File.Exists(Pref.m_LibraryPath + @"\tale.en.jallelix"));
            Assert.Equal("licence", File.ReadAllText(Pref.m_LibraryPath + @"\tale.en.lna"));

            // The language id comes from the second extension; the thumbnails keep the bare id.
            string[] inf = File.ReadAllLines(Pref.m_InfoPath + @"\TALE1.en.inf", Encoding.Unicode);
            Assert.Equal("[Book]", inf[0]);
            Assert.Contains("Id=TALE1.en", inf);
            Assert.Contains("ISBN=978-0", inf);
            Assert.Contains("Comment=A tale.", inf);
            Assert.Contains("File=tale.en.jallelix", inf);
            Assert.Contains("Page=3", inf);
            Assert.Equal(Pages[0], BitmapSize(Pref.m_InfoPath + @"\TALE1.bmp"));
            Assert.Equal(Pages[1], BitmapSize(Pref.m_InfoPath + @"\TALE1.s.bmp"));

            string broken = Root + @"\src\broken.jallelix";
            File.WriteAllText(broken, "not a zip");
            Assert.True(new RegisterBook(broken, Pref, false, false).Error);
        }

        [Fact]
        public void BookInfoServerReadsTheRegisteredRecordBack()
        {
            new RegisterBook(MakeBook("tale.en.jallelix"), Pref, false, false);
            BookInfoServer server = new BookInfoServer(Pref.m_LibraryPath, false);
            ArrayList files = new ArrayList();
            server.GetInfoFiles("*.inf", ref files);
            Assert.Contains("TALE1.en.inf", files.ToArray());

            files = new ArrayList { "TALE1.en.inf", "gone.inf" };
            ArrayList infs = server.GetInfFilesStruct(files);
            BookInfoServer.InfStruct inf = (BookInfoServer.InfStruct)infs[0];
            Assert.Equal("TALE1.en", inf.Id);
            Assert.Equal("物語", inf.BookName);
            Assert.Equal("作者", inf.WriterName);
            Assert.Equal("サクシャ", inf.WriterNameK);
            Assert.Equal("tale.en.jallelix", inf.File);
            Assert.Equal("ライブラリ", inf.FolderName);
            Assert.Equal(DateTime.Today.ToString("yyyy/MM/dd"), inf.AccDate);
            Assert.Equal("", inf.ReadFinish);
            // A record that cannot be read has an empty id, which hides its row.
            Assert.Equal("", ((BookInfoServer.InfStruct)infs[1]).Id);

            // The buy date is the day the key came.
            string ck = Pref.m_KeyringPath + @"\TALE1.en.ck";
            File.WriteAllText(ck, "R3CK 0 20990101\n");
            File.SetLastWriteTime(ck, new DateTime(2021, 3, 4));
            Assert.Equal("2021/03/04", server.GetBuyDate("TALE1.en"));
            File.Delete(ck);
        }

        [Fact]
        public void BookServiceGivesTheMetadataPagesChaptersAndBalloons()
        {
            BookService book = new BookService(MakeBook("tale.jallelix"));
            Assert.True(book.HaveFile);
            Assert.Equal("TALE1", book.BookID);
            Assert.Equal("物語", book.BookName);
            Assert.Equal("", book.SeriesName);
            Assert.Equal("3", book.Page);
            Assert.Equal(3, book.PageCount);
            Assert.Equal(3, book.OriginalPageCount);
            Assert.Equal(BookInfo.OpenType.RightFirst, book.BookOpenType);
            Assert.Null(book.EBXServer);
            for (int i = 0; i < Pages.Length; i++) Assert.Equal(Pages[i], book.GetImageSize(i));
            Assert.Equal(Size.Empty, book.GetImageSize(3));
            using (Bitmap page = (Bitmap)book.GetPageImage(2))
            {
                Assert.Equal(BookMaker.PageColor(2).ToArgb(), page.GetPixel(3, 3).ToArgb());
            }

            XmlNodeList chapters = book.ChapterNodes;
            Assert.Equal(2, chapters.Count);
            Assert.Equal("目次", chapters[0].SelectSingleNode("name").InnerText);
            Assert.Equal(1, book.GetChapterPageIndex(chapters[0]));
            Assert.Equal(2, book.GetChapterPageIndex(chapters[1]));

            Assert.True(book.HasLangFile);
            BookService.LangMessage[] balloons = book.GetLangMessages(1);
            Assert.Equal(new Rectangle(5, 6, 70, 20), balloons[0].Area);
            Assert.Equal("Hello", balloons[0].Text);
            Assert.Empty(book.GetLangMessages(0));
            Assert.False(new BookService(book.GetType().Assembly.Location, true).HaveFile);

            book.ServiceClose();
            Assert.Null(book.GetPageImage(0));
        }
    }
}
