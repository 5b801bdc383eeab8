/*
 * A skinnable button control that paints itself from regions of one skin bitmap or, without a
 * skin, with ControlPaint 3D borders. Skin painting uses either one offset per state or left,
 * middle and right slices that stretch to any width. The mouse handlers run a state machine over
 * Normal, Hover, Pushed and Disable, held in fState and fHover, and raise Click themselves: on
 * release over the control, on press for locked buttons, or from a timer in auto-repeat mode. Skin
 * offsets are set through SetSkinImagePoint, and through SetSkinImageRect for variable buttons,
 * after the skin and size are in place. OnResize then re-sizes the drawing rectangles to the new
 * control size.
 */
namespace Reader3
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	/// <summary>
	/// Summary description for ImageButton.
	/// </summary>
	public class ImageButton : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Values are cast to int to index fPoints and the three slice arrays, so their order 0 to
		/// 3 must match the four-element arrays made in the constructor and the loops over four.
		/// </summary>
		public enum ButtonImages
		{
			Normal, Hover, Pushed, Disable
		}

		public enum ImageType
		{
			Left, Middle, Right
		}

		public enum TextAlign
		{
			Left, Center, Right
		}
		/// <summary>
		/// Whether the pointer is taken to be over the control; OnMouseUp uses it to choose Hover
		/// or Normal after a release.
		/// </summary>
		private bool						fHover;
		/// <summary>
		/// Set by an unlocked press and cleared on release; OnMouseUp raises Click only while it is
		/// true, and OnMouseMove shows Pushed instead of Hover on re-entry while it holds.
		/// </summary>
		private bool						fMouseDown;
		private Bitmap						fSkinImage;
		private ButtonImages				fState;
		/// <summary>
		/// Becomes true when SkinImage is assigned; together with fCanExpose it selects skin
		/// painting over the default borders.
		/// </summary>
		private bool						fHaveSkin;
		private bool						fCanExpose;
		private string						fText;
		private bool						fVariableButton;
		private TextAlign					fAlign;
		private bool						fShowText;
		private int							fMarginTop;
		private int							fMarginLeft;
		private bool						fShadow;
		private string						fTagText;
		private int							fIndex;
		
		/// <summary>
		/// When true, a press leaves the button Pushed instead of returning it on release; with
		/// fPushAlternation each press toggles between Pushed and Hover.
		/// </summary>
		private bool						fPushedLock;
		private bool						fPushAlternation;

		private bool						fRightButtonEnable = false;

		private Icon						fOverlapIcon;
		private bool						fOverlapIconVisible;

		//timer test
		private bool						fAutoRepeat;						//オートリピートモード ON/OFF
		private	bool						holdBegin = false;					//一定時間後の最初の一回
		private	bool						repeating = false;					//押しっぱなし実行中？
		private int							fHoldTime;							//オートリピート開始までの時間
		private	int							fRepeatTime;						//連続クリックの間隔

		private System.Windows.Forms.Timer	repeatTimer;					//自動リピート用タイマ
		/// <summary>
		/// Skin offsets per state, indexed by ButtonImages; the constructor makes them.
		/// </summary>
		private Point[]						fPoints;
		/// <summary>
		/// Per-state source slices for the variable-width skin, indexed by ButtonImages and filled
		/// by SetSkinImageRect.
		/// </summary>
		private Rectangle[]						fLeftRect;
		private Rectangle[]						fMiddleRect;
		private Rectangle[]						fRightRect;
		
		private Bitmap						imageNormal;
		private Bitmap						imageHover;
		private Bitmap						imagePushed;
		private Bitmap						imageDisable;

		/// <summary>
		/// Both are sized to the control by SetSkinImagePoint; DrawControl only moves skinRect's
		/// location per state, so they must be re-sized after a size change, as OnResize does.
		/// </summary>
		private Rectangle					drawingRect;
		private Rectangle					skinRect;


		#region プロパティ
		/// <summary>
		/// Write-only; the skin is shown only once CauseExpose is also true.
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

		public bool	HaveSkin
		{
			get{return this.fHaveSkin;}
		}

		public string Caption
		{
			get{return this.fText;}
			set
			{
				this.fText = value;
				this.Invalidate();
			}
		}

		public TextAlign Align
		{
			get{return this.fAlign;}
			set
			{
				this.fAlign = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Governs the caption on the skinned paths only; default painting draws the caption
		/// whenever Caption is non-empty.
		/// </summary>
		public bool ShowText
		{
			get{return fShowText;}
			set
			{
				fShowText = value;
			}
		}
		public int MarginLeft
		{
			get{return fMarginLeft;}
			set
			{
				fMarginLeft = value;
				Invalidate();
			}
		}
		public int MarginTop
		{
			get{return fMarginTop;}
			set
			{
				fMarginTop = value;
				Invalidate();
			}
		}
		public bool VariableImageButton
		{
			get{return this.fVariableButton;}
			set{this.fVariableButton = value;}
		}
		public bool Shadow
		{
			get{return fShadow;}
			set
			{
				fShadow = value;
				Invalidate();
			}
		}
		public string TagText
		{
			get{return fTagText;}
			set{fTagText = value;}
		}
		public int Index
		{
			get{return fIndex;}
			set{fIndex = value;}
		}
		public bool PushedLock
		{
			get{return fPushedLock;}
			set
			{
				fPushedLock = value;
			}
		}
		public bool PushAlternation
		{
			get{return fPushAlternation;}
			set
			{
				fPushAlternation = value;
			}
		}
		/// <summary>
		/// With PushedLock the new state is painted at once and hover is cleared unless the state
		/// is Hover; otherwise the value is stored and shows at the next paint.
		/// </summary>
		public ButtonImages Status
		{
			get{return fState;}
			set
			{
				if (fPushedLock)
				{
					fState = value;
					if (fState != ButtonImages.Hover)
						fHover = false;
					Refresh();
				}
				else
				{
					fState = value;
				}
			}
		}
		/// <summary>
		/// Hides Control.Enabled; setting false also forces Status to Disable, and
		/// ImageButton_EnabledChanged sets the state again on any change.
		/// </summary>
		public new bool Enabled
		{
			get{return base.Enabled;}
			set
			{
				base.Enabled = value;
				if (value == false)
					Status = ButtonImages.Disable;
			}
		}
		public bool RightButtonEnable
		{
			get{return this.fRightButtonEnable;}
			set{this.fRightButtonEnable = value;}
		}
		public Icon OverlapIcon
		{
			set{this.fOverlapIcon = value;}
		}
		public bool OverlapIconVisible
		{
			get{return fOverlapIconVisible;}
			set
			{
				fOverlapIconVisible = value;
				Invalidate();
			}
		}
		public bool AutoRepeatMode
		{
			get{return this.fAutoRepeat;}
			set{this.fAutoRepeat = value;}
		}
		public int HoldTime
		{
			get{return this.fHoldTime;}
			set{this.fHoldTime = value;}
		}
		public int RepeatTime
		{
			get{return this.fRepeatTime;}
			set{this.fRepeatTime = value;}
		}
		#endregion

		#region 標準メソッド
		/// <summary>
		/// The four-element arrays match the four ButtonImages values.
		/// </summary>
		public ImageButton()
		{
			InitializeComponent();
			fPoints = new Point[4];
			fLeftRect = new Rectangle[4];
			fMiddleRect = new Rectangle[4];
			fRightRect = new Rectangle[4];
			fText = "";
			// The button raises Click itself (on press or release, see ButtonClick and
			// OnMouseUp), so the control's own click on release would be a second one.
			SetStyle(ControlStyles.StandardClick, false);
		}

		/// <summary>
		/// Drops the references to the cached state images and the overlap icon.
		/// </summary>
		private void DisposeWorks()
		{
			this.imageNormal =  null;
			this.imageHover = null;
			this.imagePushed = null;
			this.imageDisable = null;
			this.fOverlapIcon = null;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				this.DisposeWorks();
			}
			base.Dispose( disposing );
		}
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.repeatTimer = new System.Windows.Forms.Timer(this.components);
			// 
			// repeatTimer
			// 
			this.repeatTimer.Tick += new System.EventHandler(this.repeatTimer_Tick);
			// 
			// ImageButton
			// 
			this.Name = "ImageButton";
			this.Size = new System.Drawing.Size(80, 24);
			this.EnabledChanged += new System.EventHandler(this.ImageButton_EnabledChanged);

		}
		private void DrawButtonImage(Graphics g)
		{
			this.DrawControl(g);
		}
		/// <summary>
		/// Paints a given state at drawPoint on any Graphics; the skin path copies a whole
		/// control-sized region and draws no caption or icon, and the variable-width mode is not
		/// used here.
		/// </summary>
		public void DrawControl(Graphics g, Point drawPoint , ButtonImages state)
		{
			Rectangle rDraw = new Rectangle(drawPoint,new Size(this.Width, this.Height));

			if (this.fHaveSkin && this.fCanExpose)
			{
				Rectangle rSkin = new Rectangle (fPoints[(int)state], new Size(this.Width, this.Height));
				g.DrawImage(fSkinImage, rDraw, rSkin, GraphicsUnit.Pixel);
				return;
			}

			// Default
			this.DrawDefaultControl(g, rDraw, state);
		}
		/// <summary>
		/// Paints the current fState: variable skin, fixed skin with optional icon and caption, or
		/// default borders.
		/// </summary>
		public void DrawControl(Graphics g)
		{
			if (this.IsValidClientSize())
			{
				if (this.fHaveSkin && this.fCanExpose)
				{
					if (this.fVariableButton)
					{
						DrawVariableImage(g);
						return;
					}
					else
					{
						skinRect.X = fPoints[(int)fState].X;
						skinRect.Y = fPoints[(int)fState].Y;
						g.DrawImage(fSkinImage, drawingRect, skinRect, GraphicsUnit.Pixel);
						if(fOverlapIconVisible)DrawOverlapIcon(g);
						if (this.fShowText)
						{
							DrawCaption(g, Point.Empty, fState);
						}
					}
				}
				else
				{
					Rectangle rDrawControl = new Rectangle(0, 0, this.Width, this.Height);
					// Default
					DrawDefaultControl(g, rDrawControl, fState);
				}

			}
		}
		/// <summary>
		/// Centres the icon; for an 80x24 control and a 16x16 icon it lands at (32, 4).
		/// </summary>
		private void DrawOverlapIcon(Graphics g)
		{
			if (fOverlapIcon != null )
			{
				int left = Width / 2 - fOverlapIcon.Width / 2;
				int top = Height /2 - fOverlapIcon.Height /2;
				g.DrawIcon(fOverlapIcon, left, top);
			}
		}
		/// <summary>
		/// Disable draws the same raised border as Normal; only Hover uses a locked frame.
		/// </summary>
		private void DrawDefaultControl(Graphics g, Rectangle drawRect, ButtonImages state)
		{
			switch (state)
			{
				case ButtonImages.Normal:
					ControlPaint.DrawBorder3D(g, drawRect, Border3DStyle.Raised, Border3DSide.All);
					break;
				case ButtonImages.Hover:
					ControlPaint.DrawLockedFrame(g, drawRect, true);
					break;
				case ButtonImages.Pushed:
					ControlPaint.DrawBorder3D(g, drawRect, Border3DStyle.Sunken, Border3DSide.All);
					break;
				case ButtonImages.Disable:
					ControlPaint.DrawBorder3D(g, drawRect, Border3DStyle.Raised, Border3DSide.All);
					break; 
				default:
					break;
			}
			if (fText.Length != 0)
			{
				DrawCaption(g, drawRect.Location, state);
			}

		}
		/// <summary>
		/// Guards against zero-sized controls, which would give empty drawing rectangles and a
		/// zero-sized off-screen bitmap.
		/// </summary>
		private bool IsValidClientSize()
		{
			if ((this.Width > 0) && (this.Height > 0))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Composes into an off-screen bitmap: the middle slice is tiled as a texture between the
		/// left and right ends, the caption goes on top, then the result is copied. For width 100
		/// with a 10-wide left and 12-wide right, the middle fills x=10 for 78 pixels and the right
		/// end sits at x=88. When the ends together are wider than the control, the middle is
		/// skipped and the right end overlaps the left.
		/// </summary>
		private void DrawVariableImage(Graphics g)
		{
			Size drawSize = new Size(this.Width, this.Height);
			Rectangle rLeftSourcePosition = new Rectangle(fLeftRect[(int)fState].Location, fLeftRect[(int)fState].Size);
			Rectangle rMiddleSourcePosition = new Rectangle(fMiddleRect[(int)fState].Location, fMiddleRect[(int)fState].Size);
			Rectangle rRightSourcePosition = new Rectangle(fRightRect[(int)fState].Location, fRightRect[(int)fState].Size);

			//背景描画用
			Bitmap imgFlush = new Bitmap(this.Width, this.Height);
			Graphics gDrawing = Graphics.FromImage(imgFlush); 

			//Brush
			Bitmap drawPattern = fSkinImage.Clone(rMiddleSourcePosition, System.Drawing.Imaging.PixelFormat.Undefined);
			Brush myBrush = new TextureBrush(drawPattern);
			int middleWidth = drawSize.Width - rLeftSourcePosition.Width - rRightSourcePosition.Width;
			if (middleWidth >0)
			{
				gDrawing.FillRectangle(myBrush, rLeftSourcePosition.Width, 0, middleWidth, rMiddleSourcePosition.Height);
			}
			//Left
			Rectangle rLeft = new Rectangle(0, 0, rLeftSourcePosition.Width, rLeftSourcePosition.Height);
			gDrawing.DrawImage(fSkinImage, rLeft, rLeftSourcePosition, GraphicsUnit.Pixel);
			//Right
			Rectangle rRight = new Rectangle(drawSize.Width - rRightSourcePosition.Width, 0, rRightSourcePosition.Width, rRightSourcePosition.Height);
			gDrawing.DrawImage(fSkinImage, rRight, rRightSourcePosition, GraphicsUnit.Pixel);

			myBrush.Dispose();
			drawPattern.Dispose();
			//caption
			if (this.fShowText)
			{
				DrawCaption(gDrawing, Point.Empty, fState);
			}
			g.DrawImage(imgFlush, 0,0, this.Width, this.Height);
			gDrawing.Dispose();
			imgFlush.Dispose();
		}
		#endregion

		#region マウスイベント
		/// <summary>
		/// Runs base first so MouseDown subscribers see the press before the state changes.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// With RightButtonEnable any mouse button presses the button (see ButtonClick),
			// skipping auto-repeat.
			if (fRightButtonEnable)
			{
				if (Enabled == true)
				{
					ButtonClick(e);
				}
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;

			if (Enabled == true)
			{
				// timer test
				if (fAutoRepeat)
				{
					repeatTimer.Interval = fHoldTime;
					holdBegin = true;
					repeatTimer.Enabled = true;
				}
				// ここまで

				ButtonClick(e);
			}
		}
		//timer test

		private void repeatTimer_Tick(object sender, System.EventArgs e)
		{
			// With HoldTime 500 and RepeatTime 100, the first repeated Click comes 500 ms after
			// the press and then one every 100 ms while held.
			if (holdBegin)
			{
				repeatTimer.Interval = fRepeatTime;
				holdBegin = false;
				repeating = true;
			}

			// Reads the live button state and pointer position, so a tick while released or off
			// the control raises nothing, though the timer keeps running.
			if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
			{
				if (IsMouseHover())
				{
					OnClick(e);
				}
			}
		}
		/// <summary>
		/// Unlocked, a press only shows Pushed and Click waits for OnMouseUp. Locked with
		/// alternation, each press toggles and raises Click. Locked without it, only the first
		/// press raises Click, and later presses do nothing until code changes Status. The locked
		/// modes clear fMouseDown, so OnMouseUp raises no second Click.
		/// </summary>
		private void ButtonClick(EventArgs e)
		{
			if (fPushedLock)
			{
				if (fPushAlternation)
				{
						
					fMouseDown = false;
					if (fState == ButtonImages.Pushed)
					{
						fHover = true;
						fState = ButtonImages.Hover;
					}
					else
					{
						fState = ButtonImages.Pushed;
					}
					Refresh();
					OnClick(e);
				}
				else
				{
					if (fState != ButtonImages.Pushed)
					{
						fMouseDown = false;
						fState = ButtonImages.Pushed;
						Refresh();
						OnClick(e);
					}
				}
			}
			else
			{
				fMouseDown = true;
				fHover =true;
				fState = ButtonImages.Pushed;
				Refresh();
			}
		}
		/// <summary>
		/// A locked button that is Pushed keeps that look when the pointer leaves; an unlocked one
		/// returns to Normal and stops the repeat timer.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (Enabled == true)
			{
				// Locked Button Case
				if (fPushedLock)
				{
					if (fPushAlternation)
					{
						if (fState == ButtonImages.Hover)
						{
							fHover = false;
							fState = ButtonImages.Normal;
							Refresh();
						}
					}
					else
					{
						if (fState != ButtonImages.Pushed)
						{
							fHover = false;
							fState = ButtonImages.Normal;
							Refresh();
						}
					}
				}
				else
				{
					fHover = false;
					fState = ButtonImages.Normal;
					Refresh();

					if (this.fAutoRepeat)
					{
						this.repeatTimer.Enabled = false;
					}
				}
			}
		}
		/// <summary>
		/// In auto-repeat mode the release still raises one Click here, in addition to any from the
		/// timer.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			//自動リピート時のみ停止
			base.OnMouseUp(e);
			if (fAutoRepeat)
			{
				repeatTimer.Enabled = false;
				holdBegin = false;
				repeating = false;
			}

			if(Enabled == true && fMouseDown)
			{
				//ボタンを押した状態から通常状態へ遷移した時点でクリック発生
				fMouseDown = false;
				// fHover is not updated here from the pointer; OnMouseMove keeps it current.
				fState = (this.fHover == true)? ButtonImages.Hover : ButtonImages.Normal;
				Refresh();

				// Click fires only for a left release (any button with RightButtonEnable) over the
				// control, so dragging off cancels it.
				if ((e.Button == MouseButtons.Left || fRightButtonEnable) && IsMouseHover())
				{
					OnClick(e);
				}
			}
		}
		/// <summary>
		/// While a button is held the control keeps receiving moves, so dragging off shows Normal
		/// and dragging back shows Pushed, since fMouseDown is still true.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if(Enabled == true)
			{
				if (IsMouseHover())
				{
					if (fHover == false)
					{
						if (fPushedLock)
						{
							if (fState != ButtonImages.Pushed)
							{
								fState = ButtonImages.Hover;
								fHover = true;
								Refresh();
							}
						}
						else
						{
							ButtonImages nextState = (fMouseDown == true) ? ButtonImages.Pushed : ButtonImages.Hover;

							if (fState != nextState)
							{
								fState = nextState;
								fHover = true;
								Refresh();

								// Timer Test
								if (repeating ==  true && fAutoRepeat && repeatTimer.Enabled == false)
								{
									repeatTimer.Enabled = true;
								}
							}
						}
					}
				}
				else
				{
					if (fHover == true)
					{
						if(!this.PushedLock)
						{
							if (fState != ButtonImages.Normal)
							{
								fState = ButtonImages.Normal;
								Refresh();
							}
						}
						fHover = false;
					}
					// Leaving stops the timer but marks repeating and sets RepeatTime, so re-entry
					// with the button held restarts at the repeat rate without the hold delay.
					if (fAutoRepeat)
					{
						repeatTimer.Enabled = false;
						holdBegin = false;
						repeating = true;
						repeatTimer.Interval = fRepeatTime;
					}
				}
			}
		}
		/// <summary>
		/// Clears auto-repeat and press state without repainting, so a pending release raises no
		/// Click.
		/// </summary>
		public void ResetRepeat()
		{
			repeatTimer.Enabled = false;
			holdBegin = false;
			repeating = false;
			fMouseDown = false;
		}
		#endregion

		#region プライベートメソッド
		/// <summary>
		/// The bounds are inclusive, so for width 80 any x from 0 to 80 counts, one pixel past the
		/// right and bottom edges.
		/// </summary>
		private bool IsMouseHover()
		{
			Point ptMouse = this.PointToClient(Control.MousePosition);

			if ((ptMouse.X >= 0) && (ptMouse.Y >= 0))
			{
				if ((ptMouse.X <= this.Width) && (ptMouse.Y <= this.Height))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Stores one state's offset and re-sizes both rectangles to the current control, so call
		/// it after sizing; OnResize re-applies it for all four states.
		/// </summary>
		public void SetSkinImagePoint(ButtonImages imgType, Point imgpoint)
		{
			fPoints[(int)imgType].X = imgpoint.X;
			fPoints[(int)imgType].Y = imgpoint.Y;

			drawingRect.X = 0;
			drawingRect.Y = 0;
			drawingRect.Width = this.Width;
			drawingRect.Height = this.Height;
			skinRect.Width = this.Width;
			skinRect.Height = this.Height;
		}
		/// <summary>
		/// Copies the control-sized region of the skin at this state's offset; Disable and any
		/// other value go to imageDisable.
		/// </summary>
		private void CacheImages(ButtonImages imgType)
		{
			Rectangle cRect = new Rectangle(fPoints[(int)imgType].X, fPoints[(int)imgType].Y, this.Width, this.Height);
			if (fSkinImage != null)
			{
				switch (imgType)
				{
					case ButtonImages.Normal :
						this.imageNormal = fSkinImage.Clone(cRect,System.Drawing.Imaging.PixelFormat.Undefined);
						break;

					case ButtonImages.Hover :
						this.imageHover = fSkinImage.Clone(cRect,System.Drawing.Imaging.PixelFormat.Undefined);
						break;

					case ButtonImages.Pushed :
						this.imagePushed = fSkinImage.Clone(cRect,System.Drawing.Imaging.PixelFormat.Undefined);
						break;

					case ButtonImages.Disable :
					default:
						this.imageDisable = fSkinImage.Clone(cRect,System.Drawing.Imaging.PixelFormat.Undefined);
						break;
				}
			}
		}

		#endregion

		#region パブリックメソッド

		/// <summary>
		/// ボタン描画画像の描画位置、サイズの設定
		/// </summary>
		/// <param name="points">ButtonImagesで宣言された4つのイメージのサイズ、描画座標</param>
		public void SetSkinImagePoint(Point[] points)
		{
			// points needs at least four entries, in ButtonImages order.
			for (int i = 0;i < 4; i++)
			{
				SetSkinImagePoint((ButtonImages)i, points[i]);
			}
		}
		/// <summary>
		/// Copies four rectangles, in ButtonImages order, into the slice array chosen by itype; an
		/// unknown itype changes nothing.
		/// </summary>
		public void SetSkinImageRect(ImageType itype, Rectangle[] rects)
		{
			Rectangle[] target;
			switch (itype)
			{
				case ImageType.Left:
					target = fLeftRect;
					break;

				case ImageType.Middle:
					target = fMiddleRect;
					break;

				case ImageType.Right:
					target = fRightRect;
					break;
					
				default:
					return;
			}
			for (int i = 0 ; i < 4 ; i++ )
			{
				target[i].X = rects[i].X;
				target[i].Y = rects[i].Y;
				target[i].Width = rects[i].Width;
				target[i].Height = rects[i].Height;
			}
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// Covers enabling too: turning back on returns the state to Normal.
		/// </summary>
		private void ImageButton_EnabledChanged(object sender, System.EventArgs e)
		{
			this.fState = Enabled? ButtonImages.Normal : ButtonImages.Disable;
			this.Refresh();
		}
		/// <summary>
		/// With a shown skin the background is skipped, because the skin covers the whole control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// With a skin shown (skin and CauseExpose), the background is skipped because the
			// skin covers the whole control.
			if(fHaveSkin == false || fCanExpose == false)
			{
				base.OnPaintBackground(pevent);
			}
		}
		/// <summary>
		/// Base painting runs only when neither the skin nor CauseExpose is set.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(fHaveSkin == false && fCanExpose == false)
			{
				base.OnPaint(e);
			}
			if (IsValidClientSize())
			{
				DrawButtonImage(e.Graphics);
			}
		}


		/// <summary>
		/// Re-applies each stored offset so that drawingRect and skinRect match the new size before
		/// the repaint.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if (fHaveSkin)
			{
				foreach (ButtonImages state in Enum.GetValues(typeof(ButtonImages)) )
				{
					SetSkinImagePoint(state, fPoints[(int)state]);
				}
			}

			Refresh();
		}
		/// <summary>
		/// Alignment is horizontal only; the text starts at the top margin.
		/// </summary>
		private void DrawCaption(Graphics g, Point drawPoint, ButtonImages state)
		{
			StringFormat strFormat = new StringFormat();
			switch (fAlign)
			{
				case TextAlign.Left:
					strFormat.Alignment = StringAlignment.Near;
					break;
				case TextAlign.Center:
					strFormat.Alignment = StringAlignment.Center;
					break;
				case TextAlign.Right:
					strFormat.Alignment = StringAlignment.Far;
					break;
			}
			// Margins apply on both sides: an 80x24 control with left 4 and top 2 gives
			// (4,2,72,20). Pushed moves it to (5,3), and a shadow is drawn one pixel further, at
			// (6,4).
			Rectangle rText = new Rectangle(drawPoint.X + this.fMarginLeft, drawPoint.Y + this.fMarginTop, 
				this.Width - (this.fMarginLeft * 2), this.Height - (this.fMarginTop *2));

			SolidBrush fontColor = new SolidBrush(ForeColor);
			if (state == ButtonImages.Pushed)
			{
				rText.X += 1;
				rText.Y += 1;
			}
			if (fShadow)
			{
				rText.X += 1;
				rText.Y += 1;
				g.DrawString(fText, Font, Brushes.Black, rText, strFormat);
				rText.X -= 1;
				rText.Y -= 1;
			}
			g.DrawString(fText, Font, fontColor, rText, strFormat);
			fontColor.Dispose();
			strFormat.Dispose();
		}
		#endregion
	}
}
