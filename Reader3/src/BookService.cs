using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Xml;
using jallelix.BookReader3J;

namespace Reader3
{
	/// <summary>
	/// A book file (*.jallelix): a zip archive that holds
	///   book.xml   the description: &lt;book&gt; with bookid, id (ISBN), bookname, booknamek, writername,
	///              writernamek, publishername, publishernamek, seriesname, seriesnamek, bookclassid,
	///              bookdate, comment, opentype (LeftFirst or RightFirst) and any number of
	///              &lt;chapter&gt;&lt;name&gt;..&lt;/name&gt;&lt;page&gt;index&lt;/page&gt;&lt;/chapter&gt;;
	///   pages/*    one image per page (png, jpg, bmp or gif), in the ordinal order of their names;
	///   lang.xml   optional, the translation balloons: &lt;lang&gt; with
	///              &lt;message page="i" x=".." y=".." width=".." height=".."&gt;text&lt;/message&gt;.
	/// Page indexes count from 0 (the cover). The rental status comes from the book's key in the
	/// keyring (R3Crypto); a book without a key is not a rental.
	/// </summary>
	public class BookService
	{
		/// <summary>
		/// One translation balloon: its area on the page image, in image pixels, and its text.
		/// </summary>
		public class LangMessage
		{
			public Rectangle Area;
			public string Text;
		}

		private ZipArchive archive = null;
		private XmlElement book = null;
		private string[] pageEntries = new string[0];
		private Size[] pageSizes = new Size[0];
		private XmlDocument langData = null;
		private bool fHaveFile = false;
		private int fRentalStatus = 0;

		public BookService(string file) : this(file, false)
		{
		}

		/// <summary>
		/// infoOnly opens the book for its description and page images alone (a thumbnail): the
		/// language data is not read.
		/// </summary>
		public BookService(string file, bool infoOnly)
		{
			try
			{
				archive = new ZipArchive(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete), ZipArchiveMode.Read);
				XmlDocument doc = LoadXml("book.xml");
				book = (doc == null) ? null : doc.DocumentElement;
				ArrayList pages = new ArrayList();
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (entry.FullName.StartsWith("pages/") && entry.Name.Length != 0) pages.Add(entry.FullName);
				}
				pages.Sort(StringComparer.Ordinal);
				pageEntries = (string[])pages.ToArray(typeof(string));
				pageSizes = new Size[pageEntries.Length];
				if (book == null || book.Name != "book" || BookID.Length == 0 || pageEntries.Length == 0)
				{
					ServiceClose();
					return;
				}
				if (!infoOnly)
				{
					langData = LoadXml("lang.xml");
				}
				// 鍵の名前は書籍情報(.inf)のIdと同じ: BookID + ファイル名の第2拡張子
				string keyID = BookID;
				if (Path.GetExtension(keyID).Length == 0) keyID += Path.GetExtension(Path.GetFileNameWithoutExtension(file));
				R3Crypto crypto = new R3Crypto(UserPreference.GetInstance().m_KeyringPath + @"\" + keyID + ".ck");
				fRentalStatus = crypto.CkRentalStatusByHeader;
				fHaveFile = true;
			}
			catch (Exception)
			{
				ServiceClose();
			}
		}

