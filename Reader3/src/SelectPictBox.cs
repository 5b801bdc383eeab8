/*
 * Draws a picture-box tile with optional overlays. When no Image is set, it paints a vertical
 * caption with the title above and the writer name in a filled band across the bottom third. It
 * can also stamp a square small or rental image at the bottom edge, then draws the selection,
 * simple and dotted focus borders over everything else. Only Selected and Focused repaint on set;
 * the other properties take effect at the next paint. Caption metrics come from three tables
 * indexed by GetSizeID, which keys on the control's width.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// SelectPictBox の概要の説明です。
	/// </summary>
	public class SelectPictBox : PictureBox
	{
		private bool fSelected;
		private bool fFocused;
		private int fSelectionPix;
		private Color fSelectionColor;
		private bool fSimpleBorder;
		private string fTitle;
		private string fWriterName;
		private Color fCapForeColor;
		private Color fCapBackColor;
		SolidBrush foreBrush;
		SolidBrush backBrush;
		Rectangle revRect;
		private bool fNoPaintBackground;
		private bool fShowSmallImage = false;
		private Bitmap fSmallImage;
		Rectangle smallImageRect;
		private bool fShowRentalImage = false;
		private Bitmap fRentalImage;
		Rectangle rentalImageRect;
		Pen pen;
		Pen simplePen;
		Pen reversePen;
		Pen focusPen;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Caption layout tables indexed by GetSizeID, all values in pixels: entry 0 for any other
		/// width, 1 for width 24, 2 for width 18.
		/// </summary>
		int[]	captionLeft = { 37, 27, 13 };
		int[]	capFontSize = { 24, 14, 10 };
		int[]	capBookNameY = { 7, 5, 4 };

		public bool Selected
		{
			set
			{
				fSelected = value;
				this.Refresh();
			}
			get
			{
				return fSelected;
			}
		}
		public bool ShowSmallImage
		{
			set
			{
				fShowSmallImage = value;
			}
			get
			{
				return fShowSmallImage;
			}
		}
		public Bitmap SmallImage
		{
			set
			{
				fSmallImage = value;
			}
			get
			{
				return fSmallImage;
			}
		}
		public bool ShowRentalImage
		{
			set
			{
				fShowRentalImage = value;
			}
			get
			{
				return fShowRentalImage;
			}
		}
		public Bitmap RentalImage
		{
			set
			{
				fRentalImage = value;
			}
			get
			{
				return fRentalImage;
			}
		}
		/// <summary>
		/// Also sets the selection pen width, so OnPaint's inset of half this value keeps the
		/// stroke inside the control.
		/// </summary>
		public int SelectionPix
		{
			set
			{
				fSelectionPix = value;
				pen.Width = value;
			}
			get
			{
				return fSelectionPix;
			}
		}
		public Color  SelectionColor
		{
			set
			{
				fSelectionColor = value;
				pen.Color = value;
			}
			get
			{
				return fSelectionColor;
			}
		}
		public bool Focused
		{
			set
			{
				fFocused = value;
				this.Refresh();
			}
			get
			{
				return fFocused;
			}
		}
		public bool SimpleBorder
		{
			set
			{
				fSimpleBorder = value;
			}
			get
			{
				return fSimpleBorder;
			}
		}
		public string Title
		{
			set
			{
				fTitle = value;
			}
			get
			{
				return fTitle;
			}
		}
		public string WriterName
		{
			set
			{
				fWriterName = value;
			}
			get
			{
				return fWriterName;
			}
		}
		/// <summary>
		/// Each set builds a new brush; the constructor sets both caption colors so the brushes
		/// exist before the first paint.
		/// </summary>
		public Color CaptionForeColor
		{
			set
			{
				fCapForeColor = value;
				foreBrush = new SolidBrush(value);
			}
			get
			{
				return fCapForeColor;
			}
		}
		public Color CaptionBackColor
		{
			set
			{
				fCapBackColor = value;
				backBrush = new SolidBrush(value);
			}
			get
			{
				return fCapBackColor;
			}
		}
		/// <summary>
		/// When true, the standard background is skipped and OnPaint fills with the caption back
		/// color instead, but only when no Image is set.
		/// </summary>
		public bool NoPaintBackground
		{
			set
			{
				fNoPaintBackground = value;
			}
		}

		/// <summary>
		/// reversePen takes BackColor here and is not updated later, while simplePen re-reads
		/// ForeColor on each paint.
		/// </summary>
		public SelectPictBox()
		{
			InitializeComponent();
			pen = new Pen(Color.Black);
			simplePen = new Pen(ForeColor);
			reversePen = new Pen(BackColor);
			focusPen = new Pen(Color.Black);
			focusPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			CaptionForeColor = ForeColor;
			CaptionBackColor = BackColor;
			fTitle = "";
			fWriterName = "";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// With an Image set the picture covers the area itself, so the background is painted only
		/// when there is no Image and NoPaintBackground is false.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if ((base.Image == null) && (!fNoPaintBackground))	base.OnPaintBackground (pevent);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			if (base.Image == null)
			{
				if (fNoPaintBackground) e.Graphics.FillRectangle(backBrush,0,0,base.Width,base.Height);
				DrawCaption(e.Graphics);		// タイトルキャプション
			}
			// The small image is suppressed whenever the rental image is requested, even if no
			// rental bitmap is set. Both images are squares with side equal to the width, aligned
			// to the bottom: width 24 and height 60 give a 24x24 square at Y 36.
			if ((fShowSmallImage) && (!fShowRentalImage) && (fSmallImage != null))
			{
				int len = base.Width;
				smallImageRect.X = 0;
				smallImageRect.Y = base.Height - len;
				smallImageRect.Width = len;
				smallImageRect.Height = len;
				e.Graphics.DrawImage(fSmallImage,smallImageRect);
			    }
			if ((fShowRentalImage) && (fRentalImage != null))
			{
				int len = base.Width;
				rentalImageRect.X = 0;
				rentalImageRect.Y = base.Height - len;
				rentalImageRect.Width = len;
				rentalImageRect.Height = len;
				e.Graphics.DrawImage(fRentalImage,rentalImageRect);
			}
			if (fSelected)
			{
				// The pen is centered on the path, so insetting by half its width keeps the stroke
				// inside: with SelectionPix 4 the rectangle starts at 2,2 and is Width-4 wide, and
				// the stroke covers 0 to Width.
				e.Graphics.DrawRectangle(pen,fSelectionPix/2,fSelectionPix/2,this.Width - fSelectionPix,this.Height - fSelectionPix);
			}
			else 
			{
				// The simple one-pixel border appears only when not selected, and its color
				// follows the current ForeColor.
				if (fSimpleBorder)
				{
					simplePen.Color = this.ForeColor;
					e.Graphics.DrawRectangle(simplePen,0,0,this.Width - 1,this.Height - 1);
				}
			}
			// The dotted focus rectangle is drawn after any other border, so it stays on top.
			if (fFocused)
			{
				e.Graphics.DrawRectangle(focusPen,0,0,this.Width - 1,this.Height - 1);
			}
		}
		// タイトルキャプションを描く
		private void DrawCaption(Graphics g)
		{
			int	id = GetSizeID();
			Font f = new Font(this.Font.Name,this.capFontSize[id],FontStyle.Regular, GraphicsUnit.Pixel);
			// A 90-degree rotation maps the point (x, y) to screen (-y, x), so (capBookNameY,
			// -captionLeft) lands at screen x captionLeft, y capBookNameY, and the text runs
			// downward.
			g.RotateTransform(90);
			if (fTitle.Length > 0)
			{
				g.DrawString(fTitle,f,this.foreBrush, this.capBookNameY[id], -this.captionLeft[id]); 
			}
			// Rotating by 270 more completes a full turn, restoring the unrotated transform before
			// the band is drawn.
			g.RotateTransform(270);

			// Integer division: height 100 gives lHeight 66 and a band 33 high, covering 66 to 99.
			int	lHeight = this.Height/3*2;
			g.FillRectangle(this.foreBrush,0,lHeight,this.Width,this.Height/3);
			g.DrawRectangle(this.reversePen,1,1,this.Width - 3, this.Height - 3);
			g.RotateTransform(90);
			if (fWriterName.Length > 0)
			{
				// The writer name is drawn in the back color over the fore-colored band, starting
				// capBookNameY below the band's top.
				g.DrawString(fWriterName,f,this.backBrush, lHeight + this.capBookNameY[id], -this.captionLeft[id]); 
			}
			g.RotateTransform(270);
			f.Dispose();

		}
		/// <summary>
		/// For example, width 24 gives id 1, so the caption uses a 14-pixel font, left 27 and
		/// offset 5.
		/// </summary>
		private int GetSizeID()
		{
			int	id;
			switch (base.Width)
			{
				case 24:	id=1; break;
				case 18:	id=2; break;
				default :	id=0; break;
			}
			return id;
		}
	}
}
