using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Reader3.Tests
{
    // Builds book files (*.jallelix) for the tests: the description, one PNG a page and the
    // optional language data, in a zip archive; and the library the tests put them in.
    static class BookMaker
    {
        public static void Make(string path, string bookXml, Size[] pages, string langXml)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                Add(zip, "book.xml", Encoding.UTF8.GetBytes(bookXml));
                if (langXml != null) Add(zip, "lang.xml", Encoding.UTF8.GetBytes(langXml));
                for (int i = 0; i < pages.Length; i++)
                {
                    using (Bitmap page = new Bitmap(pages[i].Width, pages[i].Height))
                    using (MemoryStream png = new MemoryStream())
                    {
                        using (Graphics g = Graphics.FromImage(page)) g.Clear(PageColor(i));
                        page.Save(png, ImageFormat.Png);
                        Add(zip, "pages/" + (i + 1).ToString("000") + ".png", png.ToArray());
                    }
                }
            }
        }

        // Points the reader's folders at a library of a test's own, made here; the old ones come
        // back for Restore.
        public static string[] UseLibrary(string library)
        {
            UserPreference pref = UserPreference.GetInstance();
            string[] saved = { pref.m_LibraryPath, pref.m_InfoPath, pref.m_KeyringPath, pref.m_DownloadPath, pref.m_SystemInfofolder };
            pref.m_LibraryPath = library;
            pref.m_InfoPath = library + @"\info";
            pref.m_KeyringPath = library + @"\keyring";
            pref.m_DownloadPath = library + @"\download";
            pref.m_SystemInfofolder = library + @"\systeminfofolder";
            foreach (string dir in new string[] { pref.m_InfoPath, pref.m_KeyringPath, pref.m_DownloadPath + @"\info", pref.m_DownloadPath + @"\temp", pref.m_SystemInfofolder })
                Directory.CreateDirectory(dir);
            return saved;
        }

        public static void Restore(string[] saved)
        {
            UserPreference pref = UserPreference.GetInstance();
            pref.m_LibraryPath = saved[0];
            pref.m_InfoPath = saved[1];
            pref.m_KeyringPath = saved[2];
            pref.m_DownloadPath = saved[3];
            pref.m_SystemInfofolder = saved[4];
        }

        // Each page is filled with its own colour.
        public static Color PageColor(int page)
        {
            return Color.FromArgb(255, 60 * page % 256, 90, 200);
        }

        static void Add(ZipArchive zip, string name, byte[] data)
        {
            using (Stream s = zip.CreateEntry(name).Open()) s.Write(data, 0, data.Length);
        }
    }
}
