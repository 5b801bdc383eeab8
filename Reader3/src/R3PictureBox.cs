using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using jallelix.BookReader3J;

namespace Reader3
{
	/// <summary>
	/// One page of the viewer. Setting PageIndex reads the page's image and translation balloons
	/// from BookServer; the image is stretched over the box, which the viewer sizes at its zoom.
	/// Over the image it draws the bookmark ribbon, the read-finish stamp of the colophon, the
	/// sticky note of the page and the balloons. A click in the outer PageChangeWidth percent of
	/// the work panel turns the page (PageUpClick forward, PageDownClick back, by the open
	/// type); a click on a balloon shows or hides it (BaloonClick); other presses go on to
	/// MouseDown, where the viewer drags the page.
	/// </summary>
	public class R3PictureBox : PictureBox
	{
		public delegate void MouseWheelEventHandler(object sender, MouseEventArgs e);
		public event MouseWheelEventHandler MouseWheelEx;
		public delegate void PageUpClickEventHandler(object sender, EventArgs e);
		public event PageUpClickEventHandler PageUpClick;
		public delegate void PageDownClickEventHandler(object sender, EventArgs e);
		public event PageDownClickEventHandler PageDownClick;
		public delegate void PageJumpEventHandler(object sender, int pageIndex);
		public event PageJumpEventHandler PageJump;
		public delegate void BaloonClickEventHandler(object sender, EventArgs e);
		public event BaloonClickEventHandler BaloonClick;
		public delegate void BookmarkVisibleChangedEventHandler(object sender, EventArgs e);
		public event BookmarkVisibleChangedEventHandler BookmarkVisibleChanged;
		public delegate void MarkerVisibleChangedEventHandler(object sender, EventArgs e);
		public event MarkerVisibleChangedEventHandler MarkerVisibleChanged;

		private int fPageIndex = 0;
		private int fBookmarkPageIndex = -1;
		private bool fVisibleBookmark = false;
		private bool bookmarkShown = false;
		private bool fMarkerVisible = false;
		private bool fClosing = false;
		private bool updating = false;
		private string fReadFinishImages = "";
		private BookService.LangMessage[] messages = new BookService.LangMessage[0];
		private bool[] shown = new bool[0];
		private bool fBaloonFlyMode = false;

		public int BaloonFlyIndex { get; set; }
		public int BookmarkOffset { get; set; }
		public int BookmarkPageIndexSingle { get; set; }
		public bool BookmarkTransparent { get; set; }
		public BookInfo.OpenType BookOpenType { get; set; }
		public BookService BookServer { get; set; }
		public bool ImageDirectDrawMode { get; set; }
		public bool LangHitCancel { get; set; }
		public bool MainScreen { get; set; }
		public Color MarkerColor { get; set; }
		public int MarkerHeight { get; set; }
		public int MarkerPositionY { get; set; }
		public int MarkerWidth { get; set; }
		public int MaxPageIndex { get; set; }
		public bool MessageVisible { get; set; }
		public int OkuzukeIndex { get; set; }
		public bool OptionCancel { get; set; }
		public int OrgImageHeight { get; set; }
		public int OrgImageWidth { get; set; }
		public Image OriginalReadFinishImage { get; set; }
		public int PageChangeWidth { get; set; }
		public bool PickerMode { get; set; }
		public string ReadFinishDate { get; set; }
		public int ReadFinishNumber { get; set; }
		public int ReadFinishPageIndex { get; set; }
		public int RequestIndex { get; set; }
		public bool SampleMode { get; set; }
		public bool ShowAllBaloon { get; set; }
		public bool ToolMode { get; set; }
		public Viewer.BookViewStyles ViewMode { get; set; }
		public double ZoomFactor { get; set; }

		public R3PictureBox()
		{
			// The viewer gives the page the focus, so that its keys and wheel come here.
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;
			ReadFinishDate = "";
			ReadFinishPageIndex = -1;
			PageChangeWidth = 30;
		}

		#region ページ
		public int PageIndex
		{
			get{return fPageIndex;}
			set
			{
				fPageIndex = value;
				if (BookServer != null && !fClosing)
				{
					Image old = Image;
					Image = BookServer.GetPageImage(value);
					if (old != null) old.Dispose();
					OrgImageWidth = (Image == null) ? 0 : Image.Width;
					OrgImageHeight = (Image == null) ? 0 : Image.Height;
					messages = BookServer.GetLangMessages(value);
					shown = new bool[messages.Length];
				}
				CheckBookmark();
				Invalidate();
			}
		}

