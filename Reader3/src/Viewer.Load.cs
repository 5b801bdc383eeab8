using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// ビューワー: 生成、起動時の読み込み、設定の保存
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		/// <summary>
		/// Opens the book for the bookshelf (form) or alone (form null). When the book cannot be
		/// opened (no book, or an expired rental) the viewer is not registered in
		/// staticViewerList and closes itself as soon as it is shown.
		/// </summary>
		public Viewer(string bookFilename, BookShelf form, bool only)
		{
			owner = form;
			viewerOnlyMode = only;
			ViewerCore(bookFilename, form, only);
		}

		/// <summary>
		/// 投稿モード: 閉じるときに設定を保存せず、ToolKeyring を空にする
		/// </summary>
		public bool PostMode
		{
			set { fPostMode = value; }
		}

		/// <summary>
		/// Makes what the rest of the viewer uses: the services, the strip marker, the tool-bar
		/// tables, the sound, and the settings taken from the reader's profile.
		/// </summary>
		private void ViewerInitialize()
		{
			readerEnvServer = EnvService.GetInstance();
			mesServer = MessageService.GetInstance();
			cursorServer = CursorService.GetInstance();
			envServer = new ViewerEnvService();
			// The viewer's own skin until the bookshelf hands over its share (SetSkinServer).
			skinServer = new SkinService();
			divideForm = new DivideForm();
			divideForm.Owner = this;

			toolBarVisible = new bool[4];
			toolBarPanels = new ImagePanel[4];
			commandPanelLocations = new Rectangle[4];
			InitToolBar();

			StartPosition = FormStartPosition.Manual;
			// The page keeps the focus; the form sees the keys first.
			KeyPreview = true;
			pickerScreen.Owner = this;
			pickerScreen.WorkPanel = WorkPanel;
			pickerScreen.WidthMaxVPix = readerEnvServer.PickerVPix;
			ViewBox.ReadFinishImages = GetBookmarkFile();
			ViewBoxNext.ReadFinishImages = ViewBox.ReadFinishImages;
			ViewBox.VisibleBookmark = true;
			ViewBoxNext.VisibleBookmark = true;
			ApplyEnvironment();
			ViewBoxInitialize();
		}

		/// <summary>
		/// The reader's settings that the viewer follows; again after the settings button.
		/// </summary>
		private void ApplyEnvironment()
		{
			if (readerEnvServer.ZoomDelta > 0)
			{
				userZoomDelta = readerEnvServer.ZoomDelta / 100.0;
			}
			if (readerEnvServer.AutoPageTime > 0)
			{
				autoViewTimer.Interval = readerEnvServer.AutoPageTime;
			}
			viewerToolTip.Active = readerEnvServer.ToolTip;
			ViewBox.PageChangeWidth = ViewBoxNext.PageChangeWidth = readerEnvServer.PageChangeWidth;
			ViewBox.BookmarkTransparent = ViewBoxNext.BookmarkTransparent = readerEnvServer.BookmarkTransparent;
			string sound = readerEnvServer.SoundFileUsing ? readerEnvServer.SoundFile
				: UserPreference.GetInstance().m_ApplicationPath + @"\system\ui\sound\" + DEFAULT_SOUND_FILE;
			soundPlayer = new SoundService(sound);
		}

		/// <summary>
		/// Opens the book and hands it to the page boxes, then takes back this book's saved state
		/// (info\&lt;book id&gt;.xml beside its record). False when the file is no book or its
		/// rental has expired.
		/// </summary>
		private bool InfoBlockLoad(string bookFilename)
		{
			bookServer = new BookService(bookFilename);
			if (!bookServer.HaveFile || bookServer.RentalStatus == 2)
			{
				return false;
			}
			pageMaxCount = bookServer.PageCount;
			bookOpenType = (int)bookServer.BookOpenType;
			chapterNodes = bookServer.ChapterNodes;
			// The id the book is registered under: a second extension is its language.
			currentBookID = bookServer.BookID;
			if (Path.GetExtension(currentBookID).Length == 0)
			{
				currentBookID += Path.GetExtension(Path.GetFileNameWithoutExtension(bookFilename));
			}
			Text = bookServer.BookName;

			foreach (R3PictureBox box in new R3PictureBox[] { ViewBox, ViewBoxNext })
			{
				box.BookServer = bookServer;
				box.BookOpenType = bookServer.BookOpenType;
			}
			WorkPanel.MaxPageIndex = pnlCenter.MaxPageIndex = pageMaxCount - 1;
			WorkPanel.BookOpenType = pnlCenter.BookOpenType = bookServer.BookOpenType;
			bookSlider.BookOpenType = pickerScreen.BookOpenType = bookServer.BookOpenType;
			markerPanelList.BookOpenType = markerPanelListAfter.BookOpenType = bookServer.BookOpenType;
			bookSlider.Maximum = pageMaxCount - 1;

			okuzukePageIndex = -1;
			SetBookInfoContextMenu();

			string infoFolder = new InfoFolderService(Path.GetDirectoryName(bookFilename), false).GetInfoFolderPath();
			if (!Directory.Exists(infoFolder))
			{
				infoFolder = UserPreference.GetInstance().m_InfoPath;
			}
			string envFile = infoFolder + @"\" + currentBookID + ".xml";
			envExtracted = File.Exists(envFile);
			envServer.LoadEnvXml(envFile);

			SetBookmark(envServer.BookmarkIndex);
			if (envServer.ReadFinish)
			{
				SetReadFinish(okuzukePageIndex, envServer.FinishDate, envServer.FinishNumber);
			}
			int count = envServer.MarkerCount;
			for (int i = 0; i < count; i++)
			{
				AddMarker(envServer.GetMarkerPageIndex(i), envServer.GetMarkerColor(i));
			}
			baloonDisplayMode = (BaloonState)envServer.BaloonDisplayMode;
			// The spine gap is one setting, kept with the book.
			CenterPanelUse = envServer.CenterMarginEnabled;
			CenterMarginBase = envServer.CenterMarginValue;
			linkBackURL = envServer.LinkbackURL;
			dealerID = envServer.DealerID;
			imageButtonBaloonDispMode.Visible = bookServer.HasLangFile;
			return true;
		}

		/// <summary>
		/// Puts the window where it was; the pages follow once it is shown (reqInitialLoad). A
		/// book that could not be opened is refused with the shelf's message, and the viewer closes.
		/// </summary>
		private void Viewer_Load(object sender, EventArgs e)
		{
			if (staticViewerList.IndexOf(this) == -1)
			{
				MessageBox.Show(mesServer.GetMessage("lb-mb-CantOpenBook"), mesServer.GetMessage("cap-BookSelect"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				BeginInvoke(new MethodInvoker(Close));
				return;
			}
			Rectangle bounds = envExtracted
				? new Rectangle(envServer.Left, envServer.Top, envServer.Width, envServer.Height)
				: new Rectangle(readerEnvServer.ViewerLeft, readerEnvServer.ViewerTop, readerEnvServer.ViewerWidth, readerEnvServer.ViewerHeight);
			if (bounds.Width > 0 && bounds.Height > 0)
			{
				normalLocation = bounds.Location;
				normalSize = bounds.Size;
			}
			else
			{
				normalSize = new Size(Width, Math.Max(Height, dskTopRect.Height * 3 / 4));
			}
			SetBounds(normalLocation.X, normalLocation.Y, normalSize.Width, normalSize.Height);
			int state = envExtracted ? envServer.WindowState : readerEnvServer.ViewerWinState;
			maxFromWinState = envExtracted ? envServer.MaxFromWinState : readerEnvServer.ViewerMaxFromWinState;
			if (state == 2 && maxFromWinState == 0)
			{
				WindowState = FormWindowState.Maximized;
			}
			reqInitialLoad = true;
		}

		/// <summary>
		/// The saved page, view style and zoom, and full screen when the window left in it; the
		/// first history entry. From here the viewer saves its state and takes keys.
		/// </summary>
		private void InitialLoad()
		{
			int style = envExtracted ? envServer.ViewStyle : readerEnvServer.ViewerViewStyle;
			if (style < (int)BookViewStyles.Dual || style > (int)BookViewStyles.Wide2)
			{
				style = (int)BookViewStyles.Dual;
			}
			fCurrentIndex = Math.Max(0, Math.Min(envServer.Page, pageMaxCount - 1));
			ViewBox.PageIndex = fCurrentIndex;
			ChangeViewStyle((BookViewStyles)style);
			if (fSkinUsed)
			{
				PageStyleButtonSkinChange(fViewMode);
			}
			double zoom = envExtracted ? envServer.ZoomFactor : readerEnvServer.Zoom;
			if (zoom > 0)
			{
				SetZoomByValue(zoom);
			}
			if (maxFromWinState != 0)
			{
				if (maxFromWinState == 2)
				{
					WindowState = FormWindowState.Maximized;
				}
				maxFromWinState = 0;
				NoFrameMaxSize();
			}
			fShowState = true;
			keyActive = true;
			PostOperation();
			BaloonButtonSkin();
			GetViewerFocus();
		}

		/// <summary>
		/// Work left for idle time: the first display, a changed display, the book information and
		/// the settings.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			if (vClosing || IsDisposed || bookServer == null)
			{
				return;
			}
			if (reqInitialLoad)
			{
				reqInitialLoad = false;
				InitialLoad();
			}
			if (reqDisplayRotate)
			{
				reqDisplayRotate = false;
				if (maximumStateFlag || reqDisplayRotateNoFrame)
				{
					reqDisplayRotateNoFrame = false;
					DisplayRotateNoFrame();
				}
				else
				{
					DisplayRotate();
				}
			}
			if (reqShowBookInfo)
			{
				reqShowBookInfo = false;
				MessageBox.Show(this, bookServer.BookName + "\n" + bookServer.WriterName + "\n" + bookServer.PublisherName + "\n"
					+ bookServer.SeriesName + "\n" + bookServer.BookDate + "\n" + bookServer.Comment.Trim(), mesServer.GetMessage("cap-Info"));
			}
			if (reqEnvironment)
			{
				reqEnvironment = false;
				readerEnvServer.ReloadXml();
				ApplyEnvironment();
			}
		}

		/// <summary>
		/// The book's state into its own file, and the reader-wide viewer settings into the
		/// profile; nothing before the book has been shown.
		/// </summary>
		private void SaveViewerEnvironment()
		{
			if (!fShowState)
			{
				return;
			}
			SaveViewerCore();
			envServer.LastAccess = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
			envServer.SaveEnvXml();
			readerEnvServer.SaveEnvXml();
		}

		private void Viewer_Activated(object sender, EventArgs e)
		{
			if (fShowState)
			{
				keyActive = true;
			}
			GetViewerFocus();
			Invalidate();
		}

		private void Viewer_Deactivate(object sender, EventArgs e)
		{
			// A drag cannot go on in another window.
			mouseDownFlag = false;
		}
	}
}
