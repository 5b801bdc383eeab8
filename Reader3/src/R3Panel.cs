/*
 * A Windows Forms panel that turns the mouse position over a book page into page-turn requests and
 * matching cursors. GetBorderType sorts the pointer into a left zone, right zone, middle or cross,
 * using the view mode, page index, last page index, open type and picker mode. OnMouseMove passes
 * that zone through ConvertCursorType to the shared CursorService for a cursor, unless the service
 * reports busy. OnMouseDown uses the same zone to raise PageUpClick or PageDownClick, with the two
 * swapped when the open type is nonzero. BeginUpdate and EndUpdate bracket a span in which
 * background painting is skipped.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BookViewStyles = Reader3.Viewer.BookViewStyles;

namespace Reader3
{
	public class R3Panel : System.Windows.Forms.Panel
	{
        /// <summary>
        /// Picks the branch of GetBorderType. Dual, Single, Wide2 and Wide3 split the panel at half
        /// its width, while Left and Right split it at half its height.
        /// </summary>
        private BookViewStyles fViewMode;
        public BookViewStyles ViewMode{
            get{
                return fViewMode;
            }
            set{
                fViewMode = value;
            }
        }
        /// <summary>
        /// When true, GetBorderType returns Cross and OnMouseDown returns at once, without calling
        /// base, so clicks raise neither page events nor the MouseDown event.
        /// </summary>
        private bool fPickerMode = false;
        public bool PickerMode{
            get{
                return fPickerMode;
            }
            set{
                fPickerMode = value;
            }
        }

        /// <summary>
        /// Shared cursor source set in the constructor. Its Busy flag blocks cursor changes in
        /// OnMouseMove and is cleared by the watchdog tick.
        /// </summary>
        CursorService cursorServer = null;

        /// <summary>
        /// Owned by components, with a 1000 ms interval. Its handler disables it on the first tick,
        /// so once enabled it fires once, one second later.
        /// </summary>
        private System.Windows.Forms.Timer watchDogTimer;
        /// <summary>
        /// True between BeginUpdate and EndUpdate, and while set OnPaintBackground skips the base
        /// background paint.
        /// </summary>
        private bool updateFlag = false;

        /// <summary>
        /// Both cursor updates on mouse move and page turns on left click need this flag. When it
        /// is false, every click goes to base.OnMouseDown.
        /// </summary>
        private bool fAutoCursor = false;
        public bool AutoCursor{
            get{
                return fAutoCursor;
            }
            set{
                fAutoCursor = value;
            }
        }

        /// <summary>
        /// Kept as an int and cast to and from OpenType by the property. The code compares it with
        /// 0 directly: 0 makes the left zone page up, and any other value swaps the two directions.
        /// </summary>
        private int fBookOpenType = 0;
        public jallelix.BookReader3J.BookInfo.OpenType BookOpenType{
            get{
                return (jallelix.BookReader3J.BookInfo.OpenType)fBookOpenType;
            }
            set{
                fBookOpenType = (int)value;
            }
        }
    
        /// <summary>
        /// Compared with 0 and with MaxPageIndex to find the first and last pages, where only one
        /// side of the panel acts as a zone.
        /// </summary>
        private int fPageIndex = 0;
        public int PageIndex{
            get{
                return fPageIndex;
            }
            set{
                fPageIndex = value;
            }
        }
        
        private int fMaxPageIndex = 0;
        public int MaxPageIndex{
            get{
                return fMaxPageIndex;
            }
            set{
                fMaxPageIndex = value;
            }
        }

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public R3Panel()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			// Must be set before any mouse move or click with AutoCursor on, because those
			// handlers read cursorServer.Busy without a null check.
			cursorServer = CursorService.GetInstance();

		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns watchDogTimer, because the timer was built with the container, so
			// disposing it here also disposes the timer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region デザイナ生成コード 
		/// <summary>
		/// デザイナサポートに必要なメソッドです。コードエディタでこのメソッドの内容を
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.watchDogTimer = new System.Windows.Forms.Timer(this.components);
            // 
            // watchDogTimer
            // 
            this.watchDogTimer.Interval = ( 1000 );
            this.watchDogTimer.Tick += new EventHandler(this.watchDogTimer_Tick);
        }
		#endregion

        /// <summary>
        /// One-shot reset: stops the timer so it does not tick again, then clears Busy so the next
        /// mouse move can set a cursor again.
        /// </summary>
        private void watchDogTimer_Tick(object sender, System.EventArgs e)
        {
            this.watchDogTimer.Enabled = false;
            cursorServer.Busy = false;
        }
        #region ページ送り、戻りイベント
        /// <summary>
    /// ページ送り・戻り要求コーラー
        /// </summary>
        public delegate void PageUpClickEventHandler(object sender, System.EventArgs e);
        public event PageUpClickEventHandler PageUpClick;
        /// <summary>
        /// The null check covers an event with no subscribers. Handlers get this panel as sender.
        /// </summary>
        protected virtual void OnPageUpClick(System.EventArgs e){
            if (PageUpClick != null){
                PageUpClick(this, e);
            }
        }
        public delegate void PageDownClickEventHandler(object sender, System.EventArgs e);
        public event PageDownClickEventHandler PageDownClick;
        protected virtual void OnPageDownClick(System.EventArgs e){
            if (PageDownClick != null){
                PageDownClick(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Zones returned by GetBorderType. Middle means no page-turn zone and Cross is used only
        /// in picker mode.
        /// </summary>
        enum MouseState{Left, Right, Middle, Cross};
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            // Base runs first, so MouseMove subscribers are notified whether or not the cursor
            // changes. The full garbage collection below runs on every move while AutoCursor is
            // on.
            base.OnMouseMove(e);

            if (fAutoCursor){
                MouseState mstate = GetBorderType();

                if (!cursorServer.Busy){
                    this.Cursor = cursorServer.GetCursorFont(ConvertCursorType(mstate), this.fViewMode);
                }
                System.GC.Collect();
            }

        }
        /// <summary>
        /// A click that turns a page does not call base.OnMouseDown, so MouseDown subscribers never
        /// see it. Right and middle buttons, and clicks in the Middle zone, still reach base.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e){
            if (fPickerMode){
                return;
            }
            if (fAutoCursor && e.Button == MouseButtons.Left){
                MouseState eState = GetBorderType();
                // Example: with open type 0, a left-zone click raises PageUpClick. With open type
                // 1, the same click raises PageDownClick.
                if (eState == MouseState.Left){
                    if (fBookOpenType == 0){
                        OnPageUpClick(new System.EventArgs());
                    }else{
                        OnPageDownClick(new System.EventArgs());
                    }
                }else if (eState == MouseState.Right){
                    if (fBookOpenType == 0){
                        OnPageDownClick(new System.EventArgs());
                    }else{
                        OnPageUpClick(new System.EventArgs());
                    }
                }else{
                    base.OnMouseDown (e);
                }
            }else{
                base.OnMouseDown (e);
            }
            return;
        }

        /// <summary>
        /// Middle and any unmatched value both map to the Screen cursor.
        /// </summary>
        private CursorService.CursorType ConvertCursorType(MouseState mstate){
            switch (mstate){
                case MouseState.Left:
                    return CursorService.CursorType.Left;
                case MouseState.Right:
                    return CursorService.CursorType.Right;
                case MouseState.Middle:
                    return CursorService.CursorType.Screen;
                case MouseState.Cross:
                    return CursorService.CursorType.Cross;
                default:
                    return CursorService.CursorType.Screen;
            }
        }

        /// <summary>
        /// Reads the live Control.MousePosition and converts it to client coordinates instead of
        /// taking a point from event args. Any case that does not return inside the switch falls
        /// through to Middle.
        /// </summary>
        private MouseState GetBorderType()
        {
            if (fPickerMode){
                return MouseState.Cross;
            }
            Point point = this.PointToClient(Control.MousePosition);
        
            switch (fViewMode){
                case BookViewStyles.Dual:
                    // First page: only one half is active. Example with width 800 and open type 0:
                    // X=300 gives Left, while X=500, or exactly 400, gives Middle.
                    if(fPageIndex == 0){
                        if (fBookOpenType == 0){
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                        }
                    }else if(fBookOpenType == 0){
                        // Dual last spread: with open type 0 this matches when PageIndex equals
                        // MaxPageIndex or MaxPageIndex+1, and then only the right half is active.
                        // The single | evaluates both sides.
                        if((fPageIndex == fMaxPageIndex) | (fPageIndex-1 == fMaxPageIndex)){
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                        }else{
                            // Middle pages: X below half is Left, and anything else, including
                            // exactly half, is Right, so no Middle zone remains.
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                            else
                            {
                                return MouseState.Right;
                            }
                        }
                    }else{
                        // With a nonzero open type the end test is mirrored: PageIndex equal to
                        // MaxPageIndex or to MaxPageIndex-1 leaves only the left half active.
                        if((fPageIndex == fMaxPageIndex) | (fPageIndex+1 == fMaxPageIndex)){
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                            else
                            {
                                return MouseState.Left;
                            }
                        }
                    }
                    break;
                // These three styles share one rule, with the last page matched only when
                // PageIndex equals MaxPageIndex exactly.
                case BookViewStyles.Single:
                case BookViewStyles.Wide2:
                case BookViewStyles.Wide3:
                    if (fPageIndex == 0){
                        if (fBookOpenType == 0){
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                        }
                    }else if(fBookOpenType == 0){
                        if(fPageIndex == fMaxPageIndex){
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                        }else{
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                            else
                            {
                                return MouseState.Right;    
                            }
                        }
                    }else{
                        if(fPageIndex == fMaxPageIndex){
                            if(point.X < this.Width/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.X > this.Width/2){
                                return MouseState.Right;
                            }
                            else
                            {
                                return MouseState.Left;    
                            }
                        }
                    }
                    break;
                // Vertical split: for open type 0, the lower half (Y > Height/2) is Left and the
                // upper half is Right. A nonzero open type keeps the halves but changes which one
                // is active at the ends.
                case BookViewStyles.Left:
                    if(fPageIndex == 0){
                        if(fBookOpenType == 0){
                            if(point.Y > this.Height/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.Y < this.Height/2){
                                return MouseState.Right;
                            }
                        }
                    }else if(fBookOpenType == 0){
                        if(fPageIndex == fMaxPageIndex){
                            if(point.Y < this.Height/2){
                                return MouseState.Right;
                            }
                        }else{
                            if(point.Y > this.Height/2){
                                return MouseState.Left;
                            }
                            else
                            {
                                return MouseState.Right;
                            }
                        }
                    }else{
                        if(fPageIndex == fMaxPageIndex){
                            if(point.Y > this.Height/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.Y < this.Height/2){
                                return MouseState.Right;
                            }
                            else
                            {
                                return MouseState.Left;
                            }
                        }
                    }
                    break;
                // Mirror of the Left style: for open type 0, the upper half (Y < Height/2) is Left
                // and the lower half is Right.
                case BookViewStyles.Right:
                    if(fPageIndex == 0){
                        if(fBookOpenType == 0){
                            if(point.Y < this.Height/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.Y > this.Height/2){
                                return MouseState.Right;
                            }
                        }
                    }else if (fBookOpenType == 0){
                        if(fPageIndex == fMaxPageIndex){
                            if(point.Y > this.Height/2){
                                return MouseState.Right;
                            }
                        }else{
                            if(point.Y < this.Height/2){
                                return MouseState.Left;
                            }
                            else
                            {
                                return MouseState.Right;
                            }
                        }
                    }else{
                        if(fPageIndex == fMaxPageIndex){
                            if(point.Y < this.Height/2){
                                return MouseState.Left;
                            }
                        }else{
                            if(point.Y > this.Height/2){
                                return MouseState.Right;
                            }
                            else
                            {
                                return MouseState.Left;
                            }
                        }
                    }
                    break;
            }
            // Reached when the view mode matches no case, or when the pointer is on the inactive
            // half at the first or last page.
            return MouseState.Middle;
        }

        /// <summary>
        /// While updateFlag is set, the background is not erased, so the old content stays on
        /// screen until painting resumes.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (!updateFlag)
            {
                base.OnPaintBackground(pevent);
            }
        }

        /// <summary>
        /// Only sets the flag and does not invalidate, so skipping starts with the next background
        /// paint.
        /// </summary>
        public void BeginUpdate()
        {
            updateFlag = true;
        }
        public void EndUpdate()
        {
            updateFlag = false;
        }

        /// <summary>
        /// Width and Height are set by two separate assignments, so Resize and layout handlers can
        /// run in between and see the new width with the old height.
        /// </summary>
        public void SetSize(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }
    }
}
