using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// ビューワー: ページの表示と移動、分割表示、履歴、自動めくり、グリッド
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		/// <summary>
		/// One step of the undo/redo history: what was shown.
		/// </summary>
		private class HistoryItem
		{
			public int Page;
			public double Zoom;
			public BookViewStyles Mode;
		}
		private bool historyRestoring = false;

		#region 表示
		/// <summary>
		/// Shows the page (or the spread) at fCurrentIndex: the page boxes read their images, the
		/// Left and Right styles turn them, and the zoom lays them out; then the slider, the page
		/// number, the sticky notes, the bookmark button and the balloons follow.
		/// </summary>
		private void DrawBookPage()
		{
			if (bookServer == null || vClosing)
			{
				return;
			}
			int index = PageIndexNormalize(fCurrentIndex);
			bool turned = index != ViewBox.PageIndex;
			fCurrentIndex = index;
			ViewBox.PageIndex = index;
			if (fViewMode == BookViewStyles.Dual && index != 0 && index + 1 < pageMaxCount)
			{
				ViewBoxNext.PageIndex = index + 1;
			}
			ViewBoxNextVisibleControl();
			RotateFlipImage();
			if (turned)
			{
				fDivideStep = 0;
			}
			SetPageImageSize();
			Zooming(zoomFactor, false);

			int last = ViewBoxNext.Visible ? ViewBoxNext.PageIndex : index;
			WorkPanel.PageIndex = pnlCenter.PageIndex = last;
			bookSlider.Value = index;
			PageNumCaptionBox.Text = (index + 1) + ((last != index) ? "-" + (last + 1) : "") + "/" + pageMaxCount;
			UpdateMarkers();
			RedrawBookmarkTag();
			if (fSkinUsed && lastBookmarkSkinFlag == IsOkuzuke())
			{
				BookmarkSkinChange(!IsOkuzuke());
			}
			if (turned && readerEnvServer.Sound)
			{
				soundPlayer.Play();
			}
			if (pickerMode)
			{
				MappingPickerImage();
			}
			SetLangFlyReady();
		}

		private void ImageResize(bool fit, bool fastReq)
		{
			if (fit)
			{
				OrderResizeByFitType(MakeFitType());
			}
			else
			{
				Zooming(zoomFactor, fastReq);
			}
		}

		/// <summary>
		/// The facing page is shown in a spread only: not beside the cover, nor beside a last page
		/// that stands alone.
		/// </summary>
		private void ViewBoxNextVisibleControl()
		{
			bool visible = fViewMode == BookViewStyles.Dual && ViewBox.PageIndex != 0 && ViewBox.PageIndex + 1 < pageMaxCount;
			ViewBoxNext.Visible = visible;
			CenterPanelVisibleControl(visible);
		}

		/// <summary>
		/// A page of the book; in a spread the first page of its spread (the cover stands alone,
		/// then 1-2, 3-4 ...).
		/// </summary>
		private int PageIndexNormalize(int pageIndex)
		{
			int index = Math.Max(0, Math.Min(pageIndex, pageMaxCount - 1));
			if (fViewMode == BookViewStyles.Dual && index > 0 && !IsOddNumber(index))
			{
				index--;
			}
			return index;
		}

		private bool IsOddNumber(int n)
		{
			return (n & 1) == 1;
		}

		private bool IsWideMode()
		{
			return fViewMode == BookViewStyles.Wide2 || fViewMode == BookViewStyles.Wide3;
		}

		/// <summary>
		/// True while the colophon is in view.
		/// </summary>
		private bool IsOkuzuke()
		{
			return okuzukePageIndex >= 0 && (ViewBox.PageIndex == okuzukePageIndex
				|| (ViewBoxNext.Visible && ViewBoxNext.PageIndex == okuzukePageIndex));
		}

		private void SetArrowCursor()
		{
			Cursor.Current = Cursors.Default;
		}

		private void GetViewerFocus()
		{
			if (!pageInputBox.Visible && ViewBox.CanFocus)
			{
				ViewBox.Focus();
			}
		}

		/// <summary>
		/// The zoom that fits width x height into the work panel: whole, by height, by width, or
		/// (WidthHalf) by width but at most two panels high.
		/// </summary>
		private double MakeFitZoomFactor(int width, int height, FitType type)
		{
			if (width <= 0 || height <= 0)
			{
				return zoomFactor;
			}
			double w = (double)WorkPanel.Width / width;
			double h = (double)WorkPanel.Height / height;
			switch (type)
			{
				case FitType.Height:
					return h;
				case FitType.Width:
					return w;
				case FitType.WidthHalf:
					return Math.Min(w, 2 * h);
				default:
					return Math.Min(w, h);
			}
		}
		#endregion

		#region ページ移動
		/// <summary>
		/// One page, or one spread, forward; false at the end.
		/// </summary>
		private bool PageUpControl()
		{
			int next = fCurrentIndex + 1;
			if (fViewMode == BookViewStyles.Dual)
			{
				int start = PageIndexNormalize(fCurrentIndex);
				next = (start == 0) ? 1 : start + 2;
			}
			if (next > pageMaxCount - 1)
			{
				return false;
			}
			fCurrentIndex = next;
			DrawBookPage();
			return true;
		}

		/// <summary>
		/// One page, or one spread, back; false at the cover.
		/// </summary>
		private bool PageDownControl()
		{
			int start = PageIndexNormalize(fCurrentIndex);
			if (start == 0)
			{
				return false;
			}
			fCurrentIndex = (fViewMode == BookViewStyles.Dual) ? Math.Max(0, start - 2) : start - 1;
			DrawBookPage();
			return true;
		}

		private void PageToTop()
		{
			fCurrentIndex = 0;
			DrawBookPage();
		}

		private void PageToEnd()
		{
			fCurrentIndex = pageMaxCount - 1;
			DrawBookPage();
		}

		private void JumpTo(int pageIndex)
		{
			fCurrentIndex = PageIndexNormalize(pageIndex);
			DrawBookPage();
			PostOperation();
			GetViewerFocus();
		}

		private void JumpTocPage()
		{
			JumpTo(tocIndex);
		}

		private void LeftKeyProc()
		{
			if (PageUpControl())
			{
				PostOperation();
			}
		}

		private void RightKeyProc()
		{
			if (PageDownControl())
			{
				PostOperation();
			}
		}

		private void UpKeyProc()
		{
			ScrollView(0, WorkPanel.Height / 8);
		}

		private void DownKeyProc()
		{
			ScrollView(0, -WorkPanel.Height / 8);
		}

		/// <summary>
		/// Moves a page larger than the panel as a drag by (dx, dy) would.
		/// </summary>
		private void ScrollView(int dx, int dy)
		{
			mouseOffset = Point.Empty;
			if (fViewMode == BookViewStyles.Dual)
			{
				DualImageMove(dx, dy);
			}
			else
			{
				SingleImageMove(dx, dy);
			}
			RedrawBookmarkTag();
		}

		private void ViewBox_PageUpClick(object sender, EventArgs e)
		{
			DivideUp();
			GetViewerFocus();
		}

		private void ViewBox_PageDownClick(object sender, EventArgs e)
		{
			DivideDown();
			GetViewerFocus();
		}

		private void ViewBox_PageJump(object sender, int pageIndex)
		{
			JumpTo(pageIndex);
		}

		private void ViewBoxNext_PageJump(object sender, int pageIndex)
		{
			JumpTo(pageIndex);
		}

		private void markerPanelList_PageJump(object sender, int pageIndex)
		{
			JumpTo(pageIndex);
		}

		/// <summary>
		/// The 左 and 右 buttons turn as the arrow keys do.
		/// </summary>
		private void LeftPageButton_Click(object sender, EventArgs e)
		{
			Viewer_KeyDown(this, new KeyEventArgs(Keys.Left));
			GetViewerFocus();
		}

		private void RightPageButton_Click(object sender, EventArgs e)
		{
			Viewer_KeyDown(this, new KeyEventArgs(Keys.Right));
			GetViewerFocus();
		}

		/// <summary>
		/// Turning by hand stops the automatic page turning.
		/// </summary>
		private void LeftPageButton_MouseDown(object sender, MouseEventArgs e)
		{
			if (autoViewTimer.Enabled)
			{
				AutoViewExec();
			}
		}

		private void RightPageButton_MouseDown(object sender, MouseEventArgs e)
		{
			LeftPageButton_MouseDown(sender, e);
		}

		private void PageStyleButton_Click(object sender, EventArgs e)
		{
			ViewStyleProc();
			PostOperation();
			GetViewerFocus();
		}
		#endregion

		#region ページ番号入力・スライダ
		private void PageNumCaptionBox_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			pageInputBox.Text = (ViewBox.PageIndex + 1).ToString();
			pageInputBox.Visible = true;
			pageInputBox.BringToFront();
			pageInputBox.Focus();
			pageInputBox.SelectAll();
		}

		/// <summary>
		/// Digits only; Enter opens the page typed, Esc gives up.
		/// </summary>
		private void pageInputBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				int page;
				if (int.TryParse(pageInputBox.Text, out page) && page > 0)
				{
					pageInputBox.Visible = false;
					JumpTo(page - 1);
				}
				else
				{
					pageInputBox.SelectAll();
				}
				return;
			}
			if (e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				pageInputBox.Visible = false;
				GetViewerFocus();
				return;
			}
			if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b')
			{
				e.Handled = true;
			}
		}

		private void pageInputBox_Leave(object sender, EventArgs e)
		{
			pageInputBox.Visible = false;
		}

		private void bookSlider_ValueMoving(object sender, EventArgs e)
		{
			PageNumCaptionBox.Text = (bookSlider.Value + 1) + "/" + pageMaxCount;
		}

		private void bookSlider_ValueChanged(object sender, EventArgs e)
		{
			JumpTo(bookSlider.Value);
		}
		#endregion

		#region 分割表示
		private int DivideCount()
		{
			return (fViewMode == BookViewStyles.Wide2) ? 2 : 3;
		}

		/// <summary>
		/// The page's top for a strip: the strips lie evenly from the top to the bottom.
		/// </summary>
		private int DivideTop(int step)
		{
			int range = WorkPanel.Height - ViewBox.Height;
			if (range >= 0)
			{
				return ViewBox.Top;
			}
			return range * step / (DivideCount() - 1);
		}

		/// <summary>
		/// Forward: the next strip in the wide styles, past the last one the next page; in the
		/// other styles the next page. False at the end of the book.
		/// </summary>
		private bool DivideUp()
		{
			if (!IsWideMode())
			{
				if (!PageUpControl()) return false;
				PostOperation();
				return true;
			}
			if (fDivideStep < DivideCount() - 1)
			{
				DivideScroll(fDivideStep + 1);
				return true;
			}
			if (!PageUpControl()) return false;
			PostOperation();
			DivideMarker();
			return true;
		}

		/// <summary>
		/// Back: the strip before, before the first one the last strip of the page before.
		/// </summary>
		private bool DivideDown()
		{
			if (!IsWideMode())
			{
				if (!PageDownControl()) return false;
				PostOperation();
				return true;
			}
			if (fDivideStep > 0)
			{
				DivideScroll(fDivideStep - 1);
				return true;
			}
			if (!PageDownControl()) return false;
			PostOperation();
			fDivideStep = DivideCount() - 1;
			ViewBox.Top = DivideTop(fDivideStep);
			RedrawBookmarkTag();
			DivideMarker();
			return true;
		}

		private void DivideScroll(int step)
		{
			fDivideStep = step;
			int target = DivideTop(step);
			fTargetPixelCount = Math.Abs(target - ViewBox.Top);
			fTargetDirection = Math.Sign(target - ViewBox.Top);
			divideAbort = false;
			scrolling = true;
			scrollTimer.Enabled = true;
			DivideMarker();
		}

		/// <summary>
		/// Slides the page towards the strip, a quarter of the way (at least DIVIDE_MOVE_PIXEL) a
		/// tick.
		/// </summary>
		private void scrollTimer_Tick(object sender, EventArgs e)
		{
			int move = Math.Min(fTargetPixelCount, Math.Max(DIVIDE_MOVE_PIXEL, fTargetPixelCount / 4));
			if (divideAbort || move <= 0)
			{
				scrollTimer.Enabled = false;
				scrolling = false;
				divideAbort = false;
				return;
			}
			ViewBox.Top += move * fTargetDirection;
			fTargetPixelCount -= move;
			RedrawBookmarkTag();
		}

		/// <summary>
		/// The strip marker stays STAY_TIME, then fades by OPACITY_DELTA a tick and goes.
		/// </summary>
		private void waitTimer_Tick(object sender, EventArgs e)
		{
			if (waitTimer.Interval == STAY_TIME)
			{
				divideAlpha = 0;
				waitTimer.Interval = 50;
				return;
			}
			divideAlpha++;
			double opacity = OPACITY_INIT - divideAlpha * OPACITY_DELTA;
			if (opacity <= 0)
			{
				waitTimer.Enabled = false;
				divideForm.Hide();
				return;
			}
			divideForm.Opacity = opacity;
		}
		#endregion

		#region 履歴
		/// <summary>
		/// Records what is shown (page, zoom, style) after an operation; what could be redone is
		/// dropped.
		/// </summary>
		private void PostOperation()
		{
			if (historyList == null || historyRestoring || !fShowState)
			{
				return;
			}
			HistoryItem item = new HistoryItem();
			item.Page = ViewBox.PageIndex;
			item.Zoom = zoomFactor;
			item.Mode = fViewMode;
			if (historyList.Count != 0)
			{
				HistoryItem last = (HistoryItem)historyList[historyPtr];
				if (last.Page == item.Page && last.Zoom == item.Zoom && last.Mode == item.Mode)
				{
					return;
				}
				historyList.RemoveRange(historyPtr + 1, historyList.Count - historyPtr - 1);
			}
			historyList.Add(item);
			historyPtr = historyList.Count - 1;
			HistoryButtonEnable();
		}

		private void HistoryButtonEnable()
		{
			prevButton.Enabled = historyPtr > 0;
			nextButton.Enabled = historyPtr < historyList.Count - 1;
		}

		private void prevButton_Click(object sender, EventArgs e)
		{
			if (historyPtr > 0)
			{
				historyPtr--;
				RestoreHistory((HistoryItem)historyList[historyPtr]);
			}
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			if (historyPtr < historyList.Count - 1)
			{
				historyPtr++;
				RestoreHistory((HistoryItem)historyList[historyPtr]);
			}
		}

		private void RestoreHistory(HistoryItem item)
		{
			historyRestoring = true;
			if (item.Mode != fViewMode)
			{
				ChangeViewStyle(item.Mode);
				DivideStyleChange();
				if (fSkinUsed)
				{
					PageStyleButtonSkinChange(item.Mode);
				}
			}
			fCurrentIndex = item.Page;
			DrawBookPage();
			SetZoomByValue(item.Zoom);
			historyRestoring = false;
			HistoryButtonEnable();
			GetViewerFocus();
		}
		#endregion

		#region 自動めくり
		private void autoButton_Click(object sender, EventArgs e)
		{
			AutoViewExec();
			GetViewerFocus();
		}

		/// <summary>
		/// Starts or stops turning the pages every AutoPageTime; the button stays pushed while it
		/// runs.
		/// </summary>
		private void AutoViewExec()
		{
			autoViewTimer.Enabled = !autoViewTimer.Enabled;
			autoButton.Status = autoViewTimer.Enabled ? ImageButton.ButtonImages.Pushed : ImageButton.ButtonImages.Normal;
		}

		/// <summary>
		/// Turns forward; at the end it starts again from the cover when the reader loops, else
		/// it stops.
		/// </summary>
		private void autoViewTimer_Tick(object sender, EventArgs e)
		{
			if (IsWideMode() ? DivideUp() : PageUpControl())
			{
				return;
			}
			if (readerEnvServer.AutoPageLoop)
			{
				PageToTop();
			}
			else
			{
				AutoViewExec();
			}
		}
		#endregion

		#region ツールモード
		/// <summary>
		/// F5: shows or hides the page grid over the work panel.
		/// </summary>
		private void ShowGrid()
		{
			if (gridForm == null)
			{
				gridForm = new R3GridForm(bookServer);
				gridForm.Owner = this;
				gridForm.PageSelected += new R3GridForm.PageSelectedEventHandler(gridForm_PageSelected);
			}
			gridMode = !gridMode;
			if (gridMode)
			{
				GridResize();
				gridForm.SelectedIndex = ViewBox.PageIndex;
				gridForm.Show();
			}
			else
			{
				gridForm.Hide();
			}
			GetViewerFocus();
		}

		private void gridForm_PageSelected(object sender, int pageIndex)
		{
			gridMode = false;
			gridForm.Hide();
			JumpTo(pageIndex);
		}

		/// <summary>
		/// Ctrl+arrow moves the grid's selection; Shift+arrow moves it and opens the page.
		/// </summary>
		private void GridMove(R3GridForm.MoveType type, bool shift)
		{
			if (gridForm == null || !gridMode)
			{
				return;
			}
			gridForm.MoveSelection(type);
			if (shift)
			{
				gridForm.OpenSelected();
			}
		}

		private void GridResize()
		{
			if (gridForm != null)
			{
				gridForm.Bounds = WorkPanel.RectangleToScreen(WorkPanel.ClientRectangle);
			}
		}

		private void GridClose()
		{
			if (gridForm != null)
			{
				gridForm.Close();
			}
			gridMode = false;
		}

		/// <summary>
		/// F2: the pages in view as bitmaps beside the book file (&lt;name&gt;_&lt;page&gt;.bmp).
		/// </summary>
		private void BitMapExport()
		{
			string name = Path.Combine(Path.GetDirectoryName(fBookFileName), Path.GetFileNameWithoutExtension(fBookFileName));
			bookServer.ExportImage(ViewBox.PageIndex, name + "_" + (ViewBox.PageIndex + 1).ToString("0000") + ".bmp");
			if (ViewBoxNext.Visible)
			{
				bookServer.ExportImage(ViewBoxNext.PageIndex, name + "_" + (ViewBoxNext.PageIndex + 1).ToString("0000") + ".bmp");
			}
		}

		/// <summary>
		/// A download is under way while the download window is fetching its queue.
		/// </summary>
		private bool IsDownloading()
		{
			return DM.DownloadForm.Instance != null && DM.DownloadForm.Instance.State == DM.DownloadManagerState.Active;
		}
		#endregion
	}
}
