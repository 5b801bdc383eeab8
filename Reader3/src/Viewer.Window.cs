using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// ビューワー: マウス、ピッカー、全画面のツールバー、ウインドウ、ツールバーのコマンド
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		#region マウス
		/// <summary>
		/// The left button starts dragging the page; the right one opens the book menu.
		/// </summary>
		private void ViewBox_MouseDown(object sender, MouseEventArgs e)
		{
			GetViewerFocus();
			if (e.Button == MouseButtons.Left)
			{
				mouseDownFlag = true;
				mouseOffset = e.Location;
				fDragScreen = ScreenType.Main;
			}
			else if (e.Button == MouseButtons.Right)
			{
				contextMenuBook.Show((Control)sender, e.Location);
			}
		}

		private void ViewBoxNext_MouseDown(object sender, MouseEventArgs e)
		{
			ViewBox_MouseDown(sender, e);
			if (e.Button == MouseButtons.Left)
			{
				fDragScreen = ScreenType.Sub;
			}
		}

		/// <summary>
		/// Drags the page (or the spread) while the left button is held; also called by the
		/// picker with the viewer as sender.
		/// </summary>
		private void ViewBox_MouseMove(object sender, MouseEventArgs e)
		{
			if (Form.ActiveForm == this && !ViewBox.Focused && !pageInputBox.Visible)
			{
				ViewBox.Focus();
			}
			if (MouseButtons != MouseButtons.Left)
			{
				mouseDownFlag = false;
			}
			CommandPanelVisible();
			if (mouseDownFlag)
			{
				WorkPanel.BeginUpdate();
				ViewBox.BeginUpdate();
				ViewBoxNext.BeginUpdate();
				if (fViewMode == BookViewStyles.Dual)
				{
					DualImageMove(e.X, e.Y);
				}
				else
				{
					SingleImageMove(e.X, e.Y);
				}
				imageMovedFlag = true;
				ViewBox.EndUpdate();
				ViewBoxNext.EndUpdate();
				ViewBox.Update();
				ViewBoxNext.Update();
				WorkPanel.EndUpdate();
				WorkPanel.Refresh();
				RedrawBookmarkTag();
			}
			if (pickerMode && !pickerScreen.IsMouseDown())
			{
				WorkPanel_MouseMove(this, e);
			}
			lastMousePosition = WorkPanel.PointToClient(Control.MousePosition);
		}

		private void WorkPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				contextMenuBook.Show((Control)sender, e.Location);
				return;
			}
			GetViewerFocus();
		}

		private void WorkPanel_MouseMove(object sender, MouseEventArgs e)
		{
			CommandPanelVisible();
			if (pickerMode)
			{
				pickerScreen_PickMove(sender, e);
			}
		}

		private void WorkPanel_MouseEnter(object sender, EventArgs e)
		{
			if (Form.ActiveForm == this)
			{
				GetViewerFocus();
			}
		}

		private void WorkPanel_MouseLeave(object sender, EventArgs e)
		{
			if (pickerMode && !IsPickInWorkPanel())
			{
				pickerScreen.Visible = false;
			}
		}

		private void Viewer_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				contextMenuToolBar.Show(this, e.Location);
			}
		}

		private void Viewer_KeyUp(object sender, KeyEventArgs e)
		{
			reqPickFromKey = false;
		}
		#endregion

		#region ピッカー
		private bool IsPickInWorkPanel()
		{
			return WorkPanel.ClientRectangle.Contains(WorkPanel.PointToClient(Control.MousePosition));
		}

		/// <summary>
		/// While the picker is on: it goes when the pointer has left the work panel.
		/// </summary>
		private void watchTimer_Tick(object sender, EventArgs e)
		{
			if (!pickerMode)
			{
				watchTimer.Enabled = false;
				return;
			}
			if (pickerScreen.Visible && !IsPickInWorkPanel())
			{
				pickerScreen.Visible = false;
			}
		}

		private void pickerScreen_VisibleOff(object sender, EventArgs e)
		{
			ResetPickMode();
			GetViewerFocus();
		}

		private void pickerScreen_VisibleOn(object sender, EventArgs e)
		{
			pickerScreen.BringToFront();
		}

		private void pickerScreen_VisibleChanged(object sender, EventArgs e)
		{
			pickerButton.Refresh();
		}

		private void pickerScreen_ScreenSizeChanged(object sender, EventArgs e)
		{
			readerEnvServer.UserPickerSize = pickerScreen.GetFrameSize();
		}

		private void pickerScreen_MenuEnd(object sender, EventArgs e)
		{
			GetViewerFocus();
		}

		private void pickerScreen_MappingError(object sender, EventArgs e)
		{
			MappingPickerImage();
		}
		#endregion

		#region 全画面のツールバー
		/// <summary>
		/// Full screen: the shown groups in a row under the bar at the top, whose window buttons
		/// appear.
		/// </summary>
		private void SetPopUpCommandLocation()
		{
			int x = 0;
			int[] order = { 2, 3, 1 };
			foreach (int i in order)
			{
				ImagePanel panel = toolBarPanels[i];
				if (!toolBarVisible[i]) continue;
				if (panel == moveGroupPanel)
				{
					panel.Width = Math.Max(100, Math.Min(576, WorkPanel.Width - x - historyGroupPanel.Width));
				}
				panel.Location = new Point(x, imagePanelDummy.Height);
				x += panel.Width;
			}
			closeButtonSub.Visible = true;
			winSizeButtonSub.Visible = true;
			minButtonSub.Visible = true;
		}

		/// <summary>
		/// Full screen: the bar and the groups come out while the pointer is at the top edge and
		/// go when it leaves them.
		/// </summary>
		private void CommandPanelVisible()
		{
			if (!maximumStateFlag)
			{
				return;
			}
			int y = PointToClient(Control.MousePosition).Y;
			if (y < imagePanelDummy.Height)
			{
				if (!imagePanelDummy.Visible)
				{
					DummyPanel(true);
					for (int i = 0; i < 4; i++)
					{
						if (toolBarVisible[i] && contextMenuToolBar.MenuItems[i].Visible)
						{
							toolBarPanels[i].Visible = true;
							toolBarPanels[i].BringToFront();
						}
					}
				}
			}
			else if (imagePanelDummy.Visible && y > imagePanelDummy.Height * 2 + 8)
			{
				imagePanelDummy.Visible = false;
				for (int i = 0; i < 4; i++)
				{
					toolBarPanels[i].Visible = false;
				}
			}
		}

		/// <summary>
		/// After the window is restored: the history group beside the shop button, the move group
		/// as wide as the window.
		/// </summary>
		private void RelocationGroupPanel()
		{
			historyGroupPanel.Left = imageButtonShop.Left - historyGroupPanel.Width;
			int wOffset = ( roleObj.IsVista() ) ? 24 : 16;
			moveGroupPanel.Width = WorkPanel.Width - moveGroupPanel.Left + wOffset;
		}

		private void chapterGroupPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				contextMenuToolBar.Show((Control)sender, e.Location);
			}
		}

		private void chapterGroupPanel_MouseUp(object sender, MouseEventArgs e)
		{
			GetViewerFocus();
		}

		private void chapterGroupPanel_MouseMove(object sender, MouseEventArgs e)
		{
			CommandPanelVisible();
		}

		private void chapterGroupPanel_MouseLeave(object sender, EventArgs e)
		{
			CommandPanelVisible();
		}

		private void chapterGroupPanel_MouseEnter(object sender, EventArgs e)
		{
			CommandPanelVisible();
		}

		private void moveGroupPanel_Click(object sender, EventArgs e)
		{
			GetViewerFocus();
		}
		#endregion

		#region ウインドウ
		private void Viewer_Move(object sender, EventArgs e)
		{
			if (fShowState && WindowState == FormWindowState.Normal && !maximumStateFlag)
			{
				normalLocation = Location;
			}
			if (zoomDrop != null)
			{
				zoomDrop.Hide();
			}
		}

		private void Viewer_UserMoved(object sender, EventArgs e)
		{
			waitTimer.Enabled = false;
			divideForm.Hide();
			GridResize();
		}

		private void Viewer_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// Books dropped on the window open in their own viewers.
		/// </summary>
		private void Viewer_DragDrop(object sender, DragEventArgs e)
		{
			string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (files == null) return;
			foreach (string file in files)
			{
				CreateViewer(file);
			}
		}
		#endregion

		#region ツールバーのコマンド
		private void BookShelfButton_Click(object sender, EventArgs e)
		{
			// The open shelf comes to the front; one closed since this viewer opened is made anew.
			BookShelf.ActivateBookShelf();
		}

		/// <summary>
		/// The reader has no settings window of its own here: the button reads the profile again
		/// and the viewer follows it.
		/// </summary>
		private void envButton_Click(object sender, EventArgs e)
		{
			reqEnvironment = true;
		}

		private void infoButton_Click(object sender, EventArgs e)
		{
			reqShowBookInfo = true;
		}

		/// <summary>
		/// The help page, system\help\index.html beside the program, in the machine's browser.
		/// </summary>
		private void helpButton_Click(object sender, EventArgs e)
		{
			string app = UserPreference.GetInstance().m_ApplicationPath;
			OpenBrowser(Path.Combine(Path.Combine(Path.Combine(app, "system"), "help"), HELP_FILE));
		}

		/// <summary>
		/// The page the book links back to, else the reader's shop.
		/// </summary>
		private void imageButtonShop_Click(object sender, EventArgs e)
		{
			string url = (linkBackURL.Length != 0) ? linkBackURL : readerEnvServer.ShopUrl;
			if (url.Length != 0)
			{
				OpenBrowser(url);
			}
		}

		/// <summary>
		/// The machine's own opener for the page: the shell's, else xdg-open.
		/// </summary>
		private void OpenBrowser(string target)
		{
			try
			{
				Process.Start(target);
			}
			catch (Exception)
			{
				try
				{
					Process.Start("xdg-open", "\"" + target + "\"");
				}
				catch (Exception)
				{
				}
			}
		}

		private void SetToolTipByKey()
		{
			viewerToolTip.Active = !viewerToolTip.Active;
			readerEnvServer.ToolTip = viewerToolTip.Active;
		}

		private void jumpButton_Click(object sender, EventArgs e)
		{
			JumpTocPage();
		}
		#endregion
	}
}
