/*
 * Registers a .jallelix book in the user's library. The first constructor normalizes the path and,
 * when the book lies outside the library folder, copies or moves it there along with its optional
 * .lna file. The second constructor takes a file already in place and also records link-back and
 * dealer values. Both open the book with BookService, then CreateBookInfo writes a UTF-16 .inf
 * metadata file and CreateThumbnail exports two bitmaps into the info folder. Failures set the
 * Error flag, and each .inf and .bmp path is checked to stay inside that folder.
 */
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;

namespace Reader3.DM {
	public class RegisterBook {
		private const string FILE_KEY = "FILE_KEY_PLACEHOLDER";

		//登録された書籍情報
		private UserPreference mPreference = null;
		private BookService mBookService = null;
		//登録されたファイル名
		private string mJallelixFilename = null;
		private string mLnaFilename = null;
		//引数で\を文字として使える\\（2つ）になっていたら文字列の１つ目が\なら２つ目を\に置き換える
		private string pathNormal(string filename) {
			// Doubled backslashes collapse to one. A leading pair marks a UNC path, so one
			// backslash is added back: \\\\srv\\a.jallelix becomes \\srv\a.jallelix.
			string temp = filename.Trim();
			if (temp.IndexOf(@"\\") == 0) {//先頭が\\だったらファイル指定でないのでもとに戻す
				temp = temp.Replace(@"\\", @"\");
				temp = @"\" + temp;
				return temp;
			} else {//ファイル指定
				return temp.Replace(@"\\", @"\");
			}
		}

		private bool fError = false;

		/// <summary>
		/// False unless a copy, book read or path check failed; a file with another extension also
		/// leaves it false.
		/// </summary>
		public bool Error {
			get {
				return fError;
			}
		}
		/// <summary>
		/// 書籍の登録処理
		/// </summary>
		/// <param name="srcFilename">登録する書籍</param>
		/// <param name="reqMove">オリジナルを消すかどうかのフラグ</param>
		/// <param name="dvdbook">コンプリートの場合、一括登録処理を使う</param>
		public RegisterBook(string srcFilename, UserPreference preference, bool reqMove, bool dvdbook) {
			fError = false ;
			LogService ls = LogService.GetInstance() ;
			mPreference = preference;
			// The extension is tested before normalization; anything but .jallelix returns at once
			// with nothing registered.
			string ext = System.IO.Path.GetExtension(srcFilename).ToLower();
			if (ext != ".jallelix") {
				return;
			}
			srcFilename = pathNormal(srcFilename);
			string srcLnaFile = System.IO.Path.ChangeExtension(srcFilename, ".lna");
			mJallelixFilename = srcFilename;//目的の作業フォルダのファイル名をセット
			// Folders compare case-insensitively; a book already in the library folder is used in
			// place without copying.
			if (System.IO.Path.GetDirectoryName(srcFilename).ToLower() != mPreference.m_LibraryPath.ToLower()) {
				mJallelixFilename = mPreference.m_LibraryPath + @"\" + System.IO.Path.GetFileName(srcFilename);
				mLnaFilename = mPreference.m_LibraryPath + @"\" + System.IO.Path.GetFileName(srcLnaFile);
                if (srcFilename.ToLower() != mJallelixFilename.ToLower()) {//作業フィルとライブラリのフォルダ場違っていたら
					try {
						// When RejectReadOnly returns true for a target, the thrown exception
						// sends control to the catch below.
						if (mPreference.RejectReadOnly(mJallelixFilename)) throw new Exception("Reject ReadOnly");
						// The old target is deleted first because File.Move throws when the
						// destination exists.
						if (System.IO.File.Exists(mJallelixFilename)) System.IO.File.Delete(mJallelixFilename);
						if (reqMove) {
							System.IO.File.Move(srcFilename, mJallelixFilename);//指定したファイルを指定した場所に移動
						}else {
							System.IO.File.Copy(srcFilename, mJallelixFilename, true);
						}
						// The .lna file is optional; when absent only the book is moved or copied.
						if (System.IO.File.Exists(srcLnaFile)) {//ライセンスファイルあったら
							if (mPreference.RejectReadOnly(mLnaFilename)) throw new Exception("Reject ReadOnly");
							if (System.IO.File.Exists(mLnaFilename)) System.IO.File.Delete(mLnaFilename);
							if (reqMove) {
								System.IO.File.Move(srcLnaFile, mLnaFilename);//指定したファイルを指定した場所に移動
							}else {
								System.IO.File.Copy(srcLnaFile, mLnaFilename, true);
							}
						}
					} catch(Exception e) {
						// Any failing step lands here; a book file already moved or copied stays
						// in the library, and the user sees a message box.
						ls.Log(LogService.LogType.Debug ,
							"書籍の登録処理でエラー[002]\n" +
							"src=" 		+ srcFilename + "\n" +
							"dst=" 		+ mJallelixFilename + "\n" + 
							e) ;
						System.Windows.Forms.MessageBox.Show(MessageService.GetInstance().GetMessage("sysMes-107"), MessageService.GetInstance().GetMessage("sysMes-27"), MessageBoxButtons.OK, MessageBoxIcon.Stop); // ファイルのコピーに失敗しました。
						fError = true ;
						return;
					}
				}else {
					mJallelixFilename = srcFilename;
				}
			} else {
				mJallelixFilename = srcFilename;
			}

			if (ext.ToLower() == ".jallelix") {
				mBookService = new BookService(mJallelixFilename);
				// HaveFile false means BookService could not read the book; the failure is logged
				// and Error is set.
				if (mBookService.HaveFile)
				{//ちゃんと読めなかったらmHaveFile == falseの為何もしない
					// The second extension is the language ID: "book.en.jallelix" gives ".en",
					// including the dot, and a name with one extension gives "".
					string langID = System.IO.Path.GetFileNameWithoutExtension(mJallelixFilename);
					langID = System.IO.Path.GetExtension( langID ) ;
					CreateBookInfo(langID, null, null);
					CreateThumbnail();
				} else {
					LogService.GetInstance().Log(LogService.LogType.Downloader, "Book Regist. BookService Error File=" + System.IO.Path.GetFileName(srcFilename)) ;
					fError = true ;
					return ;
				}
			}
			LogService.GetInstance().Log(LogService.LogType.Downloader, "Book Regist. File=" + System.IO.Path.GetFileName(srcFilename)) ;
			// dvdbookで一括登録
			if (dvdbook) {
				// DVD registration records the library file name with the BookID read from the
				// book.
				LogService.GetInstance().DvdRegist(System.IO.Path.GetFileName(mJallelixFilename), mBookService.BookID);
			}
		}
		public RegisterBook(string srcFilename, UserPreference preference , string linkBack, string dealerID) {
			fError = false ;
			LogService ls = LogService.GetInstance() ;
			mPreference = preference;
			// No copying here: the file must already be at srcFilename, and a missing file sets
			// Error.
			mJallelixFilename = srcFilename; //目的の作業フォルダのファイル名をセット
			string ext = System.IO.Path.GetExtension(srcFilename).ToLower();

			if (ext == ".jallelix") {
				if (System.IO.File.Exists(mJallelixFilename)) {
					mBookService = new BookService(mJallelixFilename);
					if (!mBookService.HaveFile)//ちゃんと読めなかったらmHaveFile == falseの為何もしない
					{
						fError = true ;
						ls.Log(LogService.LogType.Downloader, "Book Regist. File=" + System.IO.Path.GetFileName(srcFilename) + "がエラー。") ;
						return ;
					}
					string langID = System.IO.Path.GetFileNameWithoutExtension(mJallelixFilename);
					langID = System.IO.Path.GetExtension( langID ) ;
					// A language suffix other than .JP with no language data from BookService is
					// only logged; registration still continues.
					if ((langID.Length != 0) && (mBookService.langDataFile == null) && langID.ToUpper() != ".JP") {
						ls.Log(LogService.LogType.Downloader, "Book Regist: Language file unscramble failed.");
					}
					CreateBookInfo(langID, linkBack, dealerID) ;
					CreateThumbnail();
				} else
				{
					fError = true ;
					ls.Log(LogService.LogType.Downloader, "Book Regist. FileNotFound=" + System.IO.Path.GetFileName(srcFilename)) ;
					return ;
				}
				ls.Log(LogService.LogType.Downloader, "Book Regist. File=" + System.IO.Path.GetFileName(srcFilename)) ;
			} // if (ext == ".jallelix") {
		}

		private bool IsContents(string ext) {
			if (ext.ToLower() == ".jallelix") return true;
			if (ext.ToLower() == ".ebx") return true;
			if (ext.ToLower() == ".ebz") return true;
			return false;
		}

		public void CreateBookInfo(string langID , string linkBack , string dealerID) {
			string BookID = mBookService.BookID;

			// The language suffix is appended only when BookID has no extension of its own: "ABC"
			// with ".en" gives "ABC.en", while "ABC.x" stays unchanged.
			if (langID.Length != 0) {
				string ext = System.IO.Path.GetExtension(BookID);
				if (ext.Length == 0) {
					BookID += langID;
				}
			}

			System.Text.Encoding infEncoding = System.Text.Encoding.GetEncoding("UTF-16");
			string infFile = mPreference.m_InfoPath + "\\" + BookID + ".inf";
			// BookID comes from the book file, so the path is checked; an ID such as "..\x"
			// resolves outside the info folder and is refused.
			if (!IsInInfoPath(infFile)) {
				LogService.GetInstance().Log(LogService.LogType.Downloader, "Book Regist. Invalid BookID=" + BookID) ;
				fError = true ;
				return ;
			}
			UserPreference.GetInstance().RejectReadOnly(infFile);
			// Overwrites any existing .inf; the finally block closes the writer even if a
			// BookService property throws.
			System.IO.StreamWriter sw = new System.IO.StreamWriter(infFile, false, infEncoding);
			try {
				sw.WriteLine("[Book]");
				sw.WriteLine("BookClassID=" + mBookService.BookClassID);
				sw.WriteLine("BookDate=" + mBookService.BookDate);
				sw.WriteLine("BookName=" + mBookService.BookName);
				sw.WriteLine("BookNameK=" + mBookService.BookNameK);
				sw.WriteLine("Comment=" + mBookService.Comment.Trim(new char[]{'\n', '\r', ' ', '\t'}));
				sw.WriteLine("File=" + System.IO.Path.GetFileName(mJallelixFilename));
				sw.WriteLine("FolderName=ライブラリ");
				sw.WriteLine("ISBN=" + mBookService.Id);
				sw.WriteLine("Id=" + BookID);//ファイル名からライブラリIDに表示をかえる
				// The access date is today in fixed year/month/day form with the invariant
				// culture, so regional settings do not change it.
				sw.WriteLine("LstAccess=" + System.DateTime.Now.Date.ToString("yyyy/MM/dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
				sw.WriteLine("Page=" + mBookService.Page);
				sw.WriteLine("PublisherName=" + mBookService.PublisherName);
				sw.WriteLine("PublisherNameK=" + mBookService.PublisherNameK);
				sw.WriteLine("SeriesName=" + mBookService.SeriesName);
				sw.WriteLine("SeriesNameK=" + mBookService.SeriesNameK);
				sw.WriteLine("WriterName=" + mBookService.WriterName);
				sw.WriteLine("WriterNameK=" + mBookService.WriterNameK);
				//リンクバックとディラーIDを追加
				if (linkBack != null && linkBack.Length != 0) {
					sw.WriteLine("LinkBack=" + linkBack);
				}
				if (dealerID != null && dealerID.Length != 0) {
					sw.WriteLine("DealerID=" + dealerID);
				}
			}
			finally {
				sw.Close();
			}
		}

		/// <summary>
		/// サムネイルを作る
		/// </summary>
		public void CreateThumbnail() {
			// Thumbnails are named from BookID without the language suffix, unlike the .inf:
			// "ABC.en.inf" pairs with "ABC.bmp" and "ABC.s.bmp".
			string path = mPreference.m_InfoPath + "\\" + mBookService.BookID + ".bmp";
			if (!IsInInfoPath(path)) {
				LogService.GetInstance().Log(LogService.LogType.Downloader, "Book Regist. Invalid BookID=" + mBookService.BookID) ;
				fError = true ;
				return ;
			}
			// Image 0 goes to the .bmp and image 1 to the .s.bmp; a failed check on the second
			// path leaves the first already written.
			mBookService.ExportImage(0, path);
			path = mPreference.m_InfoPath + "\\" + mBookService.BookID + ".s.bmp";
			if (!IsInInfoPath(path)) {
				fError = true ;
				return ;
			}
			mBookService.ExportImage(1, path);
		}

		private bool IsInInfoPath(string file) {
			// The trailing separator stops a prefix match on a sibling folder: with base C:\info\,
			// C:\info2\a.inf fails; GetFullPath also resolves ".." before comparing.
			string baseDir = System.IO.Path.GetFullPath(mPreference.m_InfoPath + "\\");
			string full = System.IO.Path.GetFullPath(file);
			return full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}
	}
}
