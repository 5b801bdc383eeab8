/*
 * Lets the user drag oversized page images around inside WorkPanel, and turns on, sets up and
 * positions the picker overlay over the shown pages. Each drag routine subtracts the grab point
 * stored in mouseOffset from the mouse position to get a displacement, then clamps the new
 * Top/Left so the image edges never open blank space inside the panel. For two-page layouts,
 * bookOpenType picks which box is the right page (ViewBox when it is 0), and pnlCenter is kept
 * stretched across the gap between the pages. Picker mode is recorded by whether
 * pickerButton.TagText is empty, and SetPickerModeBool spreads the flag to every control.
 * pickerScreen_PickMove hit-tests the cursor and turns it into a spread-wide image coordinate for
 * the picker.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using jallelix;

namespace Reader3
{
	/// <summary>
	/// ビューワー
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		/// <summary>
		/// Mouse-move handler for the second page box: it keeps keyboard focus on the viewer,
		/// performs the drag while the left button is held, and hands moves to the picker logic.
		/// </summary>
		private void ViewBoxNext_MouseMove(object sender, MouseEventArgs e)
		{
			// Focus is only taken while this form is active and the page number box is hidden, so
			// typing in that box is not interrupted.
			if (Form.ActiveForm == this && !ViewBox.Focused && !pageInputBox.Visible)
			{
				ViewBox.Focus();
			}
			// Clears the drag flag whenever the left button is no longer down, so a release the
			// handlers never saw cannot leave the image stuck to the cursor.
			if (MouseButtons != MouseButtons.Left)
			{
				mouseDownFlag = false;
			}
			CommandPanelVisible();

			// The move is bracketed by BeginUpdate/EndUpdate on the panel and both boxes, then the
			// boxes are painted with Update and the panel with Refresh, and only then is the
			// bookmark tag redrawn over the new positions.
			if (mouseDownFlag)
			{
				WorkPanel.BeginUpdate();
				ViewBox.BeginUpdate();
				ViewBoxNext.BeginUpdate();
				SubScrnImageMove(e.X, e.Y);
				ViewBox.EndUpdate();
				ViewBoxNext.EndUpdate();
				ViewBox.Update();
				ViewBoxNext.Update();
				WorkPanel.EndUpdate();
				WorkPanel.Refresh();
				RedrawBookmarkTag();
			}
			// While the picker window itself is not being dragged, the move is passed to the panel
			// handler so the picker can follow the cursor.
			if (pickerMode && !pickerScreen.IsMouseDown())
			{
				WorkPanel_MouseMove(this, e);
			}
		}

		/// <summary>
		/// Stretches pnlCenter across the gap between the left and right pages; it only acts when
		/// the second box is shown and the center panel is in use, and a zero base margin shrinks
		/// it to an empty rectangle.
		/// </summary>
		private void CenterPanelMove()
		{
			if (this.ViewBoxNext.Visible && CenterPanelUse)
			{
				if (CenterMarginBase == 0)
				{
					pnlCenter.SetBounds(0, 0, 0, 0);
				}
				else
				{
					R3PictureBox rightview = this.bookOpenType == 0 ? ViewBox : ViewBoxNext;
					R3PictureBox leftview = this.bookOpenType == 0 ? ViewBoxNext : ViewBox;

					// Example: left box at 0 with width 500 and right box at 520 gives X=499,
					// width 21 (or 23 when zoomed), so the panel overlaps the left page by one
					// pixel and, when zoomed, also covers the one-pixel overlap of the right page.
					int adj = rightview.ZoomFactor > 1.0 ? 3 : 1;
					this.pnlCenter.SetBounds(leftview.Left + leftview.Width - 1, leftview.Top, rightview.Left - (leftview.Left + leftview.Width) + adj, leftview.Height);
					this.pnlCenter.BringToFront();
				}
			}
		}

		/// <summary>
		/// When the center panel is not in use it stays hidden, whatever value is passed.
		/// </summary>
		private void CenterPanelVisibleControl(bool view)
		{
			if (this.CenterPanelUse)
			{
				this.pnlCenter.Visible = view;
			}
			else
			{
				this.pnlCenter.Visible = false;
			}
		}

		/// <summary>
		/// 間隔の拡大処置
		/// </summary>
		/// <param name="zoomfactor">拡大指数。</param>
		private void CenterPanelZoom(double zoomfactor)
		{
			if (this.CenterPanelUse)
			{
				// 基準の間隔を、倍率に合わせて拡大する
				double work = Convert.ToDouble(CenterMarginBase) * zoomfactor;
				// CenterMargin holds half the scaled gap because the drag code shifts each page by
				// it on its own side. Example: base 20 at zoom 1.5 gives 30, then 15.
				// Convert.ToInt32 rounds halves to even, so 12.5 becomes 12 and then 6.
				CenterMargin = Convert.ToInt32(work)/2;
			}
			else
			{
				CenterMargin = 0;
			}
		}

		/// <summary>
		/// Pans the spread when the drag starts on the second box; workBox is the right page and
		/// nextBox is the left page.
		/// </summary>
		private void SubScrnImageMove(int mousex, int mousey)
		{
			// The mouse position minus the grab point is added to the current position as a
			// displacement.
			int nowX = mousex - mouseOffset.X;
			int nowY = mousey - mouseOffset.Y;
			int work;
			int border;

			R3PictureBox workBox = bookOpenType == 0 ? ViewBox : ViewBoxNext;
			R3PictureBox nextBox = bookOpenType == 0 ? ViewBoxNext : ViewBox;

			if ((workBox.Width + nextBox.Width <= WorkPanel.Width) && (workBox.Height <= WorkPanel.Height))
			{
				// 移動の余地はない
				return;
			}

			if (workBox.Width + nextBox.Width <= WorkPanel.Width)
			{
				// 見開き移動計算
				work = workBox.Top + nowY;

				// Top is clamped to [panel height - image height, 0]. Example: panel 600, image
				// 800 gives a range of -200 to 0, so the image bottom can never rise above the
				// panel bottom.
				if (work >= 0)		// 1 - 0 - (-1)
				{
					work = 0;
				}
				border = WorkPanel.Height - workBox.Height;
				if (work < border)
				{
					work = border;
				}

				workBox.Top = work;
				nextBox.Top = work;

				CenterPanelMove();

				return;
			}
			if (workBox.Height <= WorkPanel.Height)
			{
				// work is the left edge of the spread without the margin. It is kept at or below 0
				// and at or above panel width minus twice the right page width, so the whole
				// spread can scroll past but never leaves a gap at either panel edge.
				work = nextBox.Left + nowX + CenterMargin;
				if (work > 0)
				{
					work = 0;
				}
				border = WorkPanel.Width - workBox.Width * 2;
				if (work <= border)
				{
					work = border;
				}
				nextBox.Left = work - CenterMargin;
				// When zoomed, the right page is moved one pixel left to overlap the left page and
				// avoid a visible seam.
				if (workBox.ZoomFactor > 1)
				{
					workBox.Left = work + nextBox.Width - 1 + CenterMargin;		// 隙間よけ
				}
				else
				{
					workBox.Left = work + nextBox.Width + CenterMargin;
				}
				CenterPanelMove();
				// Bringing the right page to the front makes its overlapping pixel cover the left
				// page.
				workBox.BringToFront();
				return;
			}

			if ((workBox.Width + nextBox.Width > WorkPanel.Width) && (workBox.Height > WorkPanel.Height))
			{
				// Vを優先して
				work = workBox.Top + nowY;
				if (work >= 0)		// 1 - 0 - (-1)
				{
					work = 0;
				}
				border = WorkPanel.Height - workBox.Height;
				if (work < border)
				{
					work = border;
				}

				// workLeft is the right page's left edge. Example: width 800, panel 1000,
				// CenterMargin 10 keeps workLeft in [200, 800], so nextBox.Left ranges from -610
				// to -10 and workBox.Left from 210 to 810.
				int workLeft = workBox.Left + nowX - CenterMargin;
				if ((workLeft - workBox.Width) > 0)
				{
					workLeft = workBox.Width;
				}

				border = WorkPanel.Width - workBox.Width;
				if (workLeft < border)
				{
					workLeft = border;
				}
				nextBox.Location = new Point(workLeft - workBox.Width - CenterMargin, work);
				if (workBox.ZoomFactor > 1)
				{
					workBox.Location = new Point(workLeft - 1 + CenterMargin, work);
				}
				else
				{
					workBox.Location = new Point(workLeft + CenterMargin, work);
				}
				CenterPanelMove();
				workBox.BringToFront();
			}
		}

		/// <summary>
		/// 見開き二枚画像移動ルーチン
		/// </summary>
		/// <param name="mousex">マウスのX座標</param>
		/// <param name="mousey">マウスのY座標</param>
		private void DualImageMove(int mousex, int mousey)
		{
			// Load An Subscreen
			int nowX = mousex - mouseOffset.X;
			int nowY = mousey - mouseOffset.Y;
			int work;
			int border;
			// Before the generic spread logic, the first page and an odd final page are sent to
			// the single-page routines, because only ViewBox carries an image there.
			R3PictureBox workBox = bookOpenType == 0 ? ViewBox : ViewBoxNext;
			R3PictureBox nextBox = bookOpenType == 0 ? ViewBoxNext : ViewBox;

			// 初回がシングルビューなら
			if (workBox.PageIndex == 0)
			{
				FirstPageImageMove(mousex, mousey);
				return;
			}
			// 2の割り切れた数+1が最終なら（奇数配置きのシングル
			if ((workBox.PageIndex == (pageMaxCount - 1)) && IsOddNumber(workBox.PageIndex))
			{
				LastPageImageMove(mousex, mousey);
				return;
			}

			if ((workBox.Width + nextBox.Width <= WorkPanel.Width) && (workBox.Height <= WorkPanel.Height))
			{
				// 移動の余地はない
				return;
			}

			if (workBox.Width + nextBox.Width <= WorkPanel.Width)
			{
				// 見開き移動計算
				work = workBox.Top + nowY;

				if (work >= 0)		// 1 - 0 - (-1)
				{
					work = 0;
				}
				border = WorkPanel.Height - workBox.Height;
				if (work < border)
				{
					work = border;
				}

				workBox.Top = work;
				nextBox.Top = work;

				CenterPanelMove();
				return;
			}
			if (workBox.Height <= WorkPanel.Height)
			{
				// Here work is the right page's left edge without the margin, clamped to [panel
				// width - page width, page width]. When both boxes are the same width, the right
				// page ends at work + CenterMargin.
				work = workBox.Left + nowX - CenterMargin;
				//				1-0-(-1)
				if ((work - workBox.Width) >= 0)
				{
					work = workBox.Width;
				}

				border = WorkPanel.Width - workBox.Width;
				if (work < border)
				{
					work = border;
				}
				// The left page is placed one page width plus the margin before work, so the two
				// pages stay side by side with a gap of twice CenterMargin.
				nextBox.Left = work - workBox.Width - CenterMargin;
				if (workBox.ZoomFactor > 1)
				{
					workBox.Left = work - workBox.Width + nextBox.Width - 1 + CenterMargin;
				}
				else
				{
					workBox.Left = work - workBox.Width + nextBox.Width + CenterMargin;
				}
				CenterPanelMove();
				workBox.BringToFront();
				return;
			}

			if ((workBox.Width + nextBox.Width > WorkPanel.Width) && (workBox.Height > WorkPanel.Height))
			{
				// Vを優先して
				work = workBox.Top + nowY;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - workBox.Height;
				if (work < border)
				{
					work = border;
				}

				workBox.Top = work;
				nextBox.Top = work;

				// Uses the same horizontal clamp as the height-fits branch, after both Tops have
				// been set to the shared vertical value.
				work = workBox.Left + nowX - CenterMargin;
				//				1-0-(-1)
				if ((work - workBox.Width) >= 0)
				{
					work = workBox.Width;
				}

				border = WorkPanel.Width - workBox.Width;
				if (work < border)
				{
					work = border;
				}
				nextBox.Left = work - workBox.Width - CenterMargin;
				if (workBox.ZoomFactor > 1)
				{
					workBox.Left = work - workBox.Width + nextBox.Width - 1 + CenterMargin;
				}
				else
				{
					workBox.Left = work - workBox.Width + nextBox.Width + CenterMargin;
				}
				CenterPanelMove();
				workBox.BringToFront();
				return;
			}
		}

		/// <summary>
		/// 最初のページの場合
		/// </summary>
		/// <param name="mousex">マウスのX座標</param>
		/// <param name="mousey">マウスのY座標</param>
		private void FirstPageImageMove(int mousex, int mousey)
		{
			// Load An Subscreen
			int nowX = mousex - mouseOffset.X;
			// Only ViewBox moves. The fit test doubles its width because the lone first page
			// occupies half of a spread-sized area.
			int nowY = mousey - mouseOffset.Y;
			int work;
			int border;

			// 単ページ表示できっちり収まっているなら移動しない
			if ((ViewBox.Width * 2 <= WorkPanel.Width) && (ViewBox.Height <= WorkPanel.Height))
			{
				// 移動の余地はない
				return;
			}

			if (ViewBox.Width * 2 <= WorkPanel.Width)
			{
				// 見開き移動計算
				work = ViewBox.Top + nowY;

				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Top = work;
				return;
			}
			if (ViewBox.Height <= WorkPanel.Height)
			{
				// With bookOpenType 0, Left ranges over [panel/2 - width - CenterMargin,
				// -CenterMargin]. Example: panel 1000, width 700, margin 10 gives -210 to -10.
				if (bookOpenType == 0)
				{
					// 見開き移動計算
					work = ViewBox.Left + nowX + CenterMargin;
					//				1-0-(-1)
					if (work >= 0)
					{
						work = 0;
					}
					border = WorkPanel.Width / 2 - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}

					ViewBox.Left = work - CenterMargin;
				}
				else
				{
					// 見開き移動計算
					work = ViewBox.Left + nowX - CenterMargin;

					//				1-0-(-1)
					if ((work - ViewBox.Width) >= 0)
					{
						work = ViewBox.Width;
					}

					// In the other orientation, work is clamped to [panel width - width, width],
					// and Left is that value plus CenterMargin.
					border = WorkPanel.Width - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}

					ViewBox.Left = work + CenterMargin;
				}
				return;
			}

			if (ViewBox.Width * 2 > WorkPanel.Width && ViewBox.Height > WorkPanel.Height)
			{
				// Vを優先して
				work = ViewBox.Top + nowY;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Top = work;

				if (bookOpenType == 0)
				{
					// 見開き移動計算
					work = ViewBox.Left + nowX + CenterMargin;
					//				1-0-(-1)
					if (work >= 0)
					{
						work = 0;
					}
					border = WorkPanel.Width / 2 - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}

					ViewBox.Left = work - CenterMargin;
				}
				else
				{
					work = ViewBox.Left + nowX - CenterMargin;
					//				1-0-(-1)
					if ((work - ViewBox.Width) >= 0)
					{
						work = ViewBox.Width;
					}

					border = WorkPanel.Width - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}
					ViewBox.Left = work + CenterMargin;
				}
			}
		}

		/// <summary>
		/// 最後のページの場合
		/// </summary>
		/// <param name="mousex">マウスのX座標</param>
		/// <param name="mousey">マウスのY座標</param>
		private void LastPageImageMove(int mousex, int mousey)
		{
			// Load An Subscreen
			int nowX = mousex - mouseOffset.X;
			// Pans the last page when it is shown alone; several branches also reposition
			// ViewBoxNext so the pair stays consistent.
			int nowY = mousey - mouseOffset.Y;
			int work;
			int border;

			// 単ページ表示できっちり収まっているなら移動しない
			if ((ViewBox.Width * 2 <= WorkPanel.Width) && (ViewBox.Height <= WorkPanel.Height))
			{
				// 移動の余地はない
				return;
			}

			if (ViewBox.Width * 2 <= WorkPanel.Width)
			{
				// 見開き移動計算
				work = ViewBox.Top + nowY;

				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Top = work;
				// Both boxes share the clamped Top, unlike the first-page routine, which moves
				// ViewBox only.
				ViewBoxNext.Top = work;

				return;
			}
			if (this.ViewBox.Height <= WorkPanel.Height)
			{
				if (bookOpenType == 0)
				{
					// 見開き移動計算
					work = ViewBox.Left + nowX - CenterMargin;
					//				1-0-(-1)
					if ((work - ViewBox.Width / 2) > 0)
					{
						work = ViewBox.Width / 2;
					}

					// The lower bound is checked with <=, so a value exactly on the border is
					// reassigned the same value and nothing changes.
					border = WorkPanel.Width - ViewBox.Width;
					if (work <= border)
					{
						work = border;
					}

					// ViewBoxNext is placed one ViewBox width to the left of work, and ViewBox
					// follows it after its width plus the margin.
					ViewBoxNext.Left = work - ViewBox.Width;
					ViewBox.Left = ViewBoxNext.Left + ViewBoxNext.Width + CenterMargin;
				}
				else
				{
					work = ViewBox.Left + nowX + CenterMargin;
					//				1-0-(-1)
					if (work >= 0)
					{
						work = 0;
					}
					border = WorkPanel.Width / 2 - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}
					ViewBox.Left = work - CenterMargin;
				}
				return;
			}

			if (ViewBox.Width * 2 > WorkPanel.Width && ViewBox.Height > WorkPanel.Height)
			{
				// Vを優先して
				work = ViewBox.Top + nowY;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}
				ViewBox.Top = work;

				if (bookOpenType == 0)
				{
					// In this branch the upper cap is half the panel width, not half the page
					// width as in the height-fits branch.
					work = ViewBox.Left + nowX - CenterMargin;
					//				1-0-(-1)
					if ((work - WorkPanel.Width / 2) > 0)
					{
						work = WorkPanel.Width / 2;
					}

					border = WorkPanel.Width - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}

					// The gap is added after clamping, so the final Left can lie up to
					// CenterMargin past the clamped range.
					work += CenterMargin;
				}
				else
				{
					// Mirrors the first page's bookOpenType 0 range: work stays in [panel/2 -
					// width, 0] and the margin is taken off afterwards.
					work = ViewBox.Left + nowX + CenterMargin;
					//				1-0-(-1)
					if (work >= 0)
					{
						work = 0;
					}
					border = WorkPanel.Width / 2 - ViewBox.Width;
					if (work < border)
					{
						work = border;
					}
					work -= CenterMargin;
				}
				ViewBox.Left = work;
			}
		}

		/// <summary>
		/// サブスクリーン単体での画像移動ルーチン
		/// </summary>
		/// <param name="mousex">マウスのX座標</param>
		/// <param name="mousey">マウスのY座標</param>
		private void SingleImageMove(int mousex, int mousey)
		{
			// Load An Subscreen
			int nowX = mousex - mouseOffset.X;
			int nowY = mousey - mouseOffset.Y;

			int work;
			int border;

			// Plain one-page pan: each axis that overflows is clamped to [panel size - image size,
			// 0], and an axis that fits is left alone.
			if (ViewBox.Width <= WorkPanel.Width && ViewBox.Height <= WorkPanel.Height)
			{
				// 移動の余地はない
				return;
			}

			if (ViewBox.Width <= WorkPanel.Width)
			{
				// 見開き移動計算
				work = ViewBox.Top + nowY;

				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Top = work;
				return;
			}

			if (ViewBox.Height <= WorkPanel.Height)
			{
				// 見開き移動計算
				work = ViewBox.Left + nowX;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				// Example: panel 1000, image 1300 keeps Left between -300 and 0.
				border = WorkPanel.Width - ViewBox.Width;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Left = work;

				return;
			}

			if (ViewBox.Width > WorkPanel.Width && ViewBox.Height > WorkPanel.Height)
			{
				// Vを優先して
				work = ViewBox.Top + nowY;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Height - ViewBox.Height;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Top = work;

				work = ViewBox.Left + nowX;
				//				1-0-(-1)
				if (work >= 0)
				{
					work = 0;
				}
				border = WorkPanel.Width - ViewBox.Width;
				if (work < border)
				{
					work = border;
				}

				ViewBox.Left = work;
			}
		}

		private void ViewBox_MouseUp(object sender, MouseEventArgs e)
		{
			// Ends the drag. In picker mode the picker overlay is put back in front of the page
			// boxes.
			mouseDownFlag = false;
			if (pickerMode)
			{
				pickerScreen.BringToFront();
			}
		}

		private void ViewBoxNext_MouseUp(object sender, MouseEventArgs e)
		{
			mouseDownFlag = false;
			if (pickerMode)
			{
				pickerScreen.BringToFront();
			}
		}

		//--------

		private void markerPanelListAfter_MouseMove(object sender, MouseEventArgs e)
		{
			CommandPanelVisible();
		}

		private void pickerButton_Click(object sender, EventArgs e)
		{
			// ピッカーのオン/オフ
			if (pickerButton.TagText.Length == 0)
			{
				// A non-empty TagText is what marks picker mode as on; the else branch and
				// PickerExec both test it.
				pickerButton.TagText = "pushed";
				// The frame size is restored from the saved user setting, and watchTimer is
				// started while the picker is active.
				pickerScreen.SetFrameSize((ImagePicker.FrameSize)this.readerEnvServer.UserPickerSize);
				watchTimer.Enabled = true;
				pickerScreen.Hide();
				// When the picker is started from a key, it is sent behind the other controls
				// instead of being brought in front of them.
				if (reqPickFromKey)
				{
					pickerScreen.SendToBack();
				}
				else
				{
					pickerScreen.BringToFront();
				}

				// The images are mapped before the layout flags are set, so the picker holds the
				// current pages even if none were loaded while the mode was off.
				MappingPickerImage();		// モードオフの時に画像が入っておらず、ピッカー不良起こすの対策

				bool useSub = false;
				bool rotate = false;
				
				// Dual uses the second image only when the second box is shown, Left and Right
				// turn on rotation, and every other style uses neither.
				switch (fViewMode)
				{
					case BookViewStyles.Dual:
						useSub = ViewBoxNext.Visible;
						rotate = false;
						break;
					case BookViewStyles.Left:
					case BookViewStyles.Right:
						rotate = true;
						break;
					case BookViewStyles.Wide3:
					case BookViewStyles.Wide2:
						break;
				}

				// The picker magnifies 1.5 times the view zoom, with 1.5 as the floor. Example:
				// view zoom 2 gives 3, and view zoom 0.8 gives 1.5.
				if (ViewBox.ZoomFactor > 1)
				{
					pickerScreen.PickUpZoomFactor = ViewBox.ZoomFactor * 1.5;
				}
				else
				{
					pickerScreen.PickUpZoomFactor = 1.5;
				}
				pickerScreen.UseSubScreen = useSub;
				pickerScreen.Rotate = rotate;
				pickerScreen.CenterMarginEnabled = this.envServer.CenterMarginEnabled;
				pickerScreen.CenterMarginBase = this.envServer.CenterMarginValue;

				pickerScreen.UpdateZoom();
				pickerScreen.SetHandCursor(fViewMode);
				SetPickerModeBool(true);
				RedrawToolTip(pickerButton, mesServer.GetMessage("sysMes-20"));
			}
			else
			{
				// Turning off hides the picker, clears the marker and releases the mapped images.
				pickerScreen.Visible = false;
				pickerButton.TagText = "";
				pickerScreen.MappingImageData(null, null);
				SetPickerModeBool(false);
				RedrawToolTip(pickerButton, mesServer.GetMessage("ttvw-Picker"));

			}

			// On both paths the current frame size is written back only when it differs from the
			// stored setting, which keeps any resize made while the picker was open.
			int NewSize = pickerScreen.GetFrameSize();
			if (readerEnvServer.UserPickerSize != NewSize)
			{
				readerEnvServer.UserPickerSize = NewSize;
			}
			
			this.GetViewerFocus();
		}

		private void SetPickerModeBool(bool sw)
		{
			// Every control that reacts to the picker gets the same flag. The bookmark tag shows a
			// cross cursor in picker mode and ViewBox's bookmark cursor otherwise.
			pickerMode = sw;

			WorkPanel.PickerMode = sw;
			ViewBox.PickerMode = sw;
			ViewBoxNext.PickerMode = sw;
			markerPanelList.PickerMode = sw;
			markerPanelListAfter.PickerMode = sw;
			if (sw)
			{
				bookmarkTag.Cursor = Cursors.Cross;
			}
			else
			{
				bookmarkTag.Cursor = ViewBox.BookmarkCursor;
			}
		}

		// 倍率変更時にピッカー倍率を修正する

		private void RezoomPickerScreen()
		{
			// Uses the same rule as pickerButton_Click: 1.5 times the view zoom, and never below
			// 1.5.
			if (ViewBox.ZoomFactor > 1)
			{
				pickerScreen.PickUpZoomFactor = ViewBox.ZoomFactor * 1.5;
			}
			else
			{
				pickerScreen.PickUpZoomFactor = 1.5;
			}
		}

		/// <summary>
		/// ピックモード終了ルーチン
		/// </summary>
		private void ResetPickMode()
		{
			// Turns picker mode off without going through the button handler: it clears the
			// marker, resets the tooltip and saves a changed frame size.
			pickerButton.TagText = "";
			SetPickerModeBool(false);
			pickerButton.Refresh();
			pickerScreen.Visible = false;

			int NewSize = pickerScreen.GetFrameSize();
			if (readerEnvServer.UserPickerSize != NewSize)
			{
				readerEnvServer.UserPickerSize = NewSize;
			}

			viewerToolTip.SetToolTip(pickerButton, mesServer.GetMessage("ttvw-Picker"));
		}

		private void MappingPickerImage()
		{
			pickerScreen.ImageSize = this.imageSize;
			pickerScreen.ImageSizeSub = this.imageSizeNext;
			if (fViewMode == BookViewStyles.Dual)
			{
				pickerScreen.UseSubScreen = ViewBoxNext.Visible;
			}
			// The mapping is cleared first, then both boxes' current images are passed, including
			// ViewBoxNext's image even when that box is hidden.
			pickerScreen.MappingImageData(null, null);
			pickerScreen.MappingImageData(ViewBox.Image, ViewBoxNext.Image);
		}

		private void ClearPickerImage()
		{
			pickerScreen.MappingImageData(null, null);
		}

		/// <summary>
		/// Keyからのピック起動
		/// </summary>
		private void PickerExec()
		{
			if (pickerButton.TagText.Length == 0)
			{
				// Sets reqPickFromKey so the picker does not jump to the front, switches it on,
				// then calls PickMove once so it appears at the current cursor without waiting for
				// a mouse move.
				reqPickFromKey = true;
				this.pickerButton_Click(this, new EventArgs());
				// The event arguments are placeholders, because PickMove reads
				// Control.MousePosition and ignores them.
				this.pickerScreen_PickMove(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
			}
			else
			{
				this.pickerButton_Click(this, new EventArgs());
			}
		}

		private void pickerScreen_PickMove(object sender, MouseEventArgs e)
		{
			
			// The screen cursor is turned into client coordinates for the panel, both boxes and
			// the center panel; the hit tests below use these points.
			Point WorkPanelLocal = WorkPanel.PointToClient(Control.MousePosition);
			Point viewBoxLocal = ViewBox.PointToClient(Control.MousePosition);
			Point viewBoxNextLocal = ViewBoxNext.PointToClient(Control.MousePosition);
			Point centerPanelLocal = this.pnlCenter.PointToClient(Control.MousePosition);
			Point workPoint;
			CommandPanelVisible();

			// With its origin at 0,0, hitRect tests each point against a control's client area
			// once its size is set.
			hitRect.X = 0;
			hitRect.Y = 0;

			// ピッカーを他のViewerWindowより後ろに回して、最上位にする
			//
			// 但し Page upや Page Downキーから入ってきた場合は最上位に来ないようにしておく

			if (!reqPickFromKey)
			{
				pickerScreen.BringToFront();
			}

			// 中央パネルの表示がOnのとき、表示確認範囲を変える

			hitRect.Width = pnlCenter.Width;
			hitRect.Height = pnlCenter.Height;

			// The center gap is tested first, and only while the margin is enabled and nonzero;
			// after that come ViewBox, then ViewBoxNext, and finally the fallback that hides the
			// picker.
			if (this.envServer.CenterMarginEnabled
				&& this.envServer.CenterMarginValue != 0
				&& hitRect.Contains(centerPanelLocal))
			{
				// While the picker frame is being dragged it is hidden, and the motion is replayed
				// as a left-button drag on the main box, but only if the cursor has moved since
				// lastMousePosition.
				if (pickerScreen.IsMouseDown())		// ピッカーをクリックして領域窓を動かしている時
				{
					pickerScreen.Visible = false;

					if (fDragScreen == ScreenType.Main)
					{
						if (!lastMousePosition.Equals(WorkPanelLocal))
						{
							ViewBox_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 1, viewBoxLocal.X, viewBoxLocal.Y, 0));
						}
					}
				}
				else
				{
					if (pickerMode)
					{
						// 検索
						workPoint = ViewBox.ConvertPointToAbsolute(viewBoxLocal);
						// Over the gap, the point is still converted through ViewBox, then shifted
						// into spread coordinates in the same way as a ViewBox hit.
						if (ViewBoxNext.Visible)
						{
							int adjust = this.envServer.CenterMarginEnabled ? this.CenterMarginBase : 0;

							if (bookOpenType == 0)
							{
								// Spread coordinates put the left page at 0 and the right page
								// after the left image width plus half the gap. Example: left
								// width 1000, margin base 40, x 100 on the right page gives 1120.
								workPoint.X += imageSizeNext.Width + adjust/2;
							}
							else
							{
								workPoint.X -= adjust/2;
							}
						}
						// The picker is pointed at the spread coordinate, and both boxes are
						// painted before the picker screen is shown.
						pickerScreen.SetViewLocation(workPoint);
						ViewBox.Update();
						if (ViewBoxNext.Visible)
						{
							ViewBoxNext.Update();
						}
						pickerScreen.ScreenVisible = true;
					}
				}  
			}
			else
			{
				// This is the plain ViewBox hit test, done when the center gap was not hit or is
				// turned off.
				hitRect.Width = ViewBox.Width;
				hitRect.Height = ViewBox.Height;

				if (hitRect.Contains(viewBoxLocal))
				{
					if (pickerScreen.IsMouseDown())		// ピッカーをクリックして領域窓を動かしている時
					{
						pickerScreen.Visible = false;

						if (fDragScreen == ScreenType.Main)
						{
							if (!lastMousePosition.Equals(WorkPanelLocal))
							{
								ViewBox_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 1, viewBoxLocal.X, viewBoxLocal.Y, 0));
							}
						}
					}
					else
					{
						if (pickerMode)
						{
							// 検索

							int adjust = this.envServer.CenterMarginEnabled ? this.CenterMarginBase : 0;
							workPoint = ViewBox.ConvertPointToAbsolute(viewBoxLocal);
							if (ViewBoxNext.Visible)
							{
								if (bookOpenType == 0)
								{
									workPoint.X += imageSizeNext.Width + adjust/2;
								}
								else
								{
									workPoint.X -= adjust/2;
								}
							}
							pickerScreen.SetViewLocation(workPoint);
							ViewBox.Update();
							if (ViewBoxNext.Visible)
							{
								ViewBoxNext.Update();
							}
							pickerScreen.ScreenVisible = true;
						}
					}   
				}
				else
				{
					// ViewBoxNext is checked only when the cursor is outside ViewBox.
					hitRect.Width = ViewBoxNext.Width;
					hitRect.Height = ViewBoxNext.Height;

					if (hitRect.Contains(viewBoxNextLocal))
					{
						if (pickerScreen.IsMouseDown())		// ピッカーをクリックして領域窓を動かしている時
						{
							pickerScreen.Visible = false;
							if (fDragScreen == ScreenType.Sub)
							{
								if (!lastMousePosition.Equals(WorkPanelLocal))
								{
									ViewBoxNext_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 1, viewBoxNextLocal.X, viewBoxNextLocal.Y, 0));
								}
							}
							// Returning here skips the fallback, so the picker stays hidden while
							// it is being dragged over the second page.
							return;
						}
						if (pickerMode && ViewBoxNext.Visible)
						{
							// 検索
							int adjust = this.envServer.CenterMarginEnabled ? this.CenterMarginBase : 0;
							// For the second box, the left page gets minus half the gap when
							// bookOpenType is 0, otherwise the existing comment's shift applies.
							workPoint = ViewBoxNext.ConvertPointToAbsolute(viewBoxNextLocal);
							if (bookOpenType == 0)
							{
								workPoint.X -= adjust/2;
							}
							else
							{
								// Half the gap, as in the ViewBox paths: the picker draws this page
								// after the main page and half the gap.
								workPoint.X += imageSize.Width + adjust/2;
							}
							pickerScreen.SetViewLocation(workPoint);
							ViewBox.Update();
							ViewBoxNext.Update();
							pickerScreen.ScreenVisible = true;
							return;
						}
					}

					// The cursor is over no page, or over a second box that is hidden or not in
					// picker mode: the picker image is turned off, and the whole picker is hidden
					// once the cursor is also outside the work panel.
					pickerScreen.ScreenVisible = false;
					ViewBox.Update();
					if (!IsPickInWorkPanel())
					{
						pickerScreen.Visible = false;
					}
				}
			}
		}
	}
}
