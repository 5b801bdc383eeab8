using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace Reader3.DM
{
	/// <summary>
	/// The download manager window. The bookshelf queues a book with RequestInf: its request is
	/// keyring\&lt;id&gt;.inf (LinkBack=, DealerID=) and its shelf record has been moved to
	/// download\temp\&lt;id&gt;.inf (BookName=, File=). The books are fetched one after another from
	/// the store, EnvService.TrunkRoomURL with "file=&lt;File&gt;" added, through the proxy that
	/// ReaderProxy picks, into download\temp; then each is moved into the library, registered
	/// (RegisterBook) and its record leaves temp. A book that failed or was cancelled gets its
	/// record back in download\info, so it shows in folder 0 again.
	/// </summary>
	public class DownloadForm : Form
	{
		private static DownloadForm instance = null;

		/// <summary>
		/// One queued book.
		/// </summary>
		private class Request
		{
			public string KeyringInf;
			public string TempInf;
			public string BookName;
			public string File;
			public string LinkBack;
			public string DealerID;
			public string Url;
			public string Error;
			public DownloadManagerState State = DownloadManagerState.Idle;
			public ListViewItem Item;
		}

		private delegate void ProgressHandler(Request req, long done, long total);
		private delegate void FinishHandler(Request req, string error);

		private ListView queueListView;
		private ProgressBar progressBar;
		private Label statusLabel;
		private Button cancelButton;
		private MessageService mesServer;
		private DownloadManagerState state = DownloadManagerState.Idle;
		private Request current = null;
		private volatile bool fCancel = false;

		/// <summary>
		/// The open download window; null when none is open.
		/// </summary>
		public static DownloadForm Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Whether the book of this request (keyring\&lt;id&gt;.inf) is queued or downloading.
		/// </summary>
		public static bool DownloadFileExists(string keyringInf)
		{
			if (instance == null) {
				return false;
			}
			foreach (ListViewItem item in instance.queueListView.Items) {
				Request req = (Request)item.Tag;
				if (req.State <= DownloadManagerState.Active && String.Compare(req.KeyringInf, keyringInf, true) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Queues one book, opening the window when none is open.
		/// </summary>
		public static void RequestInf(string keyringInf, string tempInf)
		{
			if (instance == null) {
				instance = new DownloadForm();
				instance.Show();
			}
			instance.AddRequest(keyringInf, tempInf);
		}

		/// <summary>
		/// Active while a book is downloading, Complete when the queue has run out, Cansel after the
		/// user cancelled.
		/// </summary>
		public DownloadManagerState State
		{
			get { return state; }
		}

		public DownloadForm()
		{
			mesServer = MessageService.GetInstance();
			this.Text = mesServer.GetMessage("sysMes-5");
			this.ClientSize = new Size(480, 260);
			this.MinimumSize = new Size(320, 200);
			this.StartPosition = FormStartPosition.CenterScreen;

			queueListView = new ListView();
			queueListView.View = View.Details;
			queueListView.FullRowSelect = true;
			queueListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			queueListView.Bounds = new Rectangle(8, 8, 464, 172);
			queueListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			queueListView.Columns.Add(mesServer.GetMessage("dm-Book"), 300);
			queueListView.Columns.Add(mesServer.GetMessage("dm-State"), 150);

			statusLabel = new Label();
			statusLabel.Bounds = new Rectangle(8, 186, 464, 20);
			statusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			progressBar = new ProgressBar();
			progressBar.Bounds = new Rectangle(8, 222, 370, 24);
			progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			progressBar.Maximum = 100;

			cancelButton = new Button();
			cancelButton.Bounds = new Rectangle(386, 220, 86, 28);
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.Text = mesServer.GetMessage("dm-Cancel");
			cancelButton.Click += new EventHandler(cancelButton_Click);

			this.Controls.AddRange(new Control[] { queueListView, statusLabel, progressBar, cancelButton });
			this.FormClosing += new FormClosingEventHandler(DownloadForm_FormClosing);
		}

		private void AddRequest(string keyringInf, string tempInf)
		{
			Request req = new Request();
			req.KeyringInf = keyringInf;
			req.TempInf = tempInf;
			req.BookName = Path.GetFileNameWithoutExtension(tempInf);
			try {
				Attribute record = new Attribute();
				record.LoadFromIni(tempInf, "UTF-16");
				req.File = record.GetValue("File");
				if (record.GetValue("BookName") != null && record.GetValue("BookName").Length != 0) {
					req.BookName = record.GetValue("BookName");
				}
				Attribute request = new Attribute();
				request.LoadFromIni(keyringInf, "UTF-16");
				req.LinkBack = request.GetValue("LinkBack");
				req.DealerID = request.GetValue("DealerID");
			}
			catch (Exception e) {
				req.Error = e.Message;
			}
			req.Item = new ListViewItem(new string[] { req.BookName, mesServer.GetMessage("dm-Waiting") });
			req.Item.Tag = req;
			queueListView.Items.Add(req.Item);
			if (current == null) {
				StartNext();
			}
		}

		/// <summary>
		/// Starts the first waiting book, or marks the queue done.
		/// </summary>
		private void StartNext()
		{
			fCancel = false;
			foreach (ListViewItem item in queueListView.Items) {
				Request req = (Request)item.Tag;
				if (req.State != DownloadManagerState.Idle) {
					continue;
				}
				current = req;
				cancelButton.Enabled = true;
				req.State = DownloadManagerState.Active;
				state = DownloadManagerState.Active;
				req.Item.SubItems[1].Text = mesServer.GetMessage("dm-Downloading");
				statusLabel.Text = req.BookName;
				progressBar.Value = 0;
				string url = EnvService.GetInstance().TrunkRoomURL;
				if (req.Error == null && (req.File == null || req.File.Length == 0)) {
					req.Error = mesServer.GetMessage("lb-mb-InfErro");
				}
				if (req.Error == null && url.Length == 0) {
					req.Error = mesServer.GetMessage("dm-NoStore");
				}
				if (req.Error != null) {
					Finished(req, req.Error);
					return;
				}
				req.Url = url + (url.IndexOf("?") == -1 ? "?" : "&") + "file=" + Uri.EscapeDataString(req.File);
				Thread worker = new Thread(new ParameterizedThreadStart(Download));
				worker.IsBackground = true;
				worker.Start(req);
				return;
			}
			current = null;
			if (state == DownloadManagerState.Active) {
				state = DownloadManagerState.Complete;
			}
			cancelButton.Enabled = false;
		}

		/// <summary>
		/// Runs on its own thread: fetches the book into download\temp.
		/// </summary>
		private void Download(object o)
		{
			Request req = (Request)o;
			string part = PartFile(req);
			string error = null;
			LogService.GetInstance().Log(LogService.LogType.Downloader, "Download start URL=" + req.Url);
			try {
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(req.Url);
				request.Proxy = new ReaderProxy().GetValidProxy(req.Url);
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (Stream input = response.GetResponseStream())
				using (FileStream output = new FileStream(part, FileMode.Create)) {
					long total = response.ContentLength;
					long done = 0;
					byte[] buffer = new byte[65536];
					int length;
					while ((length = input.Read(buffer, 0, buffer.Length)) > 0) {
						if (fCancel) {
							error = mesServer.GetMessage("dm-Cancelled");
							break;
						}
						output.Write(buffer, 0, length);
						done += length;
						BeginInvoke(new ProgressHandler(Progress), req, done, total);
					}
				}
			}
			catch (Exception e) {
				error = e.Message;
			}
			if (error != null) {
				try { File.Delete(part); } catch (Exception) { }
			}
			try {
				BeginInvoke(new FinishHandler(Finished), req, error);
			}
			catch (Exception) {
				// The window has been closed; its records are back in download\info already.
			}
		}

		private string PartFile(Request req)
		{
			return UserPreference.GetInstance().m_DownloadPath + "\\temp\\" + Path.GetFileName(req.File);
		}

		private void Progress(Request req, long done, long total)
		{
			int percent = (total > 0) ? (int)(done * 100 / total) : 0;
			progressBar.Value = Math.Min(percent, 100);
			statusLabel.Text = req.BookName + "  " + (done / 1024) + " / " + (total / 1024) + " KB";
			req.Item.SubItems[1].Text = mesServer.GetMessage("dm-Downloading") + " " + percent + "%";
		}

		/// <summary>
		/// Back on the window's thread: registers a fetched book and takes its record out of temp.
		/// </summary>
		private void Finished(Request req, string error)
		{
			if (req.State != DownloadManagerState.Active) {
				return;
			}
			UserPreference pref = UserPreference.GetInstance();
			if (error == null && fCancel) {
				error = mesServer.GetMessage("dm-Cancelled");
				File.Delete(PartFile(req));
			}
			if (error == null) {
				string book = pref.m_LibraryPath + "\\" + Path.GetFileName(req.File);
				try {
					if (pref.RejectReadOnly(book)) {
						throw new Exception("Reject ReadOnly");
					}
					if (File.Exists(book)) {
						File.Delete(book);
					}
					File.Move(PartFile(req), book);
					RegisterBook register = new RegisterBook(book, pref, req.LinkBack, req.DealerID);
					if (register.Error) {
						File.Delete(book);
						error = mesServer.GetMessage("sysMes-27");
					}
				}
				catch (Exception e) {
					error = e.Message;
				}
			}
			req.Error = error;
			req.State = fCancel ? DownloadManagerState.Cansel : DownloadManagerState.Complete;
			if (error == null) {
				pref.RejectReadOnly(req.TempInf);
				File.Delete(req.TempInf);
				req.Item.SubItems[1].Text = mesServer.GetMessage("dm-Complete");
				progressBar.Value = 100;
				LogService.GetInstance().Log(LogService.LogType.Downloader, "Download complete File=" + req.File);
			}
			else {
				PutBack(req);
				req.Item.SubItems[1].Text = fCancel ? error : mesServer.GetMessage("dm-Failed") + ": " + error;
				LogService.GetInstance().Log(LogService.LogType.Downloader, "Download failed File=" + req.File + " " + error);
			}
			statusLabel.Text = req.BookName + ": " + req.Item.SubItems[1].Text;
			RefreshBookShelf();
			StartNext();
		}

		/// <summary>
		/// The book's record goes back from download\temp to download\info.
		/// </summary>
		private void PutBack(Request req)
		{
			try {
				UserPreference pref = UserPreference.GetInstance();
				string info = pref.m_DownloadPath + "\\info\\" + Path.GetFileName(req.TempInf);
				pref.RejectReadOnly(info);
				if (File.Exists(info)) {
					File.Delete(info);
				}
				File.Move(req.TempInf, info);
			}
			catch (Exception e) {
				LogService.GetInstance().Log(LogService.LogType.Downloader, "Download restore failed " + req.TempInf + " " + e.Message);
			}
		}

		private void RefreshBookShelf()
		{
			BookShelf shelf = BookShelf.Instance;
			if (shelf != null) {
				shelf.RefreshList();
			}
		}

		/// <summary>
		/// Stops the running download and puts every unfinished book back into folder 0.
		/// </summary>
		private void CancelAll()
		{
			fCancel = true;
			foreach (ListViewItem item in queueListView.Items) {
				Request req = (Request)item.Tag;
				if (req.State == DownloadManagerState.Idle) {
					req.State = DownloadManagerState.Cansel;
					req.Item.SubItems[1].Text = mesServer.GetMessage("dm-Cancelled");
					PutBack(req);
				}
			}
			state = DownloadManagerState.Cansel;
			RefreshBookShelf();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			CancelAll();
		}

		private void DownloadForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (current != null) {
				current.State = DownloadManagerState.Cansel;
				PutBack(current);
				current = null;
			}
			CancelAll();
			instance = null;
		}
	}
}
