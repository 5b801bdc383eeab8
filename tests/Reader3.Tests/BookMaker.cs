using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Reader3.Tests
{
    // Builds book files (*.jallelix) for the tests: the description, one PNG a page and the
    // optional language data, in a zip archive.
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
