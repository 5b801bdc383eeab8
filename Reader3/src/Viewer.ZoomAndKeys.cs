/*
 * Handles the viewer's display styles, zoom and keyboard commands. ViewStyleProc moves fViewMode
 * one step through a fixed cycle. ChangeViewStyle then pushes the new mode to ViewBox,
 * ViewBoxNext, WorkPanel and bookSlider and redraws. Wheel, buttons, the zoomDrop popup and
 * Viewer_KeyDown all reach Zooming through ZoomUpOne, ZoomDownOne, SetZoomByValue or
 * OrderResizeByFitType. Zooming sets one factor on both boxes and passes layout to
 * DualViewToZoomPositionEx or SingleViewToZoomPosition depending on the mode. These methods share
 * fields such as zoomFactor, fCurrentIndex, fDivideStep, CenterMarginBase and imageSize, which
 * SetPageImageSize refreshes from bookServer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// Viewer ZoomProc の概要の説明です。
	/// </summary>
	public partial class Viewer
	{
		/// <summary>
		/// 表示スタイルによる表示処理
		/// </summary>
		private void ViewStyleProc(){
			// The cycle is Dual → Single → Wide2 → Wide3 → Right → Left → Dual, and any other
			// value restarts at Dual; skinPageName is the skin image put on PageStyleButton for
			// that step.
			string skinPageName="";
			BookViewStyles nextViewMode;

			switch(fViewMode)
			{
				case BookViewStyles.Dual:
					nextViewMode = BookViewStyles.Single;
					skinPageName = "Page1";
					break;
				case BookViewStyles.Single:
					nextViewMode = BookViewStyles.Wide2;
					skinPageName = "Wide2";
					break;
				case BookViewStyles.Wide2:
					nextViewMode = BookViewStyles.Wide3;
					skinPageName = "Wide3";
					break;
				case BookViewStyles.Wide3:
					nextViewMode = BookViewStyles.Right;
					skinPageName = "RightRotate";
					break;
				case BookViewStyles.Right:
					nextViewMode = BookViewStyles.Left;
					skinPageName = "Page2";
					break;
				case BookViewStyles.Left:
					nextViewMode = BookViewStyles.Dual;
					skinPageName = "Page1";
					break;
				default:
					nextViewMode = BookViewStyles.Dual;
					skinPageName = "Page1";
					break;
			}
			// The steps run in this order: set the button skin, switch the mode and redraw in
			// ChangeViewStyle, reset fDivideStep to 0 and re-lay the panel in DivideStyleChange,
			// then refresh the button skin for nextViewMode.
			SkinServer.SetSkinImageButton(skinPageName, this.PageStyleButton);

			ChangeViewStyle(nextViewMode);

			DivideStyleChange();

			PageStyleButtonSkinChange(nextViewMode);
		}

		/// <summary>
		/// 表示モードの切り替えのたびに呼び出され,ビューアコンポーネントの状態を切り替える
		/// </summary>
		/// <param name="request"></param>
		private void ChangeViewStyle(BookViewStyles request){
			ResetPickMode();
			// In Dual mode fCurrentIndex usually ends on the second page of the pair, so when
			// leaving Dual it is first pulled back to the page ViewBox shows.
			if( this.fViewMode == BookViewStyles.Dual ){
				fCurrentIndex = ViewBox.PageIndex;
			}
			fViewMode = request;
			ViewBox.ViewMode = fViewMode;
			// The cursor is copied from ViewBox only after ViewBox.ViewMode has been assigned the
			// new mode.
			this.bookmarkTag.Cursor = ViewBox.BookmarkCursor;

			ViewBoxNext.ViewMode = fViewMode;
			WorkPanel.ViewMode = fViewMode;
			bookSlider.ViewMode = fViewMode;
			SetArrowCursor(); // カーソルを矢印に

			switch(fViewMode){
				case BookViewStyles.Dual:
					// Pairs are built so that the page IsOddNumber accepts comes first; when it
					// rejects ViewBox.PageIndex, the pair starts one page earlier, e.g. index 4
					// gives fCurrentIndex 3.
					CenterPanelVisibleControl(true);
					//	常に奇数ページを左か上に表示するようにする
					if( IsOddNumber(ViewBox.PageIndex)) {//左が奇数
						fCurrentIndex = ViewBox.PageIndex;
						ViewBoxNext.Visible = true;
						ImageResize(true, false);//true: fit to ImageSize
						DrawBookPage();
						// On the last page (index >= pageMaxCount - 1) there is no following page,
						// so fCurrentIndex stays on ViewBox's page; otherwise it moves to
						// ViewBoxNext's page, the second of the pair.
						if(ViewBox.PageIndex >= pageMaxCount - 1) {
							fCurrentIndex = ViewBox.PageIndex;
						}
						else {
							fCurrentIndex = ViewBoxNext.PageIndex;
						}
					}
					else {	//画像が偶数始まりの場合
						fCurrentIndex = ViewBox.PageIndex - 1;
						// If stepping back reaches 0 or below, the index is clamped to 0 and
						// ViewBoxNext is not made visible here, so the first page is drawn alone.
						if(fCurrentIndex <= 0){
							fCurrentIndex = 0;
							ImageResize(true, false);
							DrawBookPage(); // 矢印カーソルを維持
						}
						else{
							ViewBoxNext.Visible = true;                            
							// fit to ImageSize
							ImageResize(true, false);
							DrawBookPage(); // 矢印カーソルを維持
							fCurrentIndex = ViewBoxNext.PageIndex;
						}
					}
					// Both calls run only after fCurrentIndex has its final value for the pair.
					BookmarkIndexNormalize();
					CenterPanelMove();
					break; 
				case BookViewStyles.Single:
				case BookViewStyles.Left:
				case BookViewStyles.Right:
					CenterPanelVisibleControl(false);
					ViewBoxNext.Visible = false;
					// fit to ImageSize
					ImageResize(true, false);
					DrawBookPage(); // 矢印カーソルを維持
					break; 
				case BookViewStyles.Wide3:
				case BookViewStyles.Wide2:
					CenterPanelVisibleControl(false);
					// The balloon state is reapplied only while the balloon-mode button is shown;
					// any baloonDisplayMode other than HideMode turns balloons on.
					if(imageButtonBaloonDispMode.Visible) {
						bool isVisible = this.baloonDisplayMode != BaloonState.HideMode;
						BaloonSwitch(isVisible) ;
					}				
					ViewBoxNext.Visible = false;

					// fit to ImageSize
					ImageResize(true, false);
					DrawBookPage(); // 矢印カーソルを維持
					break; 
			}
			// 吹き出し表示の切り替え
			SetLangFlyReady();
			SetBaloonTop();
			GC.Collect();
		}

		/// <summary>
		/// ビューアコンポーネントのViewBox部に割り当てられているImageを回転反転させる
		/// 反転は画像に適用しているのでユーザーの視覚に対して垂直に変化する
		/// </summary>
		private void RotateFlipImage(){
			// Rotates the bitmap itself in place: Left turns it 270° clockwise (a quarter turn
			// left) and Right 90° clockwise, while other modes leave it unchanged. Each call adds
			// another quarter turn, and RotateReset turns it back. Any exception is swallowed,
			// including a null Image, so a failure leaves the image as it was.
			try{
				switch(fViewMode){
					case BookViewStyles.Left:
						// 左90度回転  Image
						ViewBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
						break;
					case BookViewStyles.Right:
						// 右90度回転  Image
						ViewBox.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
						break;
				}
			} catch(Exception){}
		}

		/// <summary>
		/// サムネイル等の別イメージを回転反転させる
		/// </summary>
		/// <param name="image"></param>
		private void RotateFlipImage(Image image) {
			// Same rotation as the parameterless overload, but applied to a caller-supplied image
			// such as a thumbnail; exceptions are likewise swallowed.
			try{
				switch(fViewMode){
					case BookViewStyles.Left:
						// 左90度回転  Image
						image.RotateFlip(RotateFlipType.Rotate270FlipNone);
						break;
					case BookViewStyles.Right:
						// 右90度回転  Image
						image.RotateFlip(RotateFlipType.Rotate90FlipNone);
						break;
				}
			} catch(Exception){}
		}

		/// <summary>
		/// 回転終了後のイメージの状態を復帰させる
		/// </summary>
		private void RotateReset() {
			// Undoes the rotation by looking at fViewModeLast, not fViewMode. Left gets 90° and
			// Right 270°, so 270 + 90 = 360 brings the bitmap back upright.
			switch(this.fViewModeLast){
				case BookViewStyles.Left:
					ViewBox.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					break;
				case BookViewStyles.Right:
					ViewBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					break;
			}
		}

		/// <summary>
		/// ユーザー指定のズーム率でイメージをリサイズし表示状態を調整する
		/// </summary>
		/// <param name="factor">ズーム指定値</param>
		private void Zooming(double factor, bool fastReq) {
			// The box size is the image size times the factor, e.g. 800×1200 at 0.5 gives 400×600.
			// imageSize is whatever SetPageImageSize last stored.
			double viewBoxWidth = imageSize.Width * factor;
			double viewBoxHeight = imageSize.Height * factor;

			// Both boxes always share one factor.
			this.ViewBox.ZoomFactor = this.ViewBoxNext.ZoomFactor = factor;

			switch(this.fViewMode){
				case BookViewStyles.Dual:
					// Dual layout recomputes sizes itself from a fresh imageSize and
					// ViewBox.ZoomFactor, so the two values above are used only by the single-page
					// branches.
					this.CenterPanelZoom(factor);
					this.ViewBoxNextVisibleControl();
					this.DualViewToZoomPositionEx(fastReq);
					break;
				case BookViewStyles.Single:
				case BookViewStyles.Wide3:
				case BookViewStyles.Wide2:
					this.SingleViewToZoomPosition((int)viewBoxWidth, (int)viewBoxHeight, fastReq);
					break;
				case BookViewStyles.Left:
				case BookViewStyles.Right:
					// Width and height are swapped because in Left and Right the page is shown
					// turned a quarter, e.g. 400×600 becomes a 600-wide, 400-high box.
					this.SingleViewToZoomPosition((int)viewBoxHeight, (int)viewBoxWidth, fastReq);
					break;
			}
			// The picker screen is raised after layout so it stays above the boxes that were just
			// moved.
			ZoomFactorToComboText(factor);
			this.RedrawBookmarkTag();
			if(this.pickerMode) {
				this.pickerScreen.BringToFront();
			}
		}

		/// <summary>
		/// 各ビューアのイメージサイズを計算する。
		/// </summary>
		private void SetPageImageSize(){
			// Without a bookServer the previous sizes are kept. ViewBoxNextVisibleControl runs
			// first because the Visible flag it sets decides whether imageSizeNext comes from the
			// second page or just repeats the first page's size.
			if( this.bookServer == null ){ return; }
			ViewBoxNextVisibleControl();
			this.imageSize = this.bookServer.GetImageSize(ViewBox.PageIndex);
			this.imageSizeNext = this.bookServer.GetImageSize(ViewBox.PageIndex);
			if(ViewBoxNext.Visible)
				this.imageSizeNext = this.bookServer.GetImageSize(ViewBoxNext.PageIndex);
		}

		#region double page位置調整
		/// <summary>
		/// 見開き表示時におけるビューアコンポーネントの位置調整を行う。
		/// </summary>
		private void DualViewToZoomPositionEx(bool fastReq){
			// x is the spine, half the panel width; ViewBoxNext gets its own width from
			// imageSizeNext, but both boxes take ViewBox's height.
			int x = WorkPanel.Width / 2;
			int viewBoxLeft = 0;
			int viewBoxNextLeft = 0;
			int viewBoxTop = 0;

			SetPageImageSize();
			int viewBoxWidth = (int)(this.imageSize.Width * ViewBox.ZoomFactor);
			int viewBoxHeight = (int)(this.imageSize.Height * ViewBox.ZoomFactor);
			int viewBoxNextWidth = (int)(this.imageSizeNext.Width * ViewBox.ZoomFactor);

			// At index 0 only ViewBox is shown, on the left of the spine when bookOpenType is 0
			// and on the right otherwise, centred vertically.
			if( fCurrentIndex == 0 ){ // tohyo表示
				viewBoxLeft = (this.bookOpenType == 0) ? x - viewBoxWidth : x; 
				viewBoxTop = WorkPanel.Height / 2 - viewBoxHeight / 2;
				ViewBoxNext.Visible = false;
			}
			else{
				// For a pair with bookOpenType 0, ViewBox sits right of the spine and ViewBoxNext
				// left of it; e.g. panel 1000 wide and pages 400 wide give ViewBox at 500 and
				// ViewBoxNext at 100. Other open types mirror this.
				if( this.bookOpenType == 0 ){
					viewBoxLeft = x;
					viewBoxNextLeft = x - viewBoxNextWidth;
				}
				else{
					viewBoxNextLeft = x;
					viewBoxLeft = x - viewBoxWidth;
				}
				viewBoxTop = WorkPanel.Height / 2 - viewBoxHeight / 2;
			}
			// In wide mode at divide step 0 the pages are pinned to the top instead of centred.
			if(IsWideMode() && fDivideStep == 0 ){
				viewBoxTop = 0;
			}

			// 保持中のイメージに比べ極端に時間がかかるので、拡大時のみチェック処理をやめ一気に表示する
			if(!fastReq) {
				this.WorkPanel.BeginUpdate();
			}
			if( this.bookOpenType == 0 ){
				// CenterMargin pushes each page away from the spine, so the gap is twice its
				// value.
				ViewBoxNext.SetBounds(viewBoxNextLeft - this.CenterMargin, viewBoxTop, viewBoxNextWidth, viewBoxHeight);
				// sub moves ViewBox one pixel left only when zoomed above 100%. The cover (index
				// 0) moves left by CenterMargin, while a right-hand ViewBox moves right by it;
				// e.g. margin 5 at factor 1 puts ViewBox at 505 and ViewBoxNext at 95.
				int sub = (ViewBox.ZoomFactor > 1) ? 1 : 0;
				if( fCurrentIndex == 0){
					ViewBox.SetBounds(viewBoxLeft - sub - this.CenterMargin, viewBoxTop, viewBoxWidth, viewBoxHeight);
				}
				else{
					ViewBox.SetBounds(viewBoxLeft - sub + this.CenterMargin, viewBoxTop, viewBoxWidth, viewBoxHeight);
				}
				// In both branches the box right of the spine is brought to the front, so that
				// page is drawn on top where the two overlap.
				ViewBox.BringToFront();
			}
			else{
				// Mirrored layout: ViewBoxNext moves right by CenterMargin, and ViewBox gets a
				// fixed +1 at any zoom, moving right by CenterMargin as the cover or left by it
				// when paired.
				ViewBoxNext.SetBounds(viewBoxNextLeft + this.CenterMargin, viewBoxTop, viewBoxNextWidth, viewBoxHeight);
				if( fCurrentIndex == 0){
					ViewBox.SetBounds(viewBoxLeft + 1  + this.CenterMargin, viewBoxTop, viewBoxWidth, viewBoxHeight);
				}
				else{
					ViewBox.SetBounds(viewBoxLeft + 1  - this.CenterMargin, viewBoxTop, viewBoxWidth, viewBoxHeight);
				}
				ViewBoxNext.BringToFront();
			}
			// 保持中のイメージに比べ極端に時間がかかるので、ズーム中はチェック処理をやめ一気に表示する
			if(fastReq) {
				this. CenterPanelMove();
				this.ViewBox.Invalidate();
				this.ViewBoxNext.Invalidate();
			}
			else {
				this.pnlCenter.BeginUpdate();
				this. CenterPanelMove();
				this.WorkPanel.EndUpdate();
				this.WorkPanel.Refresh();
				this.pnlCenter.EndUpdate();
				this.ViewBox.Invalidate();
				this.ViewBoxNext.Invalidate();
				this.pnlCenter.Invalidate();
			}
			if(this.pickerMode) {
				this.pickerScreen.BringToFront();
			}
		}

		#endregion

		#region single page位置調整
		/// <summary>
		/// 単ページ表示時におけるビューアコンポーネントの位置調整を行う。
		/// </summary>
		private void SingleViewToZoomPosition(int vbWidth, int vbHeight, bool fastReq){
			// The box is centred: left = W/2 - w/2, so a 1000×800 panel and a 400×600 box give
			// (300, 100). A box larger than the panel gets negative offsets and overhangs both
			// sides equally.
			if(!fastReq) {
				this.WorkPanel.BeginUpdate();
				this.ViewBox.BeginUpdate();
			}
			int viewBoxLeft = WorkPanel.Width / 2  - vbWidth / 2;  
			int viewBoxTop = WorkPanel.Height / 2 - vbHeight / 2;

			// In wide mode at step 0 the box is pinned instead of centred. Upright styles align it
			// to the top, Left to the left edge, and Right to the right edge (left = W - w).
			if(IsWideMode() ){
				switch(fViewMode){
					case BookViewStyles.Dual:
					case BookViewStyles.Single:
					case BookViewStyles.Wide3:
					case BookViewStyles.Wide2:
						if(this.fDivideStep == 0) {
							viewBoxTop = 0;
						}
						break;
					case BookViewStyles.Left:
						if(this.fDivideStep == 0) {
							viewBoxLeft = 0;
						}
						break;
					case BookViewStyles.Right:
						if(this.fDivideStep == 0) {
							viewBoxLeft = WorkPanel.Width - vbWidth;
						}
						break;
				}
			}
				
			// Both offsets are positive only when the box fits inside the panel both ways, and
			// only then is imageMovedFlag cleared.
			if(this.imageMovedFlag && viewBoxTop > 0 && viewBoxLeft > 0 ) {
				imageMovedFlag = false;
			}

			ViewBox.SetBounds(viewBoxLeft, viewBoxTop, vbWidth, vbHeight);
			if(!fastReq) {
				this.ViewBox.Update();
				this.WorkPanel.EndUpdate();
				this.WorkPanel.Refresh();
				this.ViewBox.EndUpdate();
				ViewBox.Invalidate();
			}
		}
		#endregion

		#region マウスホイール
		/// <summary>
		/// Ctrl+Shift+wheel changes CenterMarginBase by one per wheel event, kept within 0..500.
		/// This works only when CenterPanelUse is set and ViewBox is in Dual mode. The value is
		/// saved to envServer and laid out again at the current factor on the fast path. Without
		/// both modifiers the wheel zooms instead, and a Delta of 0 counts as upward.
		/// </summary>
		private void ViewBox_MouseWheelEx(object sender, System.Windows.Forms.MouseEventArgs e) {
			int value = e.Delta;
			if((Control.ModifierKeys & Keys.Shift) == Keys.Shift && (Control.ModifierKeys & Keys.Control) == Keys.Control) {
				if(!this.CenterPanelUse) {
					return;
				}
				if(this.ViewBox.ViewMode != BookViewStyles.Dual) {
					return;
				}
				if(value < 0) {		//下方向
					this.CenterMarginBase --;
					if(this.CenterMarginBase < 0) {
						CenterMarginBase = 0;
					}
				}
				else {			//上方向
					this.CenterMarginBase ++;
					if(this.CenterMarginBase > 500) {
						CenterMarginBase = 500;
					}
				}
				this.envServer.CenterMarginValue = this.CenterMarginBase;
				this.Zooming(ViewBox.ZoomFactor, true);
				return;
			}

			if(value < 0) {		//下方向
				this.ZoomDownOne(false);
				PostOperation();
			}
			else {			//上方向
				this.ZoomUpOne(false);
				PostOperation();
			}
		}
		#endregion

		#region ズームセレクタ操作
		/// <summary>
		/// ズーム値を1段階アップする
		/// </summary>
		private void ZoomUpOne(bool req) {
			// Adds userZoomDelta and caps the result at 2 (200%); e.g. with a step of 0.25, 1.9
			// becomes 2.15 and is cut to 2. Already at 2, it returns without a relayout.
			if(zoomFactor == 2) {
				return;
			}
			zoomFactor += userZoomDelta;
			if(zoomFactor > 2) {
				zoomFactor = 2;
			}
			Zooming(zoomFactor, req);
		}
		
		/// <summary>
		/// ズーム値を1段階ダウンする
		/// </summary>
		private void ZoomDownOne(bool req) {
			// Mirror of ZoomUpOne, with a lower bound of 0.1 (10%).
			if(zoomFactor == 0.1f) {
				return;
			}
			zoomFactor -= userZoomDelta;		
			if(zoomFactor < 0.1f) {
				zoomFactor = 0.1f;
			}
			Zooming(zoomFactor, req);
		}

		/// <summary>
		/// Button zooms use the full, non-fast layout, then record the operation and return focus
		/// to the viewer.
		/// </summary>
		private void zoomDownButton_Click(object sender, System.EventArgs e) {
			this.ZoomDownOne(false);
			PostOperation();
			GetViewerFocus();
		}

		private void zoomUpButton_Click(object sender, System.EventArgs e) {
			this.ZoomUpOne(false);
			PostOperation();
			GetViewerFocus();
		}

		/// <summary>
		/// ズーム値指定を行う（double）
		/// </summary>
		/// <param name="factor"></param>
		private void SetZoomByValue(double factor) {
			// zoomFactor is stored first so the later steps use it. Zooming already sets both
			// boxes' factors, and they are set again after layout along with the centre panel
			// zoom.
			zoomFactor = factor;
			Zooming(factor, false);
			ViewBox.ZoomFactor = zoomFactor;
			ViewBoxNext.ZoomFactor = zoomFactor;
			CenterPanelZoom(factor);
		}

		/// <summary>
		/// 全体表示、縦フィット等を決める
		/// </summary>
		/// <param name="type"></param>
		private void OrderResizeByFitType(int type) {
			// factor starts at 0.1, so a type matching no FIT_ constant zooms to 10%. The fit is
			// computed from the size returned for the current mode.
			Size imgSize = this.ImageSizeByViewMode();
			double factor = 0.1f;
			switch(type) {
				case FIT_ALL: //全体表示
					factor = MakeFitZoomFactor(imgSize.Width, imgSize.Height, Viewer.FitType.All);
					break;
				case FIT_VERTICAL: //高さ調整
					factor = MakeFitZoomFactor(imgSize.Width, imgSize.Height, Viewer.FitType.Height);
					break;
				case FIT_HORIZONTAL: //幅調整
					factor = MakeFitZoomFactor(imgSize.Width, imgSize.Height, Viewer.FitType.Width);
					break;
				case FIT_HORIZONTAL_HALF:
					factor = MakeFitZoomFactor(imgSize.Width, imgSize.Height, Viewer.FitType.WidthHalf);
					break;
			}
			this.SetZoomByValue(factor);
		}

		/// <summary>
		/// 表示中のページ＋viewerの表示モード
		/// </summary>
		/// <returns></returns>
		private Size ImageSizeByViewMode() {
			// Dual adds both page widths plus the spine margin when the centre panel is used, e.g.
			// 600 + 600 + 20 = 1220, and takes the first page's height. Left and Right swap width
			// and height, and any mode not listed gives 0×0.
			Size imgSize = new Size(0, 0);
			SetPageImageSize();
			switch(this.fViewMode) {
				case BookViewStyles.Dual:
					int space = this.CenterPanelUse ? this.CenterMarginBase: 0;
					imgSize.Width = this.imageSize.Width + imageSizeNext.Width + space;
					imgSize.Height = this.imageSize.Height;
					break;
				case BookViewStyles.Single:
				case BookViewStyles.Wide3:
				case BookViewStyles.Wide2:
					imgSize.Width = this.imageSize.Width;
					imgSize.Height = this.imageSize.Height;
					break;
				case BookViewStyles.Left:
				case BookViewStyles.Right:
					imgSize.Width = this.imageSize.Height;
					imgSize.Height = this.imageSize.Width;
					break;
			}
			return imgSize;
		}

		/// <summary>
		/// ズームドロップダウンリストをポップアップ表示させる
		/// </summary>
		private void zoomButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Only the left button opens the popup, 24 pixels below the button's top-left corner
			// in screen coordinates. The list selection is cleared and the text box shows the
			// current factor, e.g. 1.5 as "150%" and 0.125 as "12.5%".
			if(e.Button != System.Windows.Forms.MouseButtons.Left) {
				return;
			}
			Point p = this.zoomButton.PointToScreen(new Point(0, 24));
			this.zoomDrop.Top = p.Y;
			this.zoomDrop.Left = p.X;
			this.zoomDrop.dropListBox.SelectedIndex = -1;
			this.zoomDrop.zoomTextBox.Text = ViewBox.ZoomFactor.ToString("#00.##%");
			this.zoomDrop.Show();
			this.zoomDrop.zoomTextBox.Focus();
			zoomDrop.Activate();
		}

		/// <summary>
		/// ズームドロップダウンリストのイベントハンドラセットアップ
		/// </summary>
		private void SetZoomDropHandlers() {
			// Connects list selection, typing and loss of activation on the popup to the handlers
			// below.
			zoomDrop.SelectionChanged += new R3DropForm.SelectionChangedHandler(zoomDrop_SelectionChanged);
			zoomDrop.KeyPress += new KeyPressEventHandler(zoomDrop_KeyPress);
			zoomDrop.Deactivate += new EventHandler(zoomDrop_Deactivate);
		}

		/// <summary>
		/// 操作中止時にドロップリストを隠す
		/// </summary>
		private void zoomDrop_Deactivate(object sender, EventArgs e) {
			// Losing activation counts as cancelling: the popup hides with no zoom change.
			this.zoomDrop.Hide();
			GetViewerFocus();
		}

		/// <summary>
		/// ズームドロップリストの選択したときのイベントハンドラ
		/// メニュー（全体表示等）か 数字値（%）を抽出して処理する
		/// </summary>
		private void zoomDrop_SelectionChanged(object sender, EventArgs e, int selIndex) {
			// Items 0 to 3 are fit commands (all, height, width, half width). After them, an
			// item is read as a percentage only if its text contains '%'; otherwise nothing is
			// changed. Example: "150%" gives 1.5.
			if(selIndex > 3 ) {
				string str = this.zoomDrop.dropListBox.Items[selIndex].ToString();
				if(str.IndexOf("%", 0) != -1) {
					double tmp = Convert.ToSingle(str.Replace("%", "")) / 100f;
					this.SetZoomByValue(tmp);
				}
			}
			else {
				this.OrderResizeByFitType(selIndex);
			}
			// PostOperation runs only when historyList has entries; after that the picker screen
			// is resized and the popup is hidden whatever was chosen.
			if(this.historyList.Count != 0) {
				PostOperation();
			}
			this.RezoomPickerScreen();
			this.zoomDrop.Hide();
		}

		/// <summary>
		/// ズーム値テキストボックスでイベントが発生したときのハンドラ
		/// 必要なアクションを行っている（数値以外のキー入力による動作禁止を含む）
		/// </summary>
		private void zoomDrop_KeyPress(object sender, KeyPressEventArgs e) {
			// Enter applies the typed value, and only a successful apply hides the popup and
			// records the operation. Of the other keys, only digits, backspace, '%' and '.' reach
			// the text box.
			if(e.KeyChar == '\r') {
				e.Handled = true;
				if(this.SetUserZoomDrop() ){
					this.RezoomPickerScreen();
					this.zoomDrop.Hide();
					PostOperation();
				}
				return;
			}
			if((e.KeyChar < '0' || e.KeyChar > '9') &&	// アラビア数字
				e.KeyChar != '\b'	&& e.KeyChar != '%' && e.KeyChar != '.') {	//back space を除き禁止
				e.Handled = true;
			}
		}

		/// <summary>
		/// ズーム値のテキストボックスで％指定されたときの処理
		/// 10%以下・200%以上の数値は制限 それ以外は圧図処理する
		/// </summary>
		private bool SetUserZoomDrop() {
			// The text is stripped of '%' and parsed. Convert.ToSingle only validates, and its
			// exception leads to select-all and false. A value over 200 or under 10 is replaced by
			// that limit and returns false, so the user must press Enter again. A value equal to
			// the current percentage returns true without rezooming. Otherwise e.g. "150" becomes
			// 1.5.
			string str;
			str = this.zoomDrop.zoomTextBox.Text.Replace("%", "");
			try {
				Convert.ToSingle(str);
				this.zoomDrop.zoomTextBox.Text = str + "%";
				double tmp = Convert.ToDouble(str);
				if(tmp > 200) {
					this.zoomDrop.zoomTextBox.Text = "200%";
					this.zoomDrop.zoomTextBox.SelectAll();
					return false;
				}
				if(tmp < 10) {
					this.zoomDrop.zoomTextBox.Text = "10%";
					this.zoomDrop.zoomTextBox.SelectAll();
					return false;
				}
				if(tmp == zoomFactor * 100) {
					return true;
				}
				tmp /= 100;
				this.SetZoomByValue(tmp);
				return true;
			}
			catch(Exception) {
				this.zoomDrop.zoomTextBox.SelectAll();
			}
			return false;
		}

		/// <summary>
		/// 現在のズーム値をズームコンボの表示テキストにセットする
		/// </summary>
		/// <param name="factor"></param>
		private void ZoomFactorToComboText(double factor) {
			// Skipped while zoomDrop is null.
			if(this.zoomDrop != null){
				this.zoomDrop.zoomTextBox.Text = factor.ToString("#00.##%");
			}
		}

		/// <summary>
		/// 指定したズームファクターがズームテーブルにあるかどうかを調べる
		/// </summary>
		private bool IsZoomText(double factor) {
			// Uses exact == on doubles, so the factor must equal a table entry exactly.
			for(int i =0; i < factorTable.Length; i++) {
				if(factor == factorTable[i]) {
					return true;
				}
			}
			return false;
		}
		#endregion

		#region キー処理
		/// <summary>
		/// Keys are ignored while the page input box or the print-screen dialog is shown, while
		/// keys are inactive, or while a mouse button is held.
		/// </summary>
		private void Viewer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if(this.pageInputBox.Visible) {	
				return;
			}
			if(PrintScreenHook.IsShowPrintScreenDialog) {
				return;
			}
			if(!this.keyActive) {
				return;
			}
			if(this.mouseDownFlag) {
				return;
			}
			switch(e.KeyCode) {
				case Keys.Escape:
					CloseButton_Click(this, new System.EventArgs());
					break;

				case Keys.Up:
					// Ctrl or Shift moves the grid instead, and Shift is passed on as a flag.
					if(e.Control || e.Shift) {
						GridMove(R3GridForm.MoveType.Up, e.Shift);
					}
					else {
						UpKeyProc();
					}
					break;
				case Keys.Down:
					if(e.Control || e.Shift) {
						GridMove(R3GridForm.MoveType.Down, e.Shift);
					}
					else {
						DownKeyProc();
					}
					break;
				case Keys.Left:
					// Ctrl+Shift in Dual mode adjusts the spine margin only if
					// envServer.CenterMarginEnabled: Left adds one, Right subtracts one, within
					// 0..500. Plain arrows follow bookOpenType. With 0, Left goes to DivideUp in
					// wide mode or LeftKeyProc otherwise, and other open types swap the actions
					// between the two arrows.
					if(e.Control && e.Shift && this.ViewBox.ViewMode == BookViewStyles.Dual) {
						if(this.envServer.CenterMarginEnabled) {
							this.CenterMarginBase++;
							if(this.CenterMarginBase > 500) {
								CenterMarginBase = 500;
							}
							this.envServer.CenterMarginValue = this.CenterMarginBase;
							this.Zooming(ViewBox.ZoomFactor, true);
						}
					}
					else if(e.Control || e.Shift) {
						GridMove(R3GridForm.MoveType.Left, e.Shift);
					}
					else if(this.bookOpenType == 0) {
						if(IsWideMode() ){
							DivideUp();
						} else {
							LeftKeyProc();
						}
					}
					else {
						if(IsWideMode() ){
							DivideDown();
						} else {
							RightKeyProc();
						}
					}
					break;

				case Keys.Right:
					if(e.Control && e.Shift && this.ViewBox.ViewMode == BookViewStyles.Dual) {
						if(this.envServer.CenterMarginEnabled) {
							this.CenterMarginBase--;
							if(this.CenterMarginBase < 0) {
								CenterMarginBase = 0;
							}
							this.envServer.CenterMarginValue = this.CenterMarginBase;
							this.Zooming(ViewBox.ZoomFactor, true);
						}
					}
					else if(e.Control || e.Shift) {
						GridMove(R3GridForm.MoveType.Right, e.Shift);
					}
					else if(this.bookOpenType == 0) {
						if(IsWideMode() ){
							DivideDown();
						} else {
							RightKeyProc();
						}
					}
					else {
						if(IsWideMode() ){
							DivideUp();
						} else {
							LeftKeyProc();
						}
					}
					break;

				case Keys.PageUp:
					// PageUp and PageDown record the operation only when the move reports true,
					// while Home and End always record it.
					if(PageUpControl()) {
						PostOperation();
					}
					break;
				case Keys.PageDown:
					if(PageDownControl()) {
						PostOperation();
					}
					break;
				case Keys.Home:
					this.PageToTop();
					PostOperation();
					break;
				case Keys.End:
					this.PageToEnd();
					PostOperation();
					break;

				case Keys.L:
					if(!this.viewerOnlyMode && e.Control) {
						this.BookShelfButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.T:
					if(e.Control) {
						JumpTocPage();
					}
					break;

				case Keys.A:
					if(e.Control) {
						this.AutoViewExec();
					}
					break;

				case Keys.S:
					if(e.Control) {
						this.fusenButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.B:
					if(e.Control) {
						this.sioriButton_Click(this, new System.EventArgs());
					}
					else {
						DivideDown();
					}
					break;

				case Keys.Space:
					if(e.Control) {
						// Ctrl+Space sends list item 0 through the drop handler, which treats it
						// as a fit command. Plain Space goes to DivideUp, and plain B to
						// DivideDown.
						zoomDrop_SelectionChanged(this, new System.EventArgs(), 0);
					}
					else {
						DivideUp();
					}
					break;

				case Keys.F1:
					this.helpButton_Click(this, new System.EventArgs());
					break;

				case Keys.I:
					if(e.Control) {
						this.infoButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.V:
					if(e.Control) {
						this.PageStyleButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.W:
					if(e.Control) {
						this.CloseButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.Add:
					zoomUpButton_Click(this, new System.EventArgs());
					break;

				case Keys.Subtract:
					zoomDownButton_Click(this, new System.EventArgs());
					break;

				case Keys.Z:
					if(e.Control && this.prevButton.Enabled) {
						this.prevButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.Y:
					if(e.Control && this.nextButton.Enabled) {
						this.nextButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.D0:
				case Keys.NumPad0:
					if(e.Control) {
						// Ctrl+0 sends list item 5 through the same handler, which applies it only
						// if its text contains '%'.
						zoomDrop_SelectionChanged(this, new System.EventArgs(), 5);
					}
					break;

				case Keys.F:
					if(e.Control) {
						maxSizeButton_Click(this, new System.EventArgs());
					}
					break;

				case Keys.M:
					if(e.Control && this.autoButton.Status == ImageButton.ButtonImages.Normal) {
						this.PickerExec();
					}
					break;

				case Keys.J:
					if(e.Control && !this.pickerMode) {
						this.PageNumCaptionBox_MouseDown(this, new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0));
					}
					break;

				case Keys.G:
					if(e.Control) {
						this.SetToolTipByKey();
					}
					break;

				case Keys.F5:
					if(this.fToolMode) {
						this.ShowGrid();
					}
					break;

				case Keys.Q:
					if(e.Control) {
						// While a download is running, Ctrl+Q shows a warning and the break leaves
						// the switch without closing.
						if(this.IsDownloading()) {
							MessageBox.Show(mesServer.GetMessage("sysMes-92"), mesServer.GetMessage("cap-Info")
								, MessageBoxButtons.OK
								, MessageBoxIcon.Warning);
							break;
						}
						ReaderApplication.Instance.CloseReader();
					}
					break;

				case Keys.D:
					if(e.Control && this.bookServer.HasLangFile) {
						this.BaloonDispButtonHandler();
					}
					break;

				case Keys.F2:
					// F2 export needs tool mode plus both debug and bitmap-export settings. F8 and
					// Ctrl+D call the same balloon handler, and only for books that have a
					// language file.
					if(this.fToolMode && this.readerEnvServer.DebugMode && this.readerEnvServer.BitmapExportMode) {
						this.BitMapExport();
					}
					break;
				case Keys.F8:
					if(this.bookServer.HasLangFile) {
						this.BaloonDispButtonHandler();
					}
					break;
			}
		}
		#endregion

		/// <summary>
		/// スタイルに従いdivideFormを表示処理
		/// </summary>
		private void DivideStyleChange() {
			// Stops the marker timer and hides the marker, asks any running scroll to abort, and
			// resets fDivideStep to 0. It then re-lays the panel and shows the marker again
			// through DivideMarker.
			this.waitTimer.Enabled = false;
			this.divideForm.Hide();
			if(this.scrolling) {
				this.divideAbort = true;
			}
			this.fDivideStep = 0;
			WorkPanelResizeCore();
			DivideMarker();
		}

		/// <summary>
		/// スライド用マーカ操作
		/// </summary>
		private void DivideMarker() {
			// The marker is placed in screen coordinates inset 8 pixels from the WorkPanel. It is
			// 48×88 at the top-right for upright styles, 88×48 at the top-left for Left, and 88×48
			// at the bottom-right for Right. It is then shown at OPACITY_INIT, waitTimer restarts
			// with STAY_TIME, and focus returns to ViewBox.
			int x = 0;
			int y = 0;
			this.waitTimer.Enabled = false;
			this.divideForm.Hide();
			this.divideForm.SetLocation(this.fViewMode, this.fDivideStep);

			Point p = this.PointToScreen(this.WorkPanel.Location);

			switch(fViewMode) {
				case BookViewStyles.Dual:
				case BookViewStyles.Single:
				case BookViewStyles.Wide3:
				case BookViewStyles.Wide2:
					this.divideForm.Width = 48;
					this.divideForm.Height = 88;
					this.divideForm.SetBounds(p.X + WorkPanel.Width - this.divideForm.Width - 8, p.Y + 8,
						this.divideForm.Width, this.divideForm.Height);
					break;
				case BookViewStyles.Left:
					this.divideForm.Width = 88;
					this.divideForm.Height = 48;
					x = p.X + 8;
					y = p.Y + 8; 
					this.divideForm.SetBounds(x, y, this.divideForm.Width, this.divideForm.Height);
					break;
				case BookViewStyles.Right:
					this.divideForm.Width = 88;
					this.divideForm.Height = 48;
					x = p.X + WorkPanel.Width - this.divideForm.Width - 8;
					y = p.Y + WorkPanel.Height - this.divideForm.Height - 8;
					this.divideForm.SetBounds(x, y, this.divideForm.Width, this.divideForm.Height);
					break;
			}
			this.divideForm.Opacity = OPACITY_INIT;
			this.divideForm.Show();
			waitTimer.Interval = STAY_TIME;
			this.waitTimer.Enabled = true;
			this.ViewBox.Focus();
		}

	}
}
