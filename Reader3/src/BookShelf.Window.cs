using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The library window: its start and the restore and save of its layout, the book
	/// information panel, the skin of its controls, and the work left for idle time.
	/// </summary>
	public partial class BookShelf : R3BaseForm
	{
		private static BookShelf staticBookShelf = null;

		// The sort column of the writer: the reading of the writer's name, as the title sorts
		// on the reading of the title (14).
		private const int SORT_WRITER = 16;

		// The book information ids (profile library/bookinfos) by the row's sub-item that holds
		// each value.
		private static readonly string[] SUBITEM_NAMES = { "BookName", "WriterName", "BuyDate", "AccDate",
			"Comment", "Id", "File", "Page", "ISBN", "PublisherName", "SeriesName", "BookClassID", "BookDate" };

		private EnvService envServer;
		private MessageService mesServer;
		private FolderServer folderServer;
		private ListViewItemSorter listViewItemSorter = new ListViewItemSorter();
		private ArrayList headerButtonList = new ArrayList();
		private ArrayList attachBookList = new ArrayList();
		private ArrayList bookPtrList = new ArrayList();
		private ArrayList lvInfFiles = new ArrayList();
		private ArrayList infoHeaders = new ArrayList();
		private string selectFolder = "";
		private string lastBookID = "";
		private string messageInformation;
		private string fLibraryCaption;
		private ImageButton lastDockHeader;
		private ListViewItem lvDblClickItem;
		private int infoRows;
		private int infoCols = 2;
		private int infoShowRows;
		private bool fListMode = true;
		private bool fToolMode;
		private bool isVista;
		private bool lvKeyDown = false;
		private bool reqExecuteViewer = false;
		private bool reqRedrawBookList = false;
		private bool reqBookListViewRedraw = false;
		private bool reqListViewCheckboxUpdate = false;
		private Form splash;

		public BookShelf(SkinService skin)
		{
			staticBookShelf = this;
			envServer = EnvService.GetInstance();
			fToolMode = envServer.DebugMode;
			mesServer = MessageService.GetInstance();
			messageInformation = mesServer.GetMessage("cap-Info");
			fLibraryCaption = mesServer.GetMessage("cap-Library");
			isVista = new Role().IsVista();
			SplashOpen();

			InitializeComponent();
			SetSkinServer(skin);
			SetSkinUsing(true);
			SetDeskTopSize(true);

			folderServer = new FolderServer(UserPreference.GetInstance().m_LibraryPath);
			for (int i = 0; i < folderServer.Count; i++)
			{
				folderButtonList.Add(mesServer.GetMessage("fld-" + folderServer.GetFolderID(i)));
			}
			envServer.GetBookInfoHeader(ref infoHeaders);
			infoRows = infoHeaders.Count;
			infoShowRows = infoCaptionBox.Height / 16;

			SetHeaderList();
			SkinMapping();
			SkinSetColumnHeader();
			SkinSetInfoPanels();
			RestoreBookShelfEnvironment();
			StartUpSort();
			RestoreDownloadInf();
			Application.Idle += new EventHandler(BookShelf_Idle);
			AppRegistry.SetBookShelfState(true);
		}

		public string LibraryCaption
		{
			get{return fLibraryCaption;}
		}

		/// <summary>
		/// While the download window fetches its queue, the window refuses to close.
		/// </summary>
		public bool CanNotClose
		{
			get{return DM.DownloadForm.Instance != null && DM.DownloadForm.Instance.State == DM.DownloadManagerState.Active;}
		}

		#region 起動・終了
		private void SplashOpen()
		{
			splash = new Form();
			splash.FormBorderStyle = FormBorderStyle.None;
			splash.StartPosition = FormStartPosition.CenterScreen;
			splash.ShowInTaskbar = false;
			splash.Size = new Size(320, 80);
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = mesServer.GetMessage("lb-Splash");
			splash.Controls.Add(label);
			splash.Show();
			splash.Update();
		}

		private void SplashClose()
		{
			if (splash != null)
			{
				splash.Close();
				splash.Dispose();
				splash = null;
			}
		}

		/// <summary>
		/// The window, the information panel, the view and the shelf size as they were saved.
		/// </summary>
		private void RestoreBookShelfEnvironment()
		{
			if (envServer.BookShelfWidth > 0 && envServer.BookShelfHeight > 0)
			{
				Bounds = new Rectangle(envServer.BookShelfLeft, envServer.BookShelfTop, envServer.BookShelfWidth, envServer.BookShelfHeight);
			}
			if (envServer.WinState == (int)FormWindowState.Maximized)
			{
				WindowState = FormWindowState.Maximized;
			}
			descPanel.Visible = envServer.BookInfoPanelVisible;
			imageBookList.ToolTipMode = !envServer.BookInfoPanelVisible;
			fListMode = (envServer.ViewStyle != "shelf");
			int size = envServer.BackbornSize;
			if (size >= 0 && size <= (int)ImageBookListView.BookImageSize.Small)
			{
				imageBookList.BookSize = (ImageBookListView.BookImageSize)size;
			}
		}

		/// <summary>
		/// The columns as they were saved; their defaults on the first start. This runs once the
		/// window is shown, since the columns' visibility is read from their buttons.
		/// </summary>
		private void RestoreHeaderLayout()
		{
			ResetHeaderWidth();
			HeaderLeftDock();
			// Hidden columns are hidden as the header menu hides them.
			if (!envServer.HeaderWriter) menuShowWriter_Click(this, EventArgs.Empty);
			if (!envServer.HeaderBuyDate) menuShowBuyDate_Click(this, EventArgs.Empty);
			if (!envServer.HeaderAccessDate) menuShowAccDate_Click(this, EventArgs.Empty);
			if (!envServer.HeaderDescription) menuShowDesc_Click(this, EventArgs.Empty);
			if (envServer.IsFirstActivate)
			{
				LvHeaderReset();
			}
			else
			{
				for (int i = 0; i < 4; i++)
				{
					ImageButton btn = (ImageButton)headerButtonList[i];
					if (btn.Visible)
					{
						bookListView.Columns[i].Width = envServer.GetLvHeaderWidth(i);
						SetHeaderWidth(btn, bookListView.Columns[i].Width);
					}
				}
			}
			lvHeaderSizeChanged();
		}

		/// <summary>
		/// The counterpart of RestoreBookShelfEnvironment, with the folder to open next time, the
		/// sort and the columns' widths.
		/// </summary>
		private void SaveBookShelfEnvironment(int folderIndex)
		{
			Rectangle bounds = (WindowState == FormWindowState.Normal) ? Bounds : RestoreBounds;
			envServer.LastFolderID = folderIndex;
			envServer.BookShelfLeft = bounds.Left;
			envServer.BookShelfTop = bounds.Top;
			envServer.BookShelfWidth = bounds.Width;
			envServer.BookShelfHeight = bounds.Height;
			envServer.WinState = (int)WindowState;
			envServer.HeaderSelection = headerComboBox.SelectedIndex;
			envServer.SortType = (string)sortButton.Tag;
			envServer.BookInfoPanelVisible = descPanel.Visible;
			envServer.ViewStyle = fListMode ? "list" : "shelf";
			for (int i = 0; i < 4; i++)
			{
				envServer.SetLvHeaderWidth(i, bookListView.Columns[i].Width);
			}
			envServer.IsFirstActivate = false;
			envServer.SaveEnvXml();
		}

		private void BookShelf_Load(object sender, EventArgs e)
		{
			RestoreHeaderLayout();
			WorkSpaceResizing();
			int folderIndex = envServer.LastFolderID;
			if (folderIndex < 0 || folderIndex >= folderButtonList.Count)
			{
				folderIndex = 1;
			}
			folderButtonList.SelectedIndex = folderIndex;
			FirstListItemSelect();
			SplashClose();
		}

		private void BookShelf_Resize(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized || skinServer == null)
			{
				return;
			}
			SkinServer.SetSkinImageButton(WindowState == FormWindowState.Maximized ? "WinNormal" : "WinMax", winSizeButton);
			WorkSpaceResizing();
			if (!fListMode)
			{
				reqRedrawBookList = true;
			}
			Invalidate();
		}

		private void folderButtonList_SelectedIndexChanged(object sender, EventArgs e)
		{
			LibraryButtonsEnabler(false);
			RefreshList();
		}

		/// <summary>
		/// The work the handlers leave for when the window is idle: opening the viewer, laying the
		/// shelf out again, repainting the list and updating its state images.
		/// </summary>
		private void BookShelf_Idle(object sender, EventArgs e)
		{
			if (reqExecuteViewer)
			{
				reqExecuteViewer = false;
				ExecuteViewer();
			}
			if (reqRedrawBookList)
			{
				reqRedrawBookList = false;
				if (!fListMode)
				{
					imageBookList.ResetTop();
					imageBookList.ImageUpdate();
					SetDisplayMode(fListMode);
					imageBookList.RestoreSelectedFromListView();
				}
			}
			if (reqBookListViewRedraw)
			{
				reqBookListViewRedraw = false;
				bookListView.Invalidate();
			}
			if (reqListViewCheckboxUpdate)
			{
				reqListViewCheckboxUpdate = false;
				LvCheckBoxUpdate();
			}
		}
		#endregion

		#region 書籍情報
		/// <summary>
		/// Fills the information panel from a row (null empties it) and makes that row's book the
		/// one the viewer opens.
		/// </summary>
		private void ShowBookInformation(ListViewItem item)
		{
			int row = 0;
			if (item == null)
			{
				lastBookID = "";
				thumbPicBox.Visible = false;
				descCaptionBox.Text = "";
			}
			else
			{
				lastBookID = item.SubItems[5].Text;
				SetThumbBmp(item.SubItems[6].Text, lastBookID);
				descCaptionBox.Text = item.SubItems[4].Text;
				for (int i = 0; i < infoHeaders.Count; i++)
				{
					int col = Array.IndexOf(SUBITEM_NAMES, infoHeaders[i]);
					if (col != -1 && envServer.GetBookInfoHeaderEnable(i))
					{
						infoCaptionBox.SetCellText(row, 0, mesServer.GetMessage("bi-" + infoHeaders[i]));
						infoCaptionBox.SetCellText(row, 1, item.SubItems[col].Text);
						row++;
					}
				}
			}
			for (; row < infoRows; row++)
			{
				infoCaptionBox.SetCellText(row, 0, "");
				infoCaptionBox.SetCellText(row, 1, "");
			}
		}

		/// <summary>
		/// After a sort: the single selected row, else the row now at the top of the list.
		/// </summary>
		private void SetBookInfoPanelFromLvTop()
		{
			if (bookListView.SelectedItems.Count == 1)
			{
				ShowBookInformation(bookListView.SelectedItems[0]);
				return;
			}
			ShowBookInformation(GetLvTopItem());
		}
		#endregion

		#region スキン
		private void SkinMapping()
		{
			SkinServer.SetSkinImageButton("CloseButton", closeButton);
			SkinServer.SetSkinImageButton("WinMax", winSizeButton);
			SkinServer.SetSkinImageButton("WinMin", minButton);
			for (int i = 0; i < folderButtonList.Count; i++)
			{
				SkinServer.SetSkinImageButton("FolderButton", folderButtonList[i]);
			}
			SkinServer.SetSkinImageButton("ViewButton", viewButton);
			SkinServer.SetSkinImageButton("InfoClose", descPanelCloseButton);
			SkinServer.SetSkinImagePanel("InfoPanel", descPanel);
			lblBookCount.BackColor = SkinServer.GetSkinImageColor("Form");
		}

		/// <summary>
		/// "u" (ascending) or "d" (descending) in the sort button's Tag, and its arrow.
		/// </summary>
		private void SkinSetSortButton(bool ascending)
		{
			sortButton.Tag = ascending ? "u" : "d";
			SkinServer.SetSkinImageButton("SortButton", sortButton, ascending ? SkinService.Arrow.Up : SkinService.Arrow.Down);
		}

		/// <summary>
		/// The view button names the view it switches to.
		/// </summary>
		private void SetListButton()
		{
			SkinServer.SetSkinImageButton("ListStyle", listStyleButton);
			listStyleButton.Caption = mesServer.GetMessage(fListMode ? "lb-ShelfView" : "lb-ListView");
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!fSkinUsed)
			{
				base.OnPaint(e);
				return;
			}
			SkinServer.FormSkin(this, e.Graphics, Color.Empty);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Point(8, 10), Color.White);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}
		#endregion

		#region ボタン・キー
		private void LibraryButtonsEnabler(bool enable)
		{
			folderButtonList.Enabled = enable;
			viewButton.Enabled = enable;
			headerComboBox.Enabled = enable;
			sortButton.Enabled = enable;
			LibraryButtonsEnablerSmall(enable);
		}

		/// <summary>
		/// The view button and the size menu, while the shelf is being built.
		/// </summary>
		private void LibraryButtonsEnablerSmall(bool enable)
		{
			listStyleButton.Enabled = enable;
			menuSize.Enabled = enable && !fListMode;
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void minButton_Click(object sender, EventArgs e)
		{
			WindowState = FormWindowState.Minimized;
		}

		private void winSizeButton_Click(object sender, EventArgs e)
		{
			WindowState = (WindowState == FormWindowState.Maximized) ? FormWindowState.Normal : FormWindowState.Maximized;
		}

		private void trayListView_SizeChanged(object sender, EventArgs e)
		{
			lvScrollBar.Height = trayListView.Bottom - lvScrollBar.Top;
		}

		/// <summary>
		/// Up and Down keep the focused row in sight; Space selects it or takes it out.
		/// </summary>
		private void bookListView_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
					LvScrollByKey(false);
					break;
				case Keys.Down:
					LvScrollByKey(true);
					break;
				case Keys.Space:
					LvInvertSelect();
					e.Handled = true;
					break;
			}
		}
		#endregion

		#region ファイル
		/// <summary>
		/// Tool mode: a book dropped on the list opens in the tool viewer; false when its key
		/// cannot be read.
		/// </summary>
		private bool DropFileOpen(string path)
		{
			BookService bs = new BookService(path, true);
			bool readable = bs.HaveFile && bs.RentalStatus != 2;
			bs.ServiceClose();
			if (!readable)
			{
				return false;
			}
			Viewer.CreateViewerForTool(path, false);
			return true;
		}

		private void ShowReadKeyError()
		{
			MessageBox.Show(mesServer.GetMessage("lb-mb-ReadKeyError"), mesServer.GetMessage("cap-Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Moves a book's record from the shown folder into another folder's info folder, and
		/// lists the shown folder again.
		/// </summary>
		private void DropFileMove(int folderIndex, string bookID)
		{
			int from = folderButtonList.SelectedIndex;
			string src = new InfoFolderService(selectFolder, folderServer.GetFolderID(from) == "V2").GetInfoFolderPath() + "\\" + bookID + ".inf";
			string dst = new InfoFolderService(folderServer.GetFolderPathname(folderIndex), folderServer.GetFolderID(folderIndex) == "V2").GetInfoFolderPath() + "\\" + bookID + ".inf";
			if (from != folderIndex && File.Exists(src))
			{
				UserPreference.GetInstance().RejectReadOnly(dst);
				if (File.Exists(dst))
				{
					File.Delete(dst);
				}
				File.Move(src, dst);
			}
			RefreshList();
		}

		/// <summary>
		/// Asked before books are queued while no download window is open; false stops queuing.
		/// </summary>
		private bool DownloadInfoDialog(bool confirm)
		{
			return MessageBox.Show(mesServer.GetMessage("lb-mb-DownloadInfo"), mesServer.GetMessage("sysMes-5"),
				MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK;
		}

		/// <summary>
		/// Free bytes on the drive of root; 0 when it cannot be read.
		/// </summary>
		private long GetDiskFree(string root)
		{
			try
			{
				return new DriveInfo(root).AvailableFreeSpace;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// The books of the DVD (complete) edition lie in the dvd folder beside the reader.
		/// </summary>
		private string GetDVDPath()
		{
			return UserPreference.GetInstance().m_ApplicationPath + "\\dvd";
		}

		private string GetDVDInfoPath()
		{
			return new InfoFolderService(GetDVDPath(), false).GetInfoFolderPath();
		}

		private bool IsDVDInstalled(string infoPath)
		{
			return Directory.Exists(infoPath);
		}
		#endregion
	}
}
