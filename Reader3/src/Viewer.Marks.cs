using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// ビューワー: しおり、読了、付箋、翻訳バルーン
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		#region しおり・読了
		/// <summary>
		/// Sets the bookmark on the page in view, or takes it off; on the colophon the button marks
		/// the book read (date and running number) or takes the mark off.
		/// </summary>
		private void sioriButton_Click(object sender, EventArgs e)
		{
			if (IsOkuzuke())
			{
				if (ViewBox.ReadFinishPageIndex < 0)
				{
					SetReadFinish(okuzukePageIndex, DateTime.Now.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo),
						readerEnvServer.RequestReadFinishNumber());
				}
				else
				{
					readerEnvServer.DecrementReadFinishNumber();
					SetReadFinish(-1, "", 0);
				}
				// The shelf open now, which need not be the one this viewer came from.
				if (BookShelf.Instance != null)
				{
					BookShelf.Instance.ChangeFinishState(currentBookID, ViewBox.ReadFinishPageIndex >= 0);
				}
			}
			else
			{
				SetBookmark((ViewBox.BookmarkPageIndex == ViewBox.PageIndex) ? -1 : ViewBox.PageIndex);
			}
			GetViewerFocus();
		}

		private void SetBookmark(int pageIndex)
		{
			ViewBox.BookmarkPageIndex = ViewBoxNext.BookmarkPageIndex = pageIndex;
			bookSlider.BookmarkIndex = pageIndex;
			menuItemBookmark.Enabled = pageIndex >= 0;
			RedrawBookmarkTag();
		}

		/// <summary>
		/// After a change to the spread the boxes and the slider show the same bookmark.
		/// </summary>
		private void BookmarkIndexNormalize()
		{
			SetBookmark(ViewBox.BookmarkPageIndex);
		}

		private void SetReadFinish(int pageIndex, string date, int number)
		{
			foreach (R3PictureBox box in new R3PictureBox[] { ViewBox, ViewBoxNext })
			{
				box.ReadFinishPageIndex = pageIndex;
				box.ReadFinishDate = date;
				box.ReadFinishNumber = number;
				box.Invalidate();
			}
		}

		private void bookmarkTag_Click(object sender, EventArgs e)
		{
			if (ViewBox.BookmarkPageIndex >= 0)
			{
				JumpTo(ViewBox.BookmarkPageIndex);
			}
		}

		/// <summary>
		/// Lays out what stands at the edges of the pages for their place and zoom: the sticky
		/// note tabs beside them (earlier pages on the side already read) and the bookmark tag
		/// above them, towards the bookmarked page when it is not in view.
		/// </summary>
		private void RedrawBookmarkTag()
		{
			Rectangle book = ViewBox.Bounds;
			if (ViewBoxNext.Visible)
			{
				book = Rectangle.Union(book, ViewBoxNext.Bounds);
			}
			// A LeftFirst book has its later pages to the left.
			bool laterLeft = bookOpenType == 0;
			int right = Math.Min(book.Right, WorkPanel.Width - markerPanelList.Width);
			int left = Math.Max(book.Left - markerPanelListAfter.Width, 0);
			int top = Math.Max(book.Top, 0);
			int height = Math.Max(0, Math.Min(book.Bottom, WorkPanel.Height) - top);
			markerPanelList.SetBounds(laterLeft ? right : left, top, markerPanelList.Width, height);
			markerPanelListAfter.SetBounds(laterLeft ? left : right, top, markerPanelListAfter.Width, height);
			markerPanelList.BringToFront();
			markerPanelListAfter.BringToFront();

			int bm = ViewBox.BookmarkPageIndex;
			bool inView = bm == ViewBox.PageIndex || (ViewBoxNext.Visible && bm == ViewBoxNext.PageIndex);
			if (bm < 0 || inView || !ViewBox.Visible)
			{
				bookmarkTag.Visible = false;
				return;
			}
			bool atLeft = (bm > ViewBox.PageIndex) == laterLeft;
			int x = atLeft ? book.Left + ViewBox.BookmarkOffset : book.Right - ViewBox.BookmarkOffset - bookmarkTag.Width;
			x = Math.Max(0, Math.Min(x, WorkPanel.Width - bookmarkTag.Width));
			bookmarkTag.Location = new Point(x, Math.Max(0, book.Top - bookmarkTag.Height));
			bookmarkTag.Visible = true;
			bookmarkTag.BringToFront();
		}

		private void ViewBox_BookmarkVisibleChanged(object sender, EventArgs e)
		{
			RedrawBookmarkTag();
		}

		private void ViewBox_MarkerVisibleChanged(object sender, EventArgs e)
		{
			markerPanelList.Invalidate();
			markerPanelListAfter.Invalidate();
		}
		#endregion

		#region 付箋
		/// <summary>
		/// Puts a sticky note on the page in view, or takes it off.
		/// </summary>
		private void fusenButton_Click(object sender, EventArgs e)
		{
			int page = ViewBox.PageIndex;
			if (markerPanelList.IndexOf(page) != -1)
			{
				markerPanelList.Remove(page);
				markerPanelListAfter.Remove(page);
			}
			else
			{
				AddMarker(page, markerPanelList.Count % MarkerPanelList.Colors.Length);
			}
			UpdateMarkers();
			GetViewerFocus();
		}

		private void AddMarker(int page, int colorID)
		{
			markerPanelList.Add(page, colorID);
			markerPanelListAfter.Add(page, colorID);
		}

		private void UpdateMarkers()
		{
			MarkOnPage(ViewBox);
			MarkOnPage(ViewBoxNext);
			markerPanelList.PageIndex = ViewBox.PageIndex;
			markerPanelListAfter.PageIndex = ViewBoxNext.Visible ? ViewBoxNext.PageIndex : ViewBox.PageIndex;
		}

		private void MarkOnPage(R3PictureBox box)
		{
			int i = markerPanelList.IndexOf(box.PageIndex);
			if (i != -1)
			{
				box.MarkerColor = MarkerPanelList.Colors[markerPanelList[i].ColorID % MarkerPanelList.Colors.Length];
			}
			box.MarkerVisible = i != -1;
		}
		#endregion

		#region 翻訳バルーン
		/// <summary>
		/// The balloons of the pages in view, by the display mode: all (ShowMode), none
		/// (HideMode), the one clicked (FlyMode) or those clicked (AddMode).
		/// </summary>
		private void SetLangFlyReady()
		{
			bool show = bookServer != null && bookServer.HasLangFile && baloonDisplayMode != BaloonState.HideMode;
			foreach (R3PictureBox box in new R3PictureBox[] { ViewBox, ViewBoxNext })
			{
				box.MessageVisible = show;
				box.ShowAllBaloon = baloonDisplayMode == BaloonState.ShowMode;
				box.BaloonFlyMode = baloonDisplayMode == BaloonState.FlyMode;
				box.BaloonFlyIndex = -1;
			}
		}

		private void SetBaloonTop()
		{
			ViewBox.Invalidate();
			ViewBoxNext.Invalidate();
		}

		private void BaloonSwitch(bool visible)
		{
			ViewBox.MessageVisible = ViewBoxNext.MessageVisible = visible && bookServer.HasLangFile;
			SetBaloonTop();
		}

		private void BaloonButtonSkin()
		{
			if (fSkinUsed)
			{
				SkinServer.SetSkinImageButton("Baloon" + baloonDisplayMode.ToString(), imageButtonBaloonDispMode);
			}
		}

		/// <summary>
		/// The next display mode: AddMode, FlyMode, ShowMode, HideMode and round again.
		/// </summary>
		private void BaloonDispButtonHandler()
		{
			baloonDisplayMode = (BaloonState)(((int)baloonDisplayMode + 1) % 4);
			SetLangFlyReady();
			SetBaloonTop();
			BaloonButtonSkin();
			GetViewerFocus();
		}

		private void imageButtonBaloonDispMode_Click(object sender, EventArgs e)
		{
			BaloonDispButtonHandler();
		}

		/// <summary>
		/// One balloon flies at a time over the spread.
		/// </summary>
		private void ViewBox_BaloonClick(object sender, EventArgs e)
		{
			if (ViewBox.BaloonFlyMode && ViewBox.BaloonFlyIndex != -1)
			{
				ViewBoxNext.BaloonFlyIndex = -1;
				ViewBoxNext.Invalidate();
			}
			GetViewerFocus();
		}

		private void ViewBoxNext_BaloonClick(object sender, EventArgs e)
		{
			if (ViewBoxNext.BaloonFlyMode && ViewBoxNext.BaloonFlyIndex != -1)
			{
				ViewBox.BaloonFlyIndex = -1;
				ViewBox.Invalidate();
			}
			GetViewerFocus();
		}
		#endregion
	}
}
