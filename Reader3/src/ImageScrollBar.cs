/*
 * A vertical scroll bar control built from skinnable ImageButtons: an up arrow docked at the top,
 * a down arrow docked at the bottom, and a hidden third button whose image is painted by hand as
 * the thumb in the track between them. The integer value and the thumb's offset in the track are
 * converted both ways through sweepRange by ValueToPosition and PositionToValue, scaled linearly
 * against Maximum. Arrow clicks, the mouse wheel, track clicks and thumb drags write fValue
 * directly, repaint, and raise ValueChanged only when the value really changed. Nothing is painted
 * until CauseExpose is true, and the tiled background needs both SkinImage and SetSkinBackground
 * to have been set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Reader3
{
    /// <summary>
    /// VScrollBar 的摘要描述。
    /// </summary>
    public class ImageScrollBar : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;

        private ImageButton fupButton;
        private ImageButton fdownButton;
        /// <summary>
        /// Kept hidden (Visible = false) so it never paints itself as a child; DrawScrollBox draws
        /// its image onto this control at the computed offset instead.
        /// </summary>
        private ImageButton fscrollBox;  //滑塊
        private int fValue; //Value of ScrollBar
        private int fMaximum; //Maximum of ScrollBar
        private int fMinimum; //Minimum of ScrollBar
        private int fSmallChange; //SmallChange of ScrollBar
        private int fLargeChange; //LargeChange of ScrollBar
        private bool fHaveSkin; //是否使用者已經有設背景
        /// <summary>
        /// Gates all painting in OnPaint and the skinned background in DrawBackground; it starts
        /// false, so the control draws nothing until CauseExpose is set.
        /// </summary>
        private bool fCanExpose;
        /// <summary>
        /// When true, OnPaint draws only the thumb over the normal background, skipping the skin
        /// tile and the ButtonEnabler call that DrawBackground makes.
        /// </summary>
        private bool fBGTransparent;
        /// <summary>
        /// Source rectangle inside fSkinImage that DrawBackground clones and tiles behind the
        /// track; it is only filled in by SetSkinBackground.
        /// </summary>
        private Rectangle fBackgroundRect; //背景位置
        /// <summary>
        /// Thumb top measured from the bottom edge of the up button, not from the top of the
        /// control; its range is 0 to sweepRange.
        /// </summary>
        private int scrollBoxY; //ScrollBox的Y

        /// <summary>
        /// Pixels the thumb can travel: control height minus both arrows and the thumb. With the
        /// designer sizes this is 216 - 24 - 24 - 28 = 140.
        /// </summary>
        private int sweepRange; //捲動的最大範圍;
        private bool sbHover; //MouseHover
        private bool fMouseDown; //MouseDown
        /// <summary>
        /// Cursor position relative to the thumb's top, captured on mouse down so a drag keeps the
        /// same grab point; only the Y part is read while dragging.
        /// </summary>
        private int msOffsetX; //MouseOffsetX
        private int msOffsetY; //MouseOffsetY
        private Bitmap fSkinImage;

        public ImageScrollBar()
        {
            InitializeComponent();
        }

        #region 滾動條相關屬性
        /// <summary>
        /// 滾動條數值
        /// </summary>
        public int Value
        {
            get { return fValue; }
            set
            {
                // No clamping and no ValueChanged here: the thumb position is recomputed from the
                // new value and the control repainted synchronously.
                fValue = value;
                MakeSbPosition();
                this.Refresh();
            }
        }

        /// <summary>
        /// 滾動條最大值
        /// </summary>
        public int Maximum
        {
            get { return fMaximum; }
            set
            {
                // The thumb position is recomputed because ValueToPosition divides by Maximum; the
                // current Value is not clamped to the new maximum.
                fMaximum = value;
                MakeSbPosition();
                this.Refresh();
            }
        }

        /// <summary>
        /// 滾動條最小值
        /// </summary>
        public int Minimum
        {
            get { return fMinimum; }
            set
            {
                // Minimum only bounds the up button and the wheel; the position mapping ignores
                // it, so the thumb sits at the top for value 0 whatever Minimum is.
                fMinimum = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// 滾動條滾落時，增減值
        /// </summary>
        public int SmallChange
        {
            get { return fSmallChange; }
            set { fSmallChange = value; }
        }

        /// <summary>
        /// 點擊UP/Down Button或按MsgBoxUP/Down的所增減的值
        /// </summary>
        public int LargeChange
        {
            get { return fLargeChange; }
            // Step for the arrow buttons and the wheel. The arrows fall back to 1 when this is 0,
            // while the wheel adds it as is, so 0 leaves the wheel with no effect.
            set { fLargeChange = value; }
        }

        /// <summary>
        /// 使用者設定的按鈕皮膚
        /// </summary>
        public Bitmap SkinImage
        {
            set
            {
                // Flags fHaveSkin so DrawBackground starts tiling the background, and hands the
                // same bitmap to all three buttons; there is no getter.
                fSkinImage = value;
                fHaveSkin = true;
                setSkinToButton();
            }
        }

        /// <summary>
        /// 上按鈕
        /// </summary>
        public ImageButton UpButton
        {
            get { return fupButton; }
        }

        /// <summary>
        /// 下按鈕
        /// </summary>
        public ImageButton DownButton
        {
            get { return fdownButton; }
        }

        public ImageButton ScrollBox
        {
            get { return fscrollBox; }
        }

        /// <summary>
        /// 按鈕寬
        /// </summary>
        public int ButtonWidth
        {
            // Reads come from the up button only; writes go to both arrows through the private
            // helpers below.
            get { return getButtonWidth(); }
            set { setButtonWidth(value); }
        }

        /// <summary>
        /// 按鈕高
        /// </summary>
        public int ButtonHeight
        {
            get { return getButtonHeight(); }
            set { setButtonHeight(value); }
        }

        /// <summary>
        /// 滾塊寬 
        /// </summary>
        public int ScrollBoxWidth
        {
            get { return fscrollBox.Width; }
            // Resizing the thumb does not update sweepRange at once; it is recomputed on the next
            // Resize, Value or Maximum set, or skinned background paint.
            set { fscrollBox.Width = value; }
        }

        /// <summary>
        /// 滾塊高
        /// </summary>
        public int ScrollBoxHeight
        {
            get { return fscrollBox.Height; }
            set { fscrollBox.Height = value; }
        }

        /// <summary>
        /// 產生控制項的Expose
        /// </summary>
        public bool CauseExpose
        {
            get { return fCanExpose; }
            set
            {
                // Invalidates so the first paint happens as soon as drawing is switched on.
                fCanExpose = value;
                Invalidate();
            }
        }

        public bool BGTransparent
        {
            get { return fBGTransparent; }
            // Only stored; the change shows on the next repaint.
            set { fBGTransparent = value; }
        }
        #endregion

        #region ValueChanged
        public delegate void ValueChangedEventHandler(Object sender, EventArgs e);
        private ValueChangedEventHandler valueChangedHandler = null;
        public event ValueChangedEventHandler ValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Custom accessors combine and remove handlers under a lock on this instance,
                // given by MethodImplOptions.Synchronized.
                valueChangedHandler = (ValueChangedEventHandler)System.Delegate.Combine(valueChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                valueChangedHandler = (ValueChangedEventHandler)System.Delegate.Remove(valueChangedHandler, value);
            }
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            // Raised from the arrows, wheel, track clicks and drags, never from the Value setter.
            if (valueChangedHandler != null)
            {
                valueChangedHandler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// 據Value值，來設定ScrollBox位置
        /// </summary>
        private void MakeSbPosition()
        {
            // sweepRange must be computed before ValueToPosition, which scales by it.
            sweepRange = Height - fupButton.Height - fdownButton.Height - fscrollBox.Height;
            scrollBoxY = ValueToPosition();
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }

        private bool IsValidClientSize()
        {
            if ((Width > 0) && (Height > 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if ((IsValidClientSize()) && (fCanExpose))
            {
                if (fBGTransparent)
                {
                    // This path skips ButtonEnabler, so arrow enabled states then change only
                    // through EnabledChanged.
                    DrawScrollBox(pevent.Graphics);
                }
                else
                {
                    DrawBackground(pevent.Graphics);
                }
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The painting styles are set at load time, so double buffering takes effect from then
            // on.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼
        private void InitializeComponent()
        {
            this.fupButton = new ImageButton();
            this.fdownButton = new ImageButton();
            this.fscrollBox = new ImageButton();
            this.SuspendLayout();
            // 
            // fupButton
            // 
            this.fupButton.Align = ImageButton.TextAlign.Center;
            this.fupButton.Caption = "▲";
            this.fupButton.CauseExpose = false;
            this.fupButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.fupButton.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.fupButton.Index = -1;
            this.fupButton.Location = new System.Drawing.Point(0, 0);
            this.fupButton.MarginLeft = 8;
            this.fupButton.MarginTop = 8;
            this.fupButton.Name = "fupButton";
            this.fupButton.OverlapIconVisible = false;
            this.fupButton.PushAlternation = false;
            this.fupButton.PushedLock = false;
            this.fupButton.RightButtonEnable = false;
            this.fupButton.Shadow = false;
            this.fupButton.ShowText = false;
            this.fupButton.Size = new System.Drawing.Size(32, 24);
            this.fupButton.Status = ImageButton.ButtonImages.Normal;
            this.fupButton.TabIndex = 0;
            this.fupButton.TabStop = false;
            this.fupButton.Tag = "BUTTON";
            this.fupButton.TagText = "";
            this.fupButton.VariableImageButton = false;
            this.fupButton.Click += new System.EventHandler(fupButton_Click);
            // 
            // fdownButton
            // 
            this.fdownButton.Align = ImageButton.TextAlign.Center;
            this.fdownButton.Caption = "▼";
            this.fdownButton.CauseExpose = false;
            this.fdownButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.fdownButton.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.fdownButton.Index = -1;
            this.fdownButton.Location = new System.Drawing.Point(0, 192);
            this.fdownButton.MarginLeft = 8;
            this.fdownButton.MarginTop = 8;
            this.fdownButton.Name = "fdownButton";
            this.fdownButton.OverlapIconVisible = false;
            this.fdownButton.PushAlternation = false;
            this.fdownButton.PushedLock = false;
            this.fdownButton.RightButtonEnable = false;
            this.fdownButton.Shadow = false;
            this.fdownButton.ShowText = false;
            this.fdownButton.Size = new System.Drawing.Size(32, 24);
            this.fdownButton.Status = ImageButton.ButtonImages.Normal;
            this.fdownButton.TabIndex = 1;
            this.fdownButton.TabStop = false;
            this.fdownButton.Tag = "BUTTON";
            this.fdownButton.TagText = "";
            this.fdownButton.VariableImageButton = false;
            this.fdownButton.Click += new System.EventHandler(fdownButton_Click);
            // 
            // fscrollBox
            // 
            this.fscrollBox.Align = ImageButton.TextAlign.Left;
            this.fscrollBox.Caption = "";
            this.fscrollBox.CauseExpose = false;
            this.fscrollBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.fscrollBox.Index = -1;
            this.fscrollBox.Location = new System.Drawing.Point(0, 40);
            this.fscrollBox.MarginLeft = 8;
            this.fscrollBox.MarginTop = 8;
            this.fscrollBox.Name = "fscrollBox";
            this.fscrollBox.OverlapIconVisible = false;
            this.fscrollBox.PushAlternation = false;
            this.fscrollBox.PushedLock = false;
            this.fscrollBox.RightButtonEnable = false;
            this.fscrollBox.Shadow = false;
            this.fscrollBox.ShowText = false;
            this.fscrollBox.Size = new System.Drawing.Size(32, 28);
            this.fscrollBox.Status = ImageButton.ButtonImages.Normal;
            this.fscrollBox.TabIndex = 2;
            this.fscrollBox.TabStop = false;
            this.fscrollBox.Tag = "BUTTON";
            this.fscrollBox.TagText = "";
            this.fscrollBox.VariableImageButton = false;
            this.fscrollBox.Visible = false;
            // 
            // ImageScrollBar
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.fscrollBox);
            this.Controls.Add(this.fdownButton);
            this.Controls.Add(this.fupButton);
            this.Name = "ImageScrollBar";
            this.Size = new System.Drawing.Size(32, 216);
            this.EnabledChanged += new System.EventHandler(this.ImageScrollBar_EnabledChanged);
            this.Resize += new System.EventHandler(this.ImageScrollBar_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ImageScrollBar_MouseUp);
            this.MouseEnter += new System.EventHandler(this.ImageScrollBar_MouseEnter);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImageScrollBar_MouseMove);
            this.MouseLeave += new System.EventHandler(this.ImageScrollBar_MouseLeave);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageScrollBar_MouseDown);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// 設定按鈕屬性
        /// </summary>
        public void setButtonSize(Size btSize)
        {
            // Sizes both arrows alike but does not recompute sweepRange or repaint.
            fupButton.Width = btSize.Width;
            fupButton.Height = btSize.Height;
            fdownButton.Width = btSize.Width;
            fdownButton.Height = btSize.Height;
        }

        /// <summary>
        /// 設定滾塊屬性
        /// </summary>
        public void setScrollBoxSize(Size btSize)
        {
            fscrollBox.Width = btSize.Width;
            fscrollBox.Height = btSize.Height;
        }

        /// <summary>
        /// 設定按鈕寬度
        /// </summary>
        private void setButtonWidth(int btWidth)
        {
            fupButton.Width = btWidth;
            fdownButton.Width = btWidth;
        }

        /// <summary>
        /// 取得按鈕寬度
        /// </summary>
        private int getButtonWidth()
        {
            return fupButton.Width;
        }
        /// <summary>
        /// 設定按鈕高度
        /// </summary>
        private void setButtonHeight(int btHeight)
        {
            fupButton.Height = btHeight;
            fdownButton.Height = btHeight;
        }

        /// <summary>
        /// 取得按鈕高度
        /// </summary>
        private int getButtonHeight()
        {
            return fupButton.Height;
        }

        /// <summary>
        /// 元件原配有的皮膚
        /// </summary>
        private void setSkinToButton()
        {
            fupButton.SkinImage = fSkinImage;
            fdownButton.SkinImage = fSkinImage;
            fscrollBox.SkinImage = fSkinImage;
        }

        #region methods
        /// <summary>
        /// 使用者自定義背景的顯示範圍
        /// </summary>
        /// <param name="backimageRect">背景的顯示範圍</param>
        public void SetSkinBackground(Rectangle backimageRect)
        {
            // Copied field by field into the rectangle DrawBackground clones from the skin.
            fBackgroundRect.X = backimageRect.X;
            fBackgroundRect.Y = backimageRect.Y;
            fBackgroundRect.Width = backimageRect.Width;
            fBackgroundRect.Height = backimageRect.Height;
        }

        /// <summary>
        /// 按Down button
        /// </summary>
        private void fdownButton_Click(object sender, EventArgs e)
        {
            ExecDownButton();
        }

        public void ExecDownButton()
        {
            int oldV = fValue;
            // Adds LargeChange, or 1 when it is 0, then clamps to Maximum: value 95, LargeChange
            // 10, Maximum 100 gives 100, and a second press leaves 100 and raises no event.
            fValue += (fLargeChange == 0) ? 1 : fLargeChange;
            if (fValue > fMaximum)
            {
                fValue = fMaximum;
            }
            // The thumb is repainted before handlers run, so they see the new position already
            // drawn.
            this.Refresh();
            if (oldV != fValue)
            {
                OnValueChanged(new EventArgs());
            }
        }

        /// <summary>
        /// 按up button
        /// </summary>
        private void fupButton_Click(object sender, EventArgs e)
        {
            ExecUpButtonPush();
        }

        public void ExecUpButtonPush()
        {
            int oldV = fValue;
            // Mirrors ExecDownButton, subtracting the step and clamping to Minimum.
            fValue -= (fLargeChange == 0) ? 1 : fLargeChange;
            if (fValue < fMinimum)
            {
                fValue = fMinimum;
            }
            this.Refresh();
            if (oldV != fValue)
            {
                OnValueChanged(new EventArgs());
            }
        }

        /// <summary>
        /// 畫背景
        /// </summary>
        private void DrawBackground(Graphics g)
        {
            if ((fHaveSkin) && (fCanExpose))
            {
                // Recomputed here because the arrow or thumb sizes may have changed since the last
                // resize.
                sweepRange = Height - fupButton.Height - fdownButton.Height - fscrollBox.Height;
                try
                {
                    Bitmap mimg;
                    Graphics mpg;
                    Brush brush;
                    // The background and thumb are composed on an off-screen bitmap and copied to
                    // the screen in one DrawImage call.
                    mimg = new Bitmap(Width, Height);
                    mpg = Graphics.FromImage(mimg);

                    Bitmap backgroundTile = fSkinImage.Clone(fBackgroundRect, System.Drawing.Imaging.PixelFormat.DontCare);
                    brush = new TextureBrush(backgroundTile);
                    // The fill height subtracts the up button's height twice, so it matches the
                    // track only while both arrows share a height.
                    mpg.FillRectangle(brush, 0, fupButton.Height, Width, Height - fupButton.Height * 2);
                    brush.Dispose();
                    backgroundTile.Dispose();
                    // The thumb is drawn onto the off-screen image so it lands on top of the tile.
                    DrawScrollBox(mpg);
                    g.DrawImage(mimg, 0, 0, Width, Height);
                    mpg.Dispose();
                    mimg.Dispose();
                }
                catch
                {
                    // Any exception while cloning or drawing ends the paint here, before
                    // ButtonEnabler, so arrow states are not refreshed on that paint.
                    return;
                }
            }
            // Also reached with no skin set, so every non-transparent paint re-evaluates which
            // arrows are enabled.
            ButtonEnabler();
        }

        /// <summary>
        /// 畫滾塊
        /// </summary>
        private void DrawScrollBox(Graphics g)
        {
            if (Enabled)
            {
                // Recomputed from fValue on each paint, since the input handlers change fValue
                // without updating scrollBoxY.
                scrollBoxY = ValueToPosition();
                // Adding the up button's height turns the track offset into control coordinates.
                int ssbY = scrollBoxY + fupButton.Height;
                Point pt = new Point(0, ssbY);
                if (sbHover)
                {
                    fscrollBox.DrawControl(g, pt, ImageButton.ButtonImages.Hover);
                }
                else
                {
                    fscrollBox.DrawControl(g, pt, ImageButton.ButtonImages.Normal);
                }
            }
        }

        /// <summary>
        /// 按鈕的Disable/Enable狀態檢查
        /// </summary>
        private void ButtonEnabler()
        {
            if (Enabled)
            {
                // With Maximum 100 and sweepRange 140, value 0 gives offset 0 and disables up,
                // value 100 gives 140 and disables down; ResetRepeat is called on whichever arrow
                // is disabled.
                if (scrollBoxY == 0)
                {
                    fupButton.Enabled = false;
                    fupButton.ResetRepeat();
                    fdownButton.Enabled = true;
                }
                else if (scrollBoxY >= sweepRange)
                {
                    fupButton.Enabled = true;
                    fdownButton.Enabled = false;
                    fdownButton.ResetRepeat();
                }
                else
                {
                    fupButton.Enabled = true;
                    fdownButton.Enabled = true;
                }
            }
            else
            {
                fupButton.Enabled = false;
                fdownButton.Enabled = false;
                fupButton.ResetRepeat();
                fdownButton.ResetRepeat();
            }
        }
        #endregion

        #region Event

        /// <summary>
        /// 滑鼠離開ImageScrollBar
        /// </summary>
        private void ImageScrollBar_MouseLeave(object sender, System.EventArgs e)
        {
            sbHover = false;
            this.Refresh();
        }

        /// <summary>
        /// MouseMove
        /// </summary>
        private void ImageScrollBar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (fMouseDown)
            {
                // The thumb top is the cursor Y minus the grab offset, shifted into track
                // coordinates: cursor 120, offset 10, up button 24 gives 86, and 86 / 140 * 100 =
                // 61.4 truncates to 61.
                Point pt = this.PointToClient(Control.MousePosition);
                int ssbTop = pt.Y - msOffsetY;
                int ssbY = ssbTop - this.fupButton.Height;
                int newV = PositionToValue(ssbY);
                // The lower clamp is 0 rather than fMinimum, so dragging can reach 0 even when
                // Minimum is larger.
                if (newV < 0)
                {
                    newV = 0;
                }
                if (newV > fMaximum)
                {
                    newV = fMaximum;
                }
                int oldV = fValue;
                fValue = newV;
                // The repaint redraws the thumb from fValue through ValueToPosition, so it snaps
                // to the truncated value rather than the raw cursor position.
                this.Refresh();
                if (newV != oldV)
                {
                    OnValueChanged(e);
                }
            }
            else
            {
                // Outside a drag, hover is tracked and the control repainted only when the hover
                // state flips.
                if (IsMouseOnScrollBox() == true)
                {
                    if (sbHover == false)
                    {
                        sbHover = true;
                        this.Refresh();
                    }
                }
                else
                {
                    if (sbHover == true)
                    {
                        sbHover = false;
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>
        private void ImageScrollBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Hover is cleared only if the cursor has left the thumb; the drag ends regardless.
            if (IsMouseOnScrollBox() == false)
            {
                sbHover = false;
                this.Refresh();
            }
            fMouseDown = false;
        }

        /// <summary>
        /// MouseDown
        /// </summary>
        private void ImageScrollBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int oldV = fValue;
            fMouseDown = true;
            Point pt;
            pt = this.PointToClient(Control.MousePosition);
            // A press on the track but off the thumb jumps the thumb to centre on the cursor:
            // click at 100 gives 100 - 24 - 14 = 62, clamped to 0..140, then value 62 / 140 * 100
            // = 44.
            if (IsMouseOnBackground() == true)
            {
                if (IsMouseOnScrollBox() == false)
                {
                    scrollBoxY = pt.Y - fupButton.Height - (fscrollBox.Height / 2);
                    if (scrollBoxY < 0)
                    {
                        scrollBoxY = 0;
                    }
                    if (scrollBoxY > sweepRange)
                    {
                        scrollBoxY = sweepRange;
                    }
                    sbHover = IsMouseOnScrollBox();
                    fValue = PositionToValue(scrollBoxY);
                    this.Refresh();
                    if (oldV != fValue)
                    {
                        OnValueChanged(e);
                    }
                }
                // The grab offset is recorded after any jump, so a drag continues from the thumb's
                // new position.
                SetMouseOffset();
            }
        }

        /// <summary>
        /// 紀錄與ScrollBox 的offset
        /// </summary>
        private void SetMouseOffset()
        {
            // Recomputed from fValue so the offset matches the thumb as drawn, not the untruncated
            // jump position.
            scrollBoxY = ValueToPosition();
            int ssbY = scrollBoxY + fupButton.Height;
            Point pt;
            //====計算CapsuleSB 的offset 
            pt = this.PointToClient(Control.MousePosition);
            msOffsetX = pt.X;
            msOffsetY = pt.Y - ssbY;
        }

        /// <summary>
        /// mouse wheel 控制的滾輪
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            int oldV = fValue;
            int wheelMove = e.Delta;
            // A negative Delta (wheel turned toward the user) increases the value, moving the
            // thumb down.
            if (wheelMove < 0)
            {
                fValue += fLargeChange;
                if (fValue > fMaximum)
                {
                    fValue = fMaximum;
                }
            }
            else
            {
                fValue -= fLargeChange;
                // Clamped to fMinimum, as by the up button.
                if (fValue < fMinimum)
                {
                    fValue = fMinimum;
                }
            }
            // Hover is checked against scrollBoxY before the repaint recomputes it from the new
            // value.
            sbHover = IsMouseOnScrollBox();
            this.Refresh();
            if (oldV != fValue)
            {
                OnValueChanged(e);
            }
        }

        /// <summary>
        /// 滑鼠是否在取動右上
        /// </summary>
        private bool IsMouseOnScrollBox()
        {
            Point pt;
            int sbY;
            pt = this.PointToClient(Control.MousePosition);
            sbY = scrollBoxY + fupButton.Height;
            // Both edges are inclusive, and the test spans the full control width rather than the
            // thumb's width.
            if ((pt.X >= 0) && (pt.Y >= sbY) && (pt.X <= this.Width) && (pt.Y <= sbY + fscrollBox.Height))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 滑鼠是否在背景區
        /// </summary>
        private bool IsMouseOnBackground()
        {
            Point pt;
            pt = this.PointToClient(Control.MousePosition);
            // True for the strip between the two arrows, edges included.
            if ((pt.X >= 0) && (pt.Y >= fupButton.Height) && (pt.X <= this.Width) && (pt.Y <= this.Height - fdownButton.Height))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Value換算ScrollBox的Position
        /// </summary>
        private int ValueToPosition()
        {
            // A zero Maximum returns 0 instead of dividing by zero.
            if (fMaximum == 0)
            {
                return 0;
            }
            double f, sw;
            f = ((double)fValue / (double)fMaximum);
            // Value 50, Maximum 100, sweepRange 140 gives 70; value 33 gives 46.2, truncated to
            // 46.
            sw = sweepRange * f;
            //===無條件捨去法
            return (int)sw;
        }

        /// <summary>
        /// ScrollBox的Position換算Value
        /// </summary>
        private int PositionToValue(int pos)
        {
            double f, sw;
            // The inverse of ValueToPosition: offset 70 gives 50. Truncation on both sides can
            // lose a step, since value 33 maps to 46 and 46 maps back to 32.86, or 32.
            f = ((double)pos / (double)sweepRange);
            sw = fMaximum * f;
            //===無條件捨去法
            return (int)sw;
        }

        /// <summary>
        /// 滑鼠進入ImageScrollBar
        /// </summary>
        private void ImageScrollBar_MouseEnter(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// ImageScrollBar.Resize
        /// </summary>
        private void ImageScrollBar_Resize(object sender, System.EventArgs e)
        {
            // Same recomputation as MakeSbPosition, so the thumb keeps its relative place when the
            // height changes; Invalidate defers the repaint.
            sweepRange = Height - fupButton.Height - fdownButton.Height - fscrollBox.Height;
            scrollBoxY = ValueToPosition();
            this.Invalidate();
        }

        /// <summary>
        /// Enabled
        /// </summary>
        private void ImageScrollBar_EnabledChanged(object sender, System.EventArgs e)
        {
            // Arrow states are updated first so the refresh shows them enabled or disabled with
            // the control.
            ButtonEnabler();
            Refresh();
        }
        #endregion

    }
}
