using System;
using System.Drawing;
using System.Windows.Forms;
using jallelix.BookReader3J;

namespace Reader3
{
	/// <summary>
	/// The magnifier over the viewer's work panel. It shows the pages (the main page and, in a
	/// spread, the facing one, side by side as the book opens) at PickUpZoomFactor around the
	/// point given by SetViewLocation, and keeps itself centred on the pointer. Its menu (right
	/// button) chooses one of four frame sizes or closes it.
	/// </summary>
	public class ImagePicker : UserControl
	{
		public enum FrameSize { Small, Medium, Large, Half }

		public delegate void VisibleOffEventHandler(object sender, EventArgs e);
		public event VisibleOffEventHandler VisibleOff;
		public delegate void VisibleOnEventHandler(object sender, EventArgs e);
		public event VisibleOnEventHandler VisibleOn;
		public delegate void SizeChangedEventHandler(object sender, EventArgs e);
		public event SizeChangedEventHandler ScreenSizeChanged;
		public delegate void PickMoveEventHandler(object sender, MouseEventArgs e);
		public event PickMoveEventHandler PickMove;
		public delegate void MenuEndEventHandler(object sender, EventArgs e);
		public event MenuEndEventHandler MenuEnd;
		public delegate void MappingErrorEventHandler(object sender, EventArgs e);
		public event MappingErrorEventHandler MappingError;

		private FrameSize fFrameSize = FrameSize.Medium;
		private Image mainImage = null;
		private Image subImage = null;
		private Point viewLocation = Point.Empty;
		private bool fScreenVisible = true;
		private bool mouseDown = false;
		private ContextMenu sizeMenu = new ContextMenu();

		public BookInfo.OpenType BookOpenType { get; set; }
		public int CenterMarginBase { get; set; }
		public bool CenterMarginEnabled { get; set; }
		public Size ImageSize { get; set; }
		public Size ImageSizeSub { get; set; }
		public Form Owner { get; set; }
		public double PickUpZoomFactor { get; set; }
		public bool Rotate { get; set; }
		public bool UseSubScreen { get; set; }
		public int WidthMaxVPix { get; set; }
		public R3Panel WorkPanel { get; set; }

		public ImagePicker()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			PickUpZoomFactor = 1.5;
			WidthMaxVPix = 192;
			foreach (string text in new string[] { "S", "M", "L", "1/2" })
			{
				sizeMenu.MenuItems.Add(text, new EventHandler(sizeMenu_Click));
			}
			sizeMenu.MenuItems.Add("-");
			sizeMenu.MenuItems.Add("×", new EventHandler(closeMenu_Click));
			sizeMenu.Collapse += new EventHandler(sizeMenu_Collapse);
			ContextMenu = sizeMenu;
		}

		#region 枠の大きさ
		public int GetFrameSize()
		{
			return (int)fFrameSize;
		}

		/// <summary>
		/// Small, Medium and Large are WidthMaxVPix/2, WidthMaxVPix and 1.5 times it high (4:3);
		/// Half is half the work panel. An unknown size is Medium.
		/// </summary>
		public void SetFrameSize(FrameSize size)
		{
			if (size < FrameSize.Small || size > FrameSize.Half) size = FrameSize.Medium;
			fFrameSize = size;
			int h = WidthMaxVPix;
			switch (size)
			{
				case FrameSize.Small: h = WidthMaxVPix / 2; break;
				case FrameSize.Large: h = WidthMaxVPix * 3 / 2; break;
			}
			Size s = new Size(h * 4 / 3, h);
			if (size == FrameSize.Half && WorkPanel != null)
			{
				s = new Size(WorkPanel.Width / 2, WorkPanel.Height / 2);
			}
			Size = s;
			for (int i = 0; i < 4; i++)
			{
				sizeMenu.MenuItems[i].Checked = i == (int)size;
			}
			Invalidate();
		}

		private void sizeMenu_Click(object sender, EventArgs e)
		{
			SetFrameSize((FrameSize)((MenuItem)sender).Index);
			if (ScreenSizeChanged != null) ScreenSizeChanged(this, EventArgs.Empty);
		}

		private void closeMenu_Click(object sender, EventArgs e)
		{
			Visible = false;
			if (VisibleOff != null) VisibleOff(this, EventArgs.Empty);
		}

		private void sizeMenu_Collapse(object sender, EventArgs e)
		{
			if (MenuEnd != null) MenuEnd(this, EventArgs.Empty);
		}
		#endregion

		#region 画像
		/// <summary>
		/// The pages to magnify, as the viewer shows them; null, null forgets them.
		/// </summary>
		public void MappingImageData(Image main, Image sub)
		{
			mainImage = main;
			subImage = sub;
			Invalidate();
		}

		public void UpdateZoom()
		{
			Invalidate();
		}

		public void SetHandCursor(Viewer.BookViewStyles style)
		{
			Cursor = Cursors.Cross;
		}

		/// <summary>
		/// The point to magnify, in the pixels of the pages side by side; the frame moves to the
		/// pointer.
		/// </summary>
		public void SetViewLocation(Point absolute)
		{
			viewLocation = absolute;
			if (Parent != null)
			{
				Point p = Parent.PointToClient(Control.MousePosition);
				Location = new Point(p.X - Width / 2, p.Y - Height / 2);
			}
			Invalidate();
		}

		/// <summary>
		/// False leaves the frame empty; true shows the magnified pages and the frame.
		/// </summary>
		public bool ScreenVisible
		{
			get{return fScreenVisible;}
			set
			{
				fScreenVisible = value;
				if (value && !Visible)
				{
					Visible = true;
					if (VisibleOn != null) VisibleOn(this, EventArgs.Empty);
				}
				Invalidate();
			}
		}

		public bool IsMouseDown()
		{
			return mouseDown;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.DimGray);
			if (fScreenVisible && mainImage != null)
			{
				try
				{
					// The pages lie side by side as in the spread: a LeftFirst book has the
					// facing (later) page at the left.
					bool sub = UseSubScreen && subImage != null;
					int gap = CenterMarginEnabled ? CenterMarginBase / 2 : 0;
					int mainX = (sub && BookOpenType == BookInfo.OpenType.LeftFirst) ? subImage.Width + gap : 0;
					int subX = (BookOpenType == BookInfo.OpenType.LeftFirst) ? 0 : mainImage.Width + gap;
					float z = (float)PickUpZoomFactor;
					g.TranslateTransform(Width / 2f - viewLocation.X * z, Height / 2f - viewLocation.Y * z);
					g.ScaleTransform(z, z);
					g.DrawImage(mainImage, mainX, 0, mainImage.Width, mainImage.Height);
					if (sub)
					{
						g.DrawImage(subImage, subX, 0, subImage.Width, subImage.Height);
					}
					g.ResetTransform();
				}
				catch (Exception)
				{
					// The pages were let go under the picker: it asks for them again.
					g.ResetTransform();
					mainImage = null;
					subImage = null;
					if (MappingError != null) MappingError(this, EventArgs.Empty);
				}
			}
			g.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
		}
		#endregion

		#region マウス
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) mouseDown = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			mouseDown = false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (PickMove != null) PickMove(this, e);
		}
		#endregion
	}
}