		/// <summary>
		/// The entry parsed as XML; null when it is absent or not XML.
		/// </summary>
		private XmlDocument LoadXml(string name)
		{
			ZipArchiveEntry entry = archive.GetEntry(name);
			if (entry == null) return null;
			try
			{
				XmlDocument doc = new XmlDocument();
				using (Stream s = entry.Open())
				{
					doc.Load(s);
				}
				return doc;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private string Text(string name)
		{
			XmlNode node = (book == null) ? null : book.SelectSingleNode(name);
			return (node == null) ? "" : node.InnerText;
		}

		/// <summary>
		/// True when the file is a book: its description has a bookid and it has at least one page.
		/// </summary>
		public bool HaveFile { get { return fHaveFile; } }

		public string BookID { get { return Text("bookid").Trim(); } }
		public string Id { get { return Text("id"); } }
		public string BookName { get { return Text("bookname"); } }
		public string BookNameK { get { return Text("booknamek"); } }
		public string WriterName { get { return Text("writername"); } }
		public string WriterNameK { get { return Text("writernamek"); } }
		public string PublisherName { get { return Text("publishername"); } }
		public string PublisherNameK { get { return Text("publishernamek"); } }
		public string SeriesName { get { return Text("seriesname"); } }
		public string SeriesNameK { get { return Text("seriesnamek"); } }
		public string BookClassID { get { return Text("bookclassid"); } }
		public string BookDate { get { return Text("bookdate"); } }
		public string Comment { get { return Text("comment"); } }

		/// <summary>
		/// The page count as text, as the book's record (.inf) keeps it.
		/// </summary>
		public string Page { get { return pageEntries.Length.ToString(); } }

		/// <summary>
		/// 0 bought (or no key), 1 rental in its period, 2 expired rental: the book must not open.
		/// </summary>
		public int RentalStatus { get { return fRentalStatus; } }

		/// <summary>
		/// All the pages the viewer shows. No pages are put in front of or after the book's own
		/// (EBXServer and EBZServer are null), so it equals OriginalPageCount.
		/// </summary>
		public int PageCount { get { return pageEntries.Length; } }

		/// <summary>
		/// The book's own pages.
		/// </summary>
		public int OriginalPageCount { get { return pageEntries.Length; } }

		/// <summary>
		/// The pages put in front of the book's own, and those after them: this format has none.
		/// </summary>
		public BookService EBXServer { get { return null; } }
		public BookService EBZServer { get { return null; } }

		public BookInfo.OpenType BookOpenType
		{
			get { return (Text("opentype").Trim() == "RightFirst") ? BookInfo.OpenType.RightFirst : BookInfo.OpenType.LeftFirst; }
		}

		/// <summary>
		/// The chapters in book order, each with &lt;name&gt; ("目次" the contents, "奥付" the colophon)
		/// and &lt;page&gt;; an empty list when there are none.
		/// </summary>
		public XmlNodeList ChapterNodes
		{
			get { return (book == null) ? new XmlDocument().ChildNodes : book.SelectNodes("chapter"); }
		}

		/// <summary>
		/// The page index of a chapter node, within the book's pages; 0 when its &lt;page&gt; is
		/// not a number.
		/// </summary>
		public int GetChapterPageIndex(XmlNode chapter)
		{
			XmlNode page = chapter.SelectSingleNode("page");
			int index;
			if (page == null || !int.TryParse(page.InnerText.Trim(), out index)) return 0;
			return index;
		}

		/// <summary>
		/// A new image of the page (the caller disposes it); null for an index out of range, an
		/// image that cannot be read, or a closed service.
		/// </summary>
		public Image GetPageImage(int page)
		{
			lock (this)
			{
				if (archive == null || page < 0 || page >= pageEntries.Length) return null;
				try
				{
					MemoryStream ms = new MemoryStream();
					using (Stream s = archive.GetEntry(pageEntries[page]).Open())
					{
						s.CopyTo(ms);
					}
					// The stream stays with the image, which reads from it while it lives.
					Image image = Image.FromStream(ms);
					pageSizes[page] = image.Size;
					return image;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// The page's image size in pixels; Size.Empty when the page cannot be read.
		/// </summary>
		public Size GetImageSize(int page)
		{
			if (page >= 0 && page < pageSizes.Length && !pageSizes[page].IsEmpty) return pageSizes[page];
			using (Image image = GetPageImage(page))
			{
				return (image == null) ? Size.Empty : image.Size;
			}
		}

		/// <summary>
		/// Writes the page as a BMP file (the thumbnails); writes nothing when the page cannot be
		/// read or the file cannot be written.
		/// </summary>
		public void ExportImage(int page, string bmpPath)
		{
			using (Image image = GetPageImage(page))
			{
				if (image == null) return;
				try
				{
					// Through a stream: the path is the reader's, with backslashes, which only
					// managed file access maps.
					using (FileStream fs = new FileStream(bmpPath, FileMode.Create, FileAccess.Write))
					{
						image.Save(fs, ImageFormat.Bmp);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// True when the book carries readable language data (the translation balloons).
		/// </summary>
		public bool HasLangFile { get { return langData != null; } }

		/// <summary>
		/// The language data (lang.xml); null when the book has none or it cannot be read.
		/// </summary>
		public XmlDocument langDataFile { get { return langData; } }

		/// <summary>
		/// The translation balloons of a page, in the order of the language data; empty when there
		/// are none.
		/// </summary>
		public LangMessage[] GetLangMessages(int page)
		{
			ArrayList list = new ArrayList();
			if (langData != null)
			{
				foreach (XmlElement node in langData.SelectNodes("/lang/message[@page='" + page + "']"))
				{
					LangMessage message = new LangMessage();
					message.Area = new Rectangle(Number(node, "x"), Number(node, "y"), Number(node, "width"), Number(node, "height"));
					message.Text = node.InnerText;
					list.Add(message);
				}
			}
			return (LangMessage[])list.ToArray(typeof(LangMessage));
		}

		private static int Number(XmlElement node, string name)
		{
			int value;
			return int.TryParse(node.GetAttribute(name), out value) ? value : 0;
		}

		/// <summary>
		/// Ends the page requests: pages are read on the caller's thread, so this closes the file.
		/// </summary>
		public void EndRequester()
		{
			ServiceClose();
		}

		/// <summary>
		/// Closes the book file; the description stays readable, page images are no longer given.
		/// </summary>
		public void ServiceClose()
		{
			lock (this)
			{
				if (archive != null) archive.Dispose();
				archive = null;
			}
		}
	}
}