		/// <summary>
		/// A change of the balloon mode forgets the balloons clicked open.
		/// </summary>
		public bool BaloonFlyMode
		{
			get{return fBaloonFlyMode;}
			set{fBaloonFlyMode = value; shown = new bool[messages.Length];}
		}

		public bool IsClosing
		{
			set{fClosing = value;}
		}
		#endregion

		#region しおり・読了・付箋
		public int BookmarkPageIndex
		{
			get{return fBookmarkPageIndex;}
			set{fBookmarkPageIndex = value; CheckBookmark(); Invalidate();}
		}

		public bool VisibleBookmark
		{
			get{return fVisibleBookmark;}
			set{fVisibleBookmark = value; CheckBookmark(); Invalidate();}
		}

		public Cursor BookmarkCursor
		{
			get{return Cursors.Hand;}
		}

		/// <summary>
		/// The folder of the bookmark art; its readfinish.png, when there, is the read-finish stamp.
		/// </summary>
		public string ReadFinishImages
		{
			get{return fReadFinishImages;}
			set
			{
				fReadFinishImages = value;
				string stamp = value + @"\readfinish.png";
				if (value.Length != 0 && System.IO.File.Exists(stamp))
				{
					OriginalReadFinishImage = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(stamp)));
				}
			}
		}

		public bool MarkerVisible
		{
			get{return fMarkerVisible;}
			set
			{
				bool changed = fMarkerVisible != value;
				fMarkerVisible = value;
				Invalidate();
				if (changed && MarkerVisibleChanged != null) MarkerVisibleChanged(this, EventArgs.Empty);
			}
		}

		private void CheckBookmark()
		{
			bool now = fVisibleBookmark && fBookmarkPageIndex >= 0 && fBookmarkPageIndex == fPageIndex;
			if (now != bookmarkShown)
			{
				bookmarkShown = now;
				if (BookmarkVisibleChanged != null) BookmarkVisibleChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region 描画
		public void BeginUpdate()
		{
			updating = true;
		}

		public void EndUpdate()
		{
			updating = false;
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (!updating)
			{
				base.OnPaintBackground(pevent);
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			Graphics g = pe.Graphics;
			if (ReadFinishPageIndex >= 0 && ReadFinishPageIndex == fPageIndex)
			{
				DrawReadFinish(g);
			}
			if (bookmarkShown)
			{
				int x = Math.Min(Width - 16, BookmarkOffset);
				using (SolidBrush ribbon = new SolidBrush(Color.FromArgb(BookmarkTransparent ? 128 : 255, Color.Crimson)))
				{
					g.FillPolygon(ribbon, new Point[] { new Point(x, 0), new Point(x + 16, 0), new Point(x + 16, 64),
						new Point(x + 8, 56), new Point(x, 64) });
				}
			}
			if (fMarkerVisible)
			{
				using (SolidBrush note = new SolidBrush(Color.FromArgb(200, MarkerColor)))
				{
					g.FillRectangle(note, Math.Max(0, Width - MarkerWidth - 8), MarkerPositionY + 8, MarkerWidth, MarkerHeight);
				}
			}
			if (MessageVisible)
			{
				DrawBaloons(g);
			}
		}

		private void DrawReadFinish(Graphics g)
		{
			int size = Math.Min(Width, Height) * 2 / 5;
			Rectangle r = new Rectangle((Width - size) / 2, (Height - size) / 2, size, size);
			if (OriginalReadFinishImage != null)
			{
				g.DrawImage(OriginalReadFinishImage, r);
				return;
			}
			MessageService mes = MessageService.GetInstance();
			string text = ((mes == null) ? "" : mes.GetMessage("vw-ReadFinish")) + "\n" + ReadFinishDate + "\nNo." + ReadFinishNumber;
			using (Pen pen = new Pen(Color.Red, 3))
			using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(6, size / 10), FontStyle.Bold, GraphicsUnit.Pixel))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				using (SolidBrush back = new SolidBrush(Color.FromArgb(200, Color.White)))
				{
					g.FillEllipse(back, r);
				}
				g.DrawEllipse(pen, r);
				g.DrawString(text, font, Brushes.Red, r, format);
			}
		}

		/// <summary>
		/// The box's rectangle of a balloon's area on the page image, through the rotation of the
		/// Left and Right styles.
		/// </summary>
		private Rectangle ToClient(Rectangle a)
		{
			if (Image == null || Image.Width == 0 || Image.Height == 0) return Rectangle.Empty;
			Rectangle r = a;
			if (ViewMode == Viewer.BookViewStyles.Right)
			{
				r = new Rectangle(OrgImageHeight - a.Bottom, a.X, a.Height, a.Width);
			}
			else if (ViewMode == Viewer.BookViewStyles.Left)
			{
				r = new Rectangle(a.Y, OrgImageWidth - a.Right, a.Height, a.Width);
			}
			double sx = (double)Width / Image.Width;
			double sy = (double)Height / Image.Height;
			return new Rectangle((int)(r.X * sx), (int)(r.Y * sy), (int)(r.Width * sx), (int)(r.Height * sy));
		}

		private bool IsBaloonShown(int i)
		{
			return ShowAllBaloon || shown[i] || (BaloonFlyMode && i == BaloonFlyIndex);
		}

		private void DrawBaloons(Graphics g)
		{
			for (int i = 0; i < messages.Length; i++)
			{
				Rectangle r = ToClient(messages[i].Area);
				if (!IsBaloonShown(i))
				{
					using (Pen pen = new Pen(Color.SteelBlue, 1))
					{
						pen.DashStyle = DashStyle.Dot;
						g.DrawRectangle(pen, r);
					}
					continue;
				}
				using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(8, (int)(18 * ZoomFactor)), GraphicsUnit.Pixel))
				{
					g.FillRectangle(Brushes.Ivory, r);
					g.DrawRectangle(Pens.SteelBlue, r);
					g.DrawString(messages[i].Text, font, Brushes.Black, r);
				}
			}
		}
		#endregion

		#region マウス
		private int BaloonAt(Point p)
		{
			if (!MessageVisible || LangHitCancel || ShowAllBaloon) return -1;
			for (int i = 0; i < messages.Length; i++)
			{
				if (ToClient(messages[i].Area).Contains(p)) return i;
			}
			return -1;
		}

		/// <summary>
		/// -1 for the left (or, rotated, the matching) turn zone of the work panel, 1 for the
		/// right one, 0 between them.
		/// </summary>
		private int ZoneAt()
		{
			if (Parent == null) return 0;
			Point p = Parent.PointToClient(Control.MousePosition);
			double w = PageChangeWidth / 100.0;
			switch (ViewMode)
			{
				case Viewer.BookViewStyles.Left:
					if (p.Y > Parent.Height * (1 - w)) return -1;
					if (p.Y < Parent.Height * w) return 1;
					return 0;
				case Viewer.BookViewStyles.Right:
					if (p.Y < Parent.Height * w) return -1;
					if (p.Y > Parent.Height * (1 - w)) return 1;
					return 0;
				default:
					if (p.X < Parent.Width * w) return -1;
					if (p.X > Parent.Width * (1 - w)) return 1;
					return 0;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!PickerMode && e.Button == MouseButtons.Left)
			{
				int hit = BaloonAt(e.Location);
				if (hit >= 0)
				{
					if (BaloonFlyMode)
					{
						BaloonFlyIndex = (BaloonFlyIndex == hit) ? -1 : hit;
					}
					else
					{
						shown[hit] = !shown[hit];
					}
					Invalidate();
					if (BaloonClick != null) BaloonClick(this, EventArgs.Empty);
					return;
				}
				int zone = ZoneAt();
				// Like R3Panel: with a LeftFirst book the left zone goes forward.
				bool forward = (zone == -1) == (BookOpenType == BookInfo.OpenType.LeftFirst);
				if (zone != 0)
				{
					if (forward)
					{
						if (PageUpClick != null) PageUpClick(this, EventArgs.Empty);
					}
					else
					{
						if (PageDownClick != null) PageDownClick(this, EventArgs.Empty);
					}
					return;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (PickerMode)
			{
				Cursor = Cursors.Cross;
			}
			else if (BaloonAt(e.Location) >= 0)
			{
				Cursor = Cursors.Hand;
			}
			else if (e.Button == MouseButtons.None)
			{
				int zone = ZoneAt();
				CursorService.CursorType type = (zone == -1) ? CursorService.CursorType.Left
					: (zone == 1) ? CursorService.CursorType.Right : CursorService.CursorType.Screen;
				Cursor = CursorService.GetInstance().GetCursorFont(type, ViewMode);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (MouseWheelEx != null) MouseWheelEx(this, e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		/// <summary>
		/// A point of the box in the pixels of its (turned) image.
		/// </summary>
		public Point ConvertPointToAbsolute(Point client)
		{
			if (Image == null || Width == 0 || Height == 0) return client;
			return new Point(client.X * Image.Width / Width, client.Y * Image.Height / Height);
		}
		#endregion
	}
}
