/*
 * Drives the book list's header row, the drag and drop onto the list, the cover size, opening and
 * downloading the chosen books, and the window's close. Each header button sits above one list
 * column and is followed by a splitter, and the code keeps column widths and button widths in
 * step, with one column absorbing the spare width. Sorting reads the selected header and a
 * direction tag ("u", "d" or "n") and attaches the item sorter only for the one Sort call. Open
 * viewers are tracked in two parallel lists that AttachBook fills and Detach empties at the same
 * position. Changes to visibility and size are written back through envServer.SaveEnvXml.
 */
using Reader3.DM;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The list's columns (their sort, widths and whether they show), rows moved by drag, the shelf
	/// size, the chosen books opened or downloaded and the viewers they open, and the window's close.
	/// </summary>
	public partial class BookShelf : R3BaseForm
	{
		/// <summary>
		/// Restores the saved sort header and direction at startup. A stored selection of -1
		/// becomes 2 and is saved back. Selection 5 has no column header, so the sort button is
		/// hidden and no arrow is drawn. This only sets the visuals and the tags; it does not call
		/// SortExecute.
		/// </summary>
		private void StartUpSort()
		{
			this.ResetHeaderColumn();
			this.SkinSetSortButton(false);
			int headerSelection = this.envServer.HeaderSelection;
			if (headerSelection == -1)
			{
				headerSelection = 2;
				this.envServer.HeaderSelection = 2;
			}
			this.sortButton.Tag = this.envServer.SortType;
			// SkinSetSortButton receives true when the saved direction is "u".
			this.SkinSetSortButton(StringComparer.Ordinal.Compare(this.sortButton.Tag, "u") == 0);
			if (headerSelection == 5)
			{
				this.headerComboBox.SelectedIndex = headerSelection;
				this.sortButton.Visible = false;
				return;
			}
			this.headerComboBox.SelectedIndex = headerSelection;
			ImageButton imageButton = (ImageButton)this.headerButtonList[headerSelection];
			imageButton.TagText = this.envServer.SortType;
			// Any direction other than "d" gets the up arrow.
			if (imageButton.TagText == "d")
			{
				SkinServer.SetSkinImageButton("ColHeader", imageButton, SkinService.Arrow.Down);
				return;
			}
			SkinServer.SetSkinImageButton("ColHeader", imageButton, SkinService.Arrow.Up);
		}

		/// <summary>
		/// Clears every selection, then focuses and selects the first row. An empty list is left
		/// untouched.
		/// </summary>
		private void FirstListItemSelect()
		{
			if (this.bookListView.Items.Count != 0)
			{
				foreach (ListViewItem listViewItem in this.bookListView.Items)
				{
					listViewItem.Selected = false;
				}
				ListViewItem firstItem = this.bookListView.Items[0];
				firstItem.Focused = true;
				firstItem.Selected = true;
			}
		}

		/// <summary>
		/// Selection 5 reloads the current folder's entries rather than sorting, and hides the sort
		/// button only when the folder has a path. Any other selection sorts by that header, in the
		/// direction held in sortButton.Tag, and then refreshes the info panel from the list's top
		/// row.
		/// </summary>
		private void headerComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (this.headerComboBox.SelectedIndex == 5)
			{
				this.ResetHeaderColumn();
				string folderPathname = this.folderServer.GetFolderPathname(this.folderButtonList.SelectedIndex);
				bool isV2Org = StringComparer.Ordinal.Compare(this.folderServer.GetFolderID(this.folderButtonList.SelectedIndex), "V2") == 0;
				if (folderPathname != null)
				{
					this.EntryInfoToListView(folderPathname, isV2Org);
					this.sortButton.Visible = false;
				}
			}
			else
			{
				this.sortButton.Visible = true;
				ImageButton imageButton = (ImageButton)this.headerButtonList[this.headerComboBox.SelectedIndex];
				this.SortExecute(imageButton, (string)this.sortButton.Tag);
				this.SetBookInfoPanelFromLvTop();
			}
			// In the image view the list is only marked for redraw, and focus goes to the image
			// list.
			if (!this.fListMode)
			{
				this.reqRedrawBookList = true;
				this.imageBookList.SetFocus();
				return;
			}
		}

		/// <summary>
		/// Flips the sort direction. SkinSetSortButton is passed true when the current tag is not
		/// "u". The tag is read again afterwards, so SortExecute sees whatever direction that call
		/// leaves in it. Selection 5 has nothing to sort.
		/// </summary>
		private void sortButton_Click(object sender, EventArgs e)
		{
			if (this.headerComboBox.SelectedIndex != 5)
			{
				ImageButton imageButton = (ImageButton)this.headerButtonList[this.headerComboBox.SelectedIndex];
				this.SkinSetSortButton(StringComparer.Ordinal.Compare(this.sortButton.Tag, "u") != 0);
				this.SortExecute(imageButton, (string)this.sortButton.Tag);
				this.SetBookInfoPanelFromLvTop();
			}
		}

		/// <summary>
		/// Marks the clicked header with its arrow and direction, then sorts the rows. "d" sorts
		/// descending, and anything else sorts ascending.
		/// </summary>
		private void SortExecute(ImageButton clickButton, string direction)
		{
			// Resets the header columns before the clicked one is marked.
			this.ResetHeaderColumn();
			clickButton.TagText = direction;
			if (StringComparer.Ordinal.Compare(direction, "d") == 0)
			{
				SkinServer.SetSkinImageButton("ColHeader", clickButton, SkinService.Arrow.Down);
				this.listViewItemSorter.Order = SortOrder.Descending;
			}
			else
			{
				SkinServer.SetSkinImageButton("ColHeader", clickButton, SkinService.Arrow.Up);
				this.listViewItemSorter.Order = SortOrder.Ascending;
			}
			// Maps the header to a sorter column. Button 0 sorts on column 14 and button 1 on
			// SORT_WRITER. Every other button uses its own index, so button 2 sorts column 2.
			switch (clickButton.Index)
			{
				case 0:
					this.listViewItemSorter.Column = 14;
					break;
				case 1:
					this.listViewItemSorter.Column = SORT_WRITER;
					break;
				default:
					this.listViewItemSorter.Column = clickButton.Index;
					break;
			}
			this.headerComboBox.SelectedIndex = clickButton.Index;
			// The sorter is attached only for this Sort call. While a sorter is set, a WinForms
			// ListView re-sorts as items are inserted, which would undo the order that drag and
			// drop sets by hand.
			this.bookListView.ListViewItemSorter = this.listViewItemSorter;
			this.bookListView.Sort();
			this.bookListView.ListViewItemSorter = null;
			if (!this.fListMode)
			{
				this.reqRedrawBookList = true;
				return;
			}
			this.bookListView.Refresh();
		}

		/// <summary>
		/// "n" marks an unsorted header. The button is re-skinned without an arrow only when its
		/// tag actually changes.
		/// </summary>
		private void LvColHeaderToNormal(ImageButton imgButton)
		{
			if (StringComparer.Ordinal.Compare(imgButton.TagText, "n") != 0)
			{
				imgButton.TagText = "n";
				SkinServer.SetSkinImageButton("ColHeader", imgButton, SkinService.Arrow.None);
			}
		}

		/// <summary>
		/// Copies the header buttons' widths into the list columns after a splitter moves. A hidden
		/// button gives a width of 0. The description column takes the description button's width
		/// as it is, with no splitter added.
		/// </summary>
		private void SetupHeaderWidth()
		{
			this.bookListView.Columns[0].Width = this.GetHeaderWidth(this.titleButton);
			this.bookListView.Columns[1].Width = this.GetHeaderWidth(this.authorButton);
			this.bookListView.Columns[2].Width = this.GetHeaderWidth(this.buyDateButton);
			this.bookListView.Columns[3].Width = this.GetHeaderWidth(this.accDateButton);
			this.bookListView.Columns[4].Width = (this.descButton.Visible ? this.descButton.Width : 0);
		}

		/// <summary>
		/// Sums the first four columns plus 8 each. For example, widths of 192, 133, 98 and 98 need
		/// 553, so a list 500 wide counts as exhausted.
		/// </summary>
		private bool IsHeaderWidthExhausted()
		{
			int total = 0;
			for (int i = 0; i < 4; i++)
			{
				total += this.bookListView.Columns[i].Width + 8;
			}
			return this.bookListView.Width < total;
		}

		/// <summary>
		/// Lays the header buttons out from left to right at their default widths. Title is 192,
		/// author 133, and each date 98. Each visible button starts just after the splitter that
		/// follows the previous one, and the description button takes whatever panel width remains.
		/// </summary>
		private void ResetHeaderWidth()
		{
			this.titleButton.Width = 192;
			int left = 192;
			if (this.authorButton.Visible)
			{
				this.titleSplitter.Left = left;
				this.authorButton.Width = 133;
				this.authorButton.Left = left + this.titleSplitter.Width;
				// With a splitter s wide, the author button starts at 192 + s, so the next button
				// starts at 325 + 2s.
				left = this.authorButton.Left + 133;
			}
			if (this.buyDateButton.Visible)
			{
				this.authorSplitter.Left = left;
				this.buyDateButton.Width = 98;
				this.buyDateButton.Left = left + this.authorSplitter.Width;
				left = this.buyDateButton.Left + 98;
			}
			if (this.accDateButton.Visible)
			{
				this.buyDateSplitter.Left = left;
				this.accDateButton.Width = 98;
				this.accDateButton.Left = left + this.buyDateSplitter.Width;
				left = this.accDateButton.Left + 98;
			}
			if (this.descButton.Visible)
			{
				this.accDateSplitter.Left = left;
				this.descButton.Left = left + this.accDateSplitter.Width;
				this.descButton.Width = this.headerPanel.Width - left - this.accDateSplitter.Width;
			}
		}

		/// <summary>
		/// Restores the default column widths. Each column is its default button width plus one
		/// splitter, unless its button is docked Fill. Column 0 is restored only while the
		/// description column is shown.
		/// </summary>
		private void LvHeaderReset()
		{
			if (this.descButton.Visible)
			{
				this.bookListView.Columns[0].Width = 192 + ((this.titleButton.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
			}
			if (this.authorButton.Visible)
			{
				this.bookListView.Columns[1].Width = 133 + ((this.authorButton.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
			}
			if (this.buyDateButton.Visible)
			{
				this.bookListView.Columns[2].Width = 98 + ((this.buyDateButton.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
			}
			if (this.accDateButton.Visible)
			{
				this.bookListView.Columns[3].Width = 98 + ((this.accDateButton.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
			}
		}

		/// <summary>
		/// A column's width is its button's width plus one splitter width. A Fill-docked button has
		/// no trailing splitter, and a hidden button counts as 0. With a 4-wide splitter, a 133
		/// button gives a 137 column.
		/// </summary>
		private int GetHeaderWidth(ImageButton btn)
		{
			if (!btn.Visible)
			{
				return 0;
			}
			return btn.Width + ((btn.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
		}

		/// <summary>
		/// The inverse of GetHeaderWidth: the splitter is taken back off the column width before it
		/// is set on the button. Hidden buttons are left alone.
		/// </summary>
		private void SetHeaderWidth(ImageButton btn, int width)
		{
			if (btn.Visible)
			{
				btn.Width = width - ((btn.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width);
			}
		}

		private void bookListView_SizeChanged(object sender, EventArgs e)
		{
			this.lvHeaderSizeChanged();
		}

		/// <summary>
		/// Refits the columns to the list width. If the four leading columns no longer fit, they
		/// first return to their defaults.
		/// </summary>
		private void lvHeaderSizeChanged()
		{
			if (this.IsHeaderWidthExhausted())
			{
				this.LvHeaderReset();
			}
			int total = 0;
			// With the description shown, the buttons follow their columns and the description
			// column absorbs the leftover width.
			if (this.descButton.Visible)
			{
				this.SetHeaderWidth(this.titleButton, this.bookListView.Columns[0].Width);
				this.SetHeaderWidth(this.authorButton, this.bookListView.Columns[1].Width);
				this.SetHeaderWidth(this.buyDateButton, this.bookListView.Columns[2].Width);
				this.SetHeaderWidth(this.accDateButton, this.bookListView.Columns[3].Width);
				for (int i = 0; i < 4; i++)
				{
					total += this.bookListView.Columns[i].Width;
				}
				this.bookListView.Columns[4].Width = this.bookListView.Width - total;
				this.descButton.Width = this.bookListView.Columns[4].Width;
				return;
			}
			// Without a description column, the title column absorbs the leftover width instead.
			// For example, a list 800 wide with columns 1 to 3 totalling 350 gives a title column
			// of 450.
			for (int j = 1; j < 4; j++)
			{
				total += this.bookListView.Columns[j].Width;
			}
			this.bookListView.Columns[0].Width = this.bookListView.Width - total;
			int splitterWidth = (this.titleButton.Dock == DockStyle.Fill) ? 0 : this.titleSplitter.Width;
			this.titleButton.Width = this.bookListView.Columns[0].Width - splitterWidth;
		}

		private void titleSplitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.SetupHeaderWidth();
		}

		private void authorSplitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.SetupHeaderWidth();
		}

		private void buyDateSplitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.SetupHeaderWidth();
		}

		private void accDateSplitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.SetupHeaderWidth();
		}

		/// <summary>
		/// Ticks each menu entry to match whether its header button is currently shown.
		/// </summary>
		private void headerContextMenu_Popup(object sender, EventArgs e)
		{
			this.menuShowTitle.Checked = this.titleButton.Visible;
			this.menuShowWriter.Checked = this.authorButton.Visible;
			this.menuShowBuyDate.Checked = this.buyDateButton.Visible;
			this.menuShowAccDate.Checked = this.accDateButton.Visible;
			this.menuShowDesc.Checked = this.descButton.Visible;
		}

		private void menuShowTitle_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Toggles the author column, saves the choice, and shows or hides its splitter along with
		/// it. The button returns to 133 when shown.
		/// </summary>
		private void menuShowWriter_Click(object sender, EventArgs e)
		{
			this.authorButton.Visible = !this.authorButton.Visible;
			this.envServer.HeaderWriter = this.authorButton.Visible;
			this.authorSplitter.Visible = this.authorButton.Visible;
			this.authorButton.Width = (this.authorButton.Visible ? 133 : 0);
			int splitterWidth = this.titleSplitter.Width;
			// With no description column, the rightmost visible header is docked Fill. If that
			// header is the author's, it has no splitter, so its column gets no splitter width.
			if (!this.descButton.Visible)
			{
				this.ResetDock();
				this.SetDockFillButton(this.FindNextFillHeader());
				if (this.lastDockHeader == this.authorButton)
				{
					splitterWidth = 0;
				}
			}
			else
			{
				this.ResetDock();
			}
			this.bookListView.Columns[1].Width = (this.authorButton.Visible ? (133 + splitterWidth) : 0);
			this.lvHeaderSizeChanged();
			this.envServer.SaveEnvXml();
		}

		/// <summary>
		/// Toggles the purchase date column in the same way as the author column. Here the splitter
		/// width is always added to the column.
		/// </summary>
		private void menuShowBuyDate_Click(object sender, EventArgs e)
		{
			this.buyDateButton.Visible = !this.buyDateButton.Visible;
			this.envServer.HeaderBuyDate = this.buyDateButton.Visible;
			this.buyDateSplitter.Visible = this.buyDateButton.Visible;
			this.buyDateButton.Width = (this.buyDateButton.Visible ? 98 : 0);
			this.bookListView.Columns[2].Width = (this.buyDateButton.Visible ? (98 + this.titleSplitter.Width) : 0);
			if (!this.descButton.Visible)
			{
				this.ResetDock();
				this.SetDockFillButton(this.FindNextFillHeader());
			}
			else
			{
				this.ResetDock();
			}
			this.lvHeaderSizeChanged();
			this.envServer.SaveEnvXml();
		}

		/// <summary>
		/// Toggles the access date column in the same way as the purchase date column.
		/// </summary>
		private void menuShowAccDate_Click(object sender, EventArgs e)
		{
			this.accDateButton.Visible = !this.accDateButton.Visible;
			this.envServer.HeaderAccessDate = this.accDateButton.Visible;
			this.accDateSplitter.Visible = this.accDateButton.Visible;
			this.accDateButton.Width = (this.accDateButton.Visible ? 98 : 0);
			this.bookListView.Columns[3].Width = (this.accDateButton.Visible ? (98 + this.titleSplitter.Width) : 0);
			if (!this.descButton.Visible)
			{
				this.ResetDock();
				this.SetDockFillButton(this.FindNextFillHeader());
			}
			else
			{
				this.ResetDock();
			}
			this.lvHeaderSizeChanged();
			this.envServer.SaveEnvXml();
		}

		/// <summary>
		/// Toggles the description column, which returns to 192 when shown. Showing it puts every
		/// header back to left docking. Hiding it makes the rightmost visible header fill the row
		/// instead.
		/// </summary>
		private void menuShowDesc_Click(object sender, EventArgs e)
		{
			this.descButton.Visible = !this.descButton.Visible;
			this.envServer.HeaderDescription = this.descButton.Visible;
			this.descButton.Width = (this.descButton.Visible ? 192 : 0);
			if (this.descButton.Visible)
			{
				this.ResetDock();
			}
			else
			{
				this.SetDockFillButton(this.FindNextFillHeader());
			}
			this.lvHeaderSizeChanged();
			this.envServer.SaveEnvXml();
		}

		/// <summary>
		/// Picks the header that should stretch to the right edge. The search runs from the
		/// rightmost column leftwards and returns null when no header is visible.
		/// </summary>
		private ImageButton FindNextFillHeader()
		{
			if (this.accDateButton.Visible)
			{
				return this.accDateButton;
			}
			if (this.buyDateButton.Visible)
			{
				return this.buyDateButton;
			}
			if (this.authorButton.Visible)
			{
				return this.authorButton;
			}
			if (this.titleButton.Visible)
			{
				return this.titleButton;
			}
			return null;
		}

		/// <summary>
		/// Docks the button Fill and hides its trailing splitter, since nothing follows it. The
		/// button is remembered in lastDockHeader.
		/// </summary>
		private void SetDockFillButton(ImageButton btn)
		{
			if (btn == this.accDateButton)
			{
				this.accDateSplitter.Visible = false;
			}
			if (btn == this.buyDateButton)
			{
				this.buyDateSplitter.Visible = false;
			}
			if (btn == this.authorButton)
			{
				this.authorSplitter.Visible = false;
			}
			if (btn == this.titleButton)
			{
				this.titleSplitter.Visible = false;
			}
			btn.Dock = DockStyle.Fill;
			this.lastDockHeader = btn;
		}

		/// <summary>
		/// Returns every visible header button to left docking and shows its splitter again. Hidden
		/// buttons are not touched.
		/// </summary>
		private void ResetDock()
		{
			if (this.titleButton.Visible)
			{
				this.titleButton.Dock = DockStyle.Left;
				this.titleSplitter.Visible = true;
			}
			if (this.authorButton.Visible)
			{
				this.authorButton.Dock = DockStyle.Left;
				this.authorSplitter.Visible = true;
			}
			if (this.buyDateButton.Visible)
			{
				this.buyDateButton.Dock = DockStyle.Left;
				this.buyDateSplitter.Visible = true;
			}
			if (this.accDateButton.Visible)
			{
				this.accDateButton.Dock = DockStyle.Left;
				this.accDateSplitter.Visible = true;
			}
		}

		/// <summary>
		/// Docks every button and splitter to the left and lets the description button fill the
		/// rest. Layout is suspended so the whole change is applied in one pass, then forced with
		/// PerformLayout.
		/// </summary>
		private void HeaderLeftDock()
		{
			this.headerPanel.SuspendLayout();
			this.titleButton.Dock = DockStyle.Left;
			this.titleSplitter.Dock = DockStyle.Left;
			this.authorButton.Dock = DockStyle.Left;
			this.authorSplitter.Dock = DockStyle.Left;
			this.buyDateButton.Dock = DockStyle.Left;
			this.buyDateSplitter.Dock = DockStyle.Left;
			this.accDateButton.Dock = DockStyle.Left;
			this.accDateSplitter.Dock = DockStyle.Left;
			this.descButton.Dock = DockStyle.Fill;
			this.headerPanel.ResumeLayout();
			this.headerPanel.PerformLayout();
		}

		/// <summary>
		/// Reorders rows or opens a dropped file. Folder 0 accepts neither.
		/// </summary>
		private void bookListView_DragDrop(object sender, DragEventArgs e)
		{
			if (this.folderButtonList.SelectedIndex == 0)
			{
				return;
			}
			if (e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				Point point = this.bookListView.PointToClient(new Point(e.X, e.Y));
				ListViewItem itemAt = this.bookListView.GetItemAt(point.X, point.Y);
				// A drop onto an unselected row moves each selected row to just before it. The
				// target's index is looked up again after each removal, because the removal shifts
				// the indices.
				if (itemAt != null && !itemAt.Selected)
				{
					foreach (ListViewItem listViewItem in this.bookListView.SelectedItems)
					{
						try
						{
							this.bookListView.Items.Remove(listViewItem);
							int index = this.bookListView.Items.IndexOf(itemAt);
							this.bookListView.Items.Insert(index, listViewItem);
							listViewItem.Focused = true;
						}
						catch (Exception)
						{
						}
					}
					return;
				}
			}
			else if (this.fToolMode && e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				if (files.Length > 0 && !this.DropFileOpen(files[0]))
				{
					this.ShowReadKeyError();
					return;
				}
			}
		}

		/// <summary>
		/// While rows are dragged, the unselected row under the pointer is focused to show where
		/// they will land. In tool mode, dragged files get the Copy effect.
		/// </summary>
		private void bookListView_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				Point point = this.bookListView.PointToClient(new Point(e.X, e.Y));
				ListViewItem itemAt = this.bookListView.GetItemAt(point.X, point.Y);
				if (itemAt != null && !itemAt.Selected)
				{
					itemAt.Focused = true;
					return;
				}
			}
			else if (this.fToolMode && e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Switches the covers to the large size. The size menus differ only in the size they set.
		/// Each scrolls back to the top and disables the small library buttons while the images are
		/// rebuilt, then saves the size as its integer value.
		/// </summary>
		private void menuLargeSize_Click(object sender, EventArgs e)
		{
			this.imageBookList.BookSize = ImageBookListView.BookImageSize.Large;
			this.imageBookList.ResetTop();
			this.LibraryButtonsEnablerSmall(false);
			this.imageBookList.ImageUpdate();
			this.LibraryButtonsEnablerSmall(true);
			this.SetDisplayMode(this.fListMode);
			this.envServer.BackbornSize = (int)this.imageBookList.BookSize;
			this.envServer.SaveEnvXml();
		}

		private void menuMediumSize_Click(object sender, EventArgs e)
		{
			this.imageBookList.BookSize = ImageBookListView.BookImageSize.Medium;
			this.imageBookList.ResetTop();
			this.LibraryButtonsEnablerSmall(false);
			this.imageBookList.ImageUpdate();
			this.LibraryButtonsEnablerSmall(true);
			this.SetDisplayMode(this.fListMode);
			this.envServer.BackbornSize = (int)this.imageBookList.BookSize;
			this.envServer.SaveEnvXml();
		}

		private void menuSmallSize_Click(object sender, EventArgs e)
		{
			this.imageBookList.BookSize = ImageBookListView.BookImageSize.Small;
			this.imageBookList.ResetTop();
			this.LibraryButtonsEnablerSmall(false);
			this.imageBookList.ImageUpdate();
			this.LibraryButtonsEnablerSmall(true);
			this.SetDisplayMode(this.fListMode);
			this.envServer.BackbornSize = (int)this.imageBookList.BookSize;
			this.envServer.SaveEnvXml();
		}

		/// <summary>
		/// In folder 0 this downloads the selected books. Elsewhere it only sets reqExecuteViewer
		/// for a later open, and only when the selection is not a download item.
		/// </summary>
		private void viewButton_Click(object sender, EventArgs e)
		{
			if (this.folderButtonList.SelectedIndex == 0)
			{
				this.DownloadContents();
				return;
			}
			if (!this.IsDownloadItem())
			{
				this.reqExecuteViewer = true;
			}
		}

		/// <summary>
		/// Same choice as the view button on a left click, except that ExecuteViewer is called at
		/// once instead of being deferred.
		/// </summary>
		private void thumbPicBox_MouseDown(object sender, MouseEventArgs e)
		{
			Console.WriteLine("MOUSEDOWN実行");
			if (e.Button == MouseButtons.Left)
			{
				if (this.folderButtonList.SelectedIndex == 0)
				{
					this.DownloadContents();
					return;
				}
				if (!this.IsDownloadItem())
				{
					this.ExecuteViewer();
				}
			}
		}

		/// <summary>
		/// Opens only the selected row whose book ID (sub item 5) equals lastBookID. The first such
		/// row ends the search, and with no match nothing happens.
		/// </summary>
		private void ExecuteViewer()
		{
			Console.WriteLine("VIEWER実行");
			if (this.bookListView.SelectedIndices.Count != 0)
			{
				for (int i = 0; i < this.bookListView.SelectedIndices.Count; i++)
				{
					ListViewItem listViewItem = this.bookListView.Items[this.bookListView.SelectedIndices[i]];
					if (StringComparer.Ordinal.Compare(this.lastBookID, listViewItem.SubItems[5].Text) == 0)
					{
						string folderPathname = this.folderServer.GetFolderPathname(this.folderButtonList.SelectedIndex);
						string bookFile = listViewItem.SubItems[6].Text;
						string fileName = folderPathname + "\\" + bookFile;
						// The file is built from the folder path and sub item 6. It opens only if
						// that file exists and sub item 15 is empty. Otherwise the cannot-open
						// message is shown.
						if (File.Exists(fileName) && listViewItem.SubItems[15].Text.Length == 0)
						{
							BookService bookService = new BookService(fileName);
							// A rental status of 2 is refused with the same message.
							if (bookService.RentalStatus == 2)
							{
								MessageBox.Show(this.mesServer.GetMessage("lb-mb-CantOpenBook"), this.mesServer.GetMessage("cap-BookSelect"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								return;
							}
							Viewer viewer = null;
							if (this.fToolMode)
							{
								viewer = Viewer.CreateViewerForTool(folderPathname + "\\" + bookFile, false);
							}
							else
							{
								viewer = Viewer.CreateViewer(folderPathname + "\\" + bookFile);
							}
							// When no viewer is created, the list is reloaded.
							if (viewer == null)
							{
								this.RefreshList();
							}
							return;
						}
						else
						{
							MessageBox.Show(this.mesServer.GetMessage("lb-mb-CantOpenBook"), this.mesServer.GetMessage("cap-BookSelect"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves every .inf file from the download temp folder back into the info folder, replacing
		/// any file of the same name there. This is the reverse of the move in DownloadContents. It
		/// runs only while no download window exists.
		/// </summary>
		private void RestoreDownloadInf()
		{
			if (DownloadForm.Instance == null)
			{
				UserPreference pref = UserPreference.GetInstance();
				string tempFolder = pref.m_DownloadPath + "\\temp";
				string infoFolder = pref.m_DownloadPath + "\\info";
				DirectoryInfo directoryInfo = new DirectoryInfo(tempFolder);
				FileInfo[] files = directoryInfo.GetFiles("*.inf");
				for (int i = 0; i < files.Length; i++)
				{
					FileInfo fileInfo = files[i];
					string infoInf = infoFolder + "\\" + Path.GetFileName(fileInfo.FullName);
					pref.RejectReadOnly(infoInf);
					if (File.Exists(infoInf))
					{
						File.Delete(infoInf);
					}
					File.Move(fileInfo.FullName, infoInf);
				}
			}
		}

		/// <summary>
		/// Queues the selected books for download. It first needs free space on the library drive
		/// of 30000 × 1024 per book plus 1024 × 100000. For two books that is 61,440,000 +
		/// 102,400,000 = 163,840,000.
		/// </summary>
		private void DownloadContents()
		{
			string pathRoot = Path.GetPathRoot(UserPreference.GetInstance().m_LibraryPath);
			long diskFree = GetDiskFree(pathRoot);
			int count = this.bookListView.SelectedIndices.Count;
			if (count == 0)
			{
				return;
			}
			long required = (long)count * 30000L * 1024L + 1024L * 100000L;
			if (diskFree < required)
			{
				MessageBox.Show(this.mesServer.GetMessage("sysMes-90"), this.mesServer.GetMessage("sysMes-5"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			UserPreference pref = UserPreference.GetInstance();
			if (this.bookListView.SelectedIndices.Count != 0)
			{
				for (int i = 0; i < this.bookListView.SelectedIndices.Count; i++)
				{
					// Before the download window exists, each book must be confirmed by
					// DownloadInfoDialog. A refusal stops the loop, and books already handled stay
					// queued.
					if (DownloadForm.Instance == null && !this.DownloadInfoDialog(true))
					{
						break;
					}
					ListViewItem listViewItem = this.bookListView.Items[this.bookListView.SelectedIndices[i]];
					this.folderServer.GetFolderPathname(this.folderButtonList.SelectedIndex);
					string keyringInf = pref.m_KeyringPath + "\\" + listViewItem.SubItems[5].Text + ".inf";
					// A book without a keyring .inf is reported and skipped.
					if (!File.Exists(keyringInf))
					{
						MessageBox.Show(this.mesServer.GetMessage("sysMes-91"), this.mesServer.GetMessage("sysMes-5"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						// Moves the book's .inf from info to temp, replacing any older temp copy.
						// Only after that is the inf requested, and only if it is not already
						// being downloaded.
						string infoInf = pref.m_DownloadPath + "\\info\\" + listViewItem.SubItems[5].Text + ".inf";
						string tempInf = pref.m_DownloadPath + "\\temp\\" + listViewItem.SubItems[5].Text + ".inf";
						pref.RejectReadOnly(tempInf);
						if (File.Exists(tempInf))
						{
							File.Delete(tempInf);
						}
						File.Move(infoInf, tempInf);
						this.LvRemoveAt(this.bookListView.SelectedIndices[i]);
						if (!DownloadForm.DownloadFileExists(keyringInf))
						{
							DownloadForm.RequestInf(keyringInf, tempInf);
						}
					}
				}
				// Ends on the download folder and brings the download window forward if one is
				// open.
				this.folderButtonList.SelectedIndex = 0;
				if (DownloadForm.Instance != null)
				{
					DownloadForm.Instance.Activate();
				}
			}
		}

		private void menuDownloadAll_Click(object sender, EventArgs e)
		{
			this.DownloadContents();
		}

		private void LvRemoveAt(int index)
		{
		}

		/// <summary>
		/// Opens a viewer for the book, or brings its existing viewer forward. Viewers are keyed by
		/// the file name without its extension. A new viewer is returned; for a book already open,
		/// the window is restored if minimized and null is returned.
		/// </summary>
		public Viewer AttachBook(string bookfile)
		{
			string fileName = Path.GetFileNameWithoutExtension(bookfile);
			int position = this.FindViewerPosition(fileName);
			if (position == -1)
			{
				Viewer viewer = new Viewer(bookfile, this, false);
				viewer.SetSkinServer(base.SkinServer);
				viewer.SetSkinUsing(true);
				viewer.SkinMapping(false);
				viewer.Show();
				// attachBookList and bookPtrList are parallel: position i of one holds the name
				// and position i of the other holds that name's viewer.
				this.attachBookList.Add(fileName);
				this.bookPtrList.Add(viewer);
				return viewer;
			}
			Viewer openViewer = (Viewer)this.bookPtrList[position];
			openViewer.Activate();
			if (openViewer.WindowState == FormWindowState.Minimized)
			{
				openViewer.WindowState = FormWindowState.Normal;
			}
			return null;
		}

		/// <summary>
		/// Removes the name and its viewer at the same position, which keeps the two lists aligned.
		/// An unknown ID is ignored.
		/// </summary>
		public void Detach(string jallelixID)
		{
			int position = this.FindViewerPosition(jallelixID);
			if (position != -1)
			{
				this.attachBookList.RemoveAt(position);
				this.bookPtrList.RemoveAt(position);
			}
		}

		/// <summary>
		/// Linear, exact, case-sensitive search. It returns the first matching position, or -1.
		/// </summary>
		private int FindViewerPosition(string jallelixID)
		{
			for (int i = 0; i < this.attachBookList.Count; i++)
			{
				if (jallelixID == (string)this.attachBookList[i])
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reloads the rows of the selected folder, or clears them when the folder has no path,
		/// then sets the caption to the library caption plus the folder button's caption. With no
		/// folder selected it selects folder 1 and returns without loading.
		/// </summary>
		public void RefreshList()
		{
			if (this.folderButtonList.SelectedIndex < 0)
			{
				this.folderButtonList.SelectedIndex = 1;
				return;
			}
			ImageButton imageButton = this.folderButtonList[this.folderButtonList.SelectedIndex];
			string folderPathname = this.folderServer.GetFolderPathname(this.folderButtonList.SelectedIndex);
			bool isV2Org = StringComparer.Ordinal.Compare(this.folderServer.GetFolderID(this.folderButtonList.SelectedIndex), "V2") == 0;
			if (folderPathname != null)
			{
				this.EntryInfoToListView(folderPathname, isV2Org);
			}
			else
			{
				this.bookListView.Items.Clear();
			}
			base.Text = this.LibraryCaption + imageButton.Caption;
			// Repaints at once rather than waiting for the message loop.
			base.Update();
		}

		/// <summary>
		/// Updates the first row whose sub item 5 equals bookID. Sub item 13 becomes "true" or
		/// "false", the state image becomes 3 or 1, and the image view mirrors the change.
		/// </summary>
		public void ChangeFinishState(string bookID, bool finish)
		{
			foreach (ListViewItem listViewItem in this.bookListView.Items)
			{
				if (StringComparer.Ordinal.Compare(listViewItem.SubItems[5].Text, bookID) == 0)
				{
					listViewItem.SubItems[13].Text = (finish ? "true" : "false");
					listViewItem.StateImageIndex = (finish ? 3 : 1);
					if (!this.fListMode)
					{
						this.imageBookList.ChangeFinishState(listViewItem, finish);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Creation is delegated to ReaderApplication. Instance and GetBookShelf only return the
		/// stored shelf, which is cleared when the window closes.
		/// </summary>
		public static BookShelf CreateBookShelf()
		{
			return ReaderApplication.Instance.CreateBookShelf();
		}

		public static BookShelf Instance
		{
			get
			{
				return BookShelf.staticBookShelf;
			}
		}

		public static BookShelf GetBookShelf()
		{
			return BookShelf.staticBookShelf;
		}

		public static BookShelf ActivateBookShelf()
		{
			return BookShelf.CreateBookShelf();
		}

		/// <summary>
		/// Returns the folder index to save. If the DVD path is a registered folder but the DVD is
		/// no longer installed, that folder is removed. When the removed folder was the selected
		/// one, 1 is returned instead of the current selection.
		/// </summary>
		private int CheckDVDFolder()
		{
			string dvdPath = this.GetDVDPath();
			int pathnameIndex = this.folderServer.GetPathnameIndex(dvdPath);
			if (pathnameIndex != -1)
			{
				string dvdInfoPath = this.GetDVDInfoPath();
				if (!this.IsDVDInstalled(dvdInfoPath))
				{
					this.folderServer.RemoveFolder(pathnameIndex);
					if (pathnameIndex == this.folderButtonList.SelectedIndex)
					{
						return 1;
					}
				}
			}
			return this.folderButtonList.SelectedIndex;
		}

		/// <summary>
		/// Closing is cancelled while CanNotClose is set. Otherwise the environment is saved with
		/// the checked folder index, the static shelf is cleared, and the shelf state is recorded
		/// as false. If any of this throws, the mutex is closed.
		/// </summary>
		private void BookShelf_Closing(object sender, CancelEventArgs e)
		{
			e.Cancel = this.CanNotClose;
			if (!this.CanNotClose)
			{
				try
				{
					int folderIndex = this.CheckDVDFolder();
					this.SaveBookShelfEnvironment(folderIndex);
					BookShelf.staticBookShelf = null;
					AppRegistry.SetBookShelfState(false);
				}
				catch (Exception)
				{
					MutexService mutex = MutexService.GetInstance();
					if (mutex != null)
					{
						mutex.Close();
					}
				}
			}
		}

		/// <summary>
		/// Gives the list focus as the pointer enters, but only while this window is active, so
		/// hovering never takes focus from another window.
		/// </summary>
		private void bookListView_MouseEnter(object sender, EventArgs e)
		{
			if (Form.ActiveForm == this && !this.bookListView.Focused)
			{
				this.bookListView.Focus();
			}
		}

		private void bookListView_MouseMove(object sender, MouseEventArgs e)
		{
		}
	}
}
