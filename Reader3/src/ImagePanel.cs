/*
 * Paints a panel from one skin bitmap as nine parts: a tiled background, four tiled edges and four
 * corners, and adds arrow icons while selected. Callers assign SkinImage and the source rectangles
 * through SetSkinImageRect, and the skin appears only once CauseExpose is also true. OnPaint then
 * calls DrawBackground. DrawBackground fills the background tile, draws edges and corners unless
 * BackgroundOnly is set, and finally draws the selection arrows. The arrow icons are read from
 * embedded resources in the constructor and released with the pen and brush in Dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Reader3
{
	/// <summary>
	/// Summary description for ImagePanel.
	/// </summary>
	public class ImagePanel : System.Windows.Forms.Panel
	{
		#region Declarations
		/// <summary>
		/// The numeric order is the index into fImageRects, so the array overload of
		/// SetSkinImageRect reads its input in exactly this sequence.
		/// </summary>
		public enum Part
		{
			Background, LeftTop, RightTop, LeftBottom, RightBottom, 
			Left, Right, Top, Bottom
		}
		// Skin
		protected bool		fHaveSkin = false;
		/// <summary>
		/// Skin painting needs both this flag and fHaveSkin; with either false, OnPaint leaves only
		/// the base painting.
		/// </summary>
		protected bool		fCanExpose = false;

		private   bool		fBackgroundOnly = false;
		private bool			fSelected = false;
		private bool			fUseBaseBackground = true;
		private Color			fSelectColor = Color.Black;
		private Pen			selPen = new Pen(Color.Black);
		private SolidBrush		selBrush = new SolidBrush(Color.Silver);
		/// <summary>
		/// Nine source rectangles in the skin, indexed by Part.
		/// </summary>
		private Rectangle[]	fImageRects = new Rectangle[9];
		private Bitmap		fSkinImage;
		private Assembly	thisAssembly;
		private Icon		leftArrow;
		private Icon		rightArrow;
		#endregion
		#region Properties
		/// <summary>
		/// Assigning marks the panel as skinned but does not repaint; the skin shows at the next
		/// paint with CauseExpose set.
		/// </summary>
		public Bitmap SkinImage
		{
			set
			{
				this.fSkinImage = value;
				this.fHaveSkin = true;
			}
		}
		
		public bool CauseExpose
		{
			get{return this.fCanExpose;}
			set
			{
				this.fCanExpose = value;
				this.Invalidate();
			}
		}
		public bool BackgroundOnly
		{
			get{return fBackgroundOnly;}
			set{fBackgroundOnly = value;}
		}
		public bool UseBaseBackground
		{
			get{return fUseBaseBackground;}
			set{fUseBaseBackground =value;}
		}
		/// <summary>
		/// Refreshes only on a real change. The arrows are drawn only inside DrawBackground, so
		/// selection is visible only on a skinned, exposed panel.
		/// </summary>
		public bool Selected
		{
			get
			{ 
				return fSelected;
			}
			set
			{
				if (fSelected != value)
				{
					fSelected = value;
					Refresh();
				}
			}
		}
		/// <summary>
		/// Updates the stored color and selPen together but does not invalidate.
		/// </summary>
		public Color SelectColor
		{
			get{return fSelectColor;}
			set
			{
				fSelectColor = value;
				selPen.Color = value;
			}
		}
		#endregion
		#region 標準メソッド
		// Designer が必要とする変数です。
		private System.ComponentModel.Container components = null;

        public ImagePanel()
        {
            // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
            InitializeComponent();

            // Opaque with AllPaintingInWmPaint lets the skin paint fill everything in one pass.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // The icons come from the running assembly's manifest resources.
            thisAssembly = Assembly.GetExecutingAssembly();
            // These manifest resource names must match the embedded icon files or construction
            // throws.
            string name = "Reader3.res.leftarr.ico";
            leftArrow = new Icon(thisAssembly.GetManifestResourceStream(name));
            name = "Reader3.res.rightarr.ico";
            rightArrow = new Icon(thisAssembly.GetManifestResourceStream(name));

        }

		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// The icons, pen and brush are created by this panel, so it disposes them here.
				leftArrow.Dispose();
				rightArrow.Dispose();
				selPen.Dispose();
				selBrush.Dispose();
			}
			base.Dispose( disposing );
		}

        private void InitializeComponent()
        {
            // 
            // ImagePanel
            // 
            this.Name = "ImagePanel";
            this.Size = new System.Drawing.Size(416, 150);

        }
		#endregion
		
		#region 終了処理
		/// <summary>
		/// Although Opaque is set, this still paints the base background when called.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);
		}
		private bool IsValidClientSize()
		{
			if ((this.Width > 0) && (this.Height > 0))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Base painting runs first, and the skin is drawn over whatever it produced.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint (pevent);

			// skinがある時は背景処理をする
			if(fCanExpose && fHaveSkin && IsValidClientSize())
			{
				DrawBackground(pevent.Graphics);
			}
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			Invalidate();
		}

		private void DrawSelectRegion(Graphics g)
		{
			if (fSelected)
			{
				// The left arrow sits at the top-left corner, four pixels down, matching the right
				// arrow's height.
				g.DrawIcon(leftArrow, 0,4);
				// The right arrow is placed eight pixels from the right edge, assuming an icon
				// about that wide.
				g.DrawIcon(rightArrow, this.Width - 8, 4);
			}
		}
		#endregion
		// 背景描画メソッド
		#region プライベートメソッド
		public void SetSkinImageRect(Rectangle[] rects)
		{
			// Expects at least nine rectangles in Part order.
			for (int i = 0 ; i < 9 ; i++ )
			{
				fImageRects[i].X = rects[i].X;
				fImageRects[i].Y = rects[i].Y;
				fImageRects[i].Width = rects[i].Width;
				fImageRects[i].Height = rects[i].Height;
			}
		}
		/// <summary>
		/// Replaces one part's rectangle and leaves the other eight untouched.
		/// </summary>
		public void SetSkinImageRect(Part part, Rectangle rect)
		{
			fImageRects[(int)part].X = rect.X;
			fImageRects[(int)part].Y = rect.Y;
			fImageRects[(int)part].Width = rect.Width;
			fImageRects[(int)part].Height = rect.Height;
		}
		/// <summary>
		/// Each edge rectangle needs a nonzero tiling dimension, because the tile counts below
		/// divide by the width or height.
		/// </summary>
		protected void DrawBackground(Graphics g)
		{
			//Background
			Bitmap backPattern = fSkinImage.Clone(fImageRects[(int)Part.Background],
				System.Drawing.Imaging.PixelFormat.Undefined);
			Brush brushBack = new TextureBrush(backPattern);
			// The background tile covers the whole client area before the frame is drawn over it.
			g.FillRectangle(brushBack, 0,0, Width, Height);
			brushBack.Dispose();
			backPattern.Dispose();

			if (!fBackgroundOnly)
			{
				//Top-Line
				int tileCount = Width/fImageRects[(int)Part.Top].Width;
				for (int i = 0 ; i < tileCount ; i++ )
				{
					Point p = new Point(i*fImageRects[(int)Part.Top].Width, 0);
					Rectangle r = new Rectangle(p, fImageRects[(int)Part.Top].Size);
					g.DrawImage(fSkinImage, r, fImageRects[(int)Part.Top], GraphicsUnit.Pixel);
				}
				//Bottom-Line

				tileCount = Width / fImageRects[(int)Part.Bottom].Width;
				// Uses <= so one extra tile covers the remainder, unlike the top line.
				for (int i = 0; i <= tileCount; i++)
				{
					// Tiles sit flush with the bottom edge. Example: a width of 100 with a
					// 16-pixel tile draws 7 tiles up to 112, and the last one is clipped by the
					// control.
					Point p = new Point(i * fImageRects[(int)Part.Bottom].Width, 
						Height - fImageRects[(int)Part.Bottom].Height);
					Rectangle r = new Rectangle(p, fImageRects[(int)Part.Bottom].Size);
					g.DrawImage(fSkinImage, r, fImageRects[(int)Part.Bottom], GraphicsUnit.Pixel);
				}
				//Left-Line
				tileCount = Height / fImageRects[(int)Part.Left].Height;
				// Example: a height of 150 with a 16-pixel left tile gives 9 tiles down to 144,
				// leaving a 6-pixel gap before the bottom.
				for (int i = 0; i < tileCount; i++)
				{
					Point p = new Point(0, i * fImageRects[(int)Part.Left].Height);
					Rectangle r = new Rectangle(p, fImageRects[(int)Part.Left].Size);
					g.DrawImage(fSkinImage, r, fImageRects[(int)Part.Left], GraphicsUnit.Pixel);
				}
				//Right-Line
				tileCount = Height / fImageRects[(int)Part.Right].Height;
				for (int i = 0; i < tileCount; i++)
				{
					// Each right tile is aligned so its right side touches the control's right
					// edge.
					Point p = new Point(Width - fImageRects[(int)Part.Right].Width,
                        i * fImageRects[(int)Part.Right].Height);
					Rectangle r = new Rectangle(p, fImageRects[(int)Part.Right].Size);
					g.DrawImage(fSkinImage, r, fImageRects[(int)Part.Right], GraphicsUnit.Pixel);
				}

				//left-top
				Rectangle corner = new Rectangle(0, 0, fImageRects[(int)Part.LeftTop].Width,
					fImageRects[(int)Part.LeftTop].Height);
				// Corners are drawn after the edges, so they cover the ends where the edge tiles
				// meet.
				g.DrawImage(fSkinImage, corner, fImageRects[(int)Part.LeftTop], GraphicsUnit.Pixel);

				//right-top
				corner = new Rectangle(Width - fImageRects[(int)Part.RightTop].Width, 0,
					fImageRects[(int)Part.RightTop].Width, fImageRects[(int)Part.RightTop].Height);
				// The right corners are placed from the control's width, so they stay at the edge
				// at any width.
				g.DrawImage(fSkinImage, corner, fImageRects[(int)Part.RightTop], GraphicsUnit.Pixel);

				//left-bottom
				corner = new Rectangle(0, Height - fImageRects[(int)Part.LeftBottom].Height,
                    fImageRects[(int)Part.LeftBottom].Width, fImageRects[(int)Part.LeftBottom].Height);
				g.DrawImage(fSkinImage, corner, fImageRects[(int)Part.LeftBottom], GraphicsUnit.Pixel);

				//right-bottom
				corner = new Rectangle(Width - fImageRects[(int)Part.RightBottom].Width,
                    Height-fImageRects[(int)Part.RightBottom].Height, 
                    fImageRects[(int)Part.RightBottom].Width, fImageRects[(int)Part.RightBottom].Height);
				g.DrawImage(fSkinImage, corner, fImageRects[(int)Part.RightBottom], GraphicsUnit.Pixel);
			}
			// Drawn last so the arrows stay on top of the frame.
			DrawSelectRegion(g);
		}
		#endregion
	}
}
