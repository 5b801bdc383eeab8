using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The shelf view of the list's rows: a spine per book (title and writer, in the row's colours,
	/// with the cover at its foot), in the list's order, on shelves as wide as the view. The
	/// spines lie on ImageTray, which the caller scrolls by moving its Top. A click selects the
	/// row in the list (Ctrl adds or removes it), so the list holds the selection.
	/// </summary>
	public class ImageBookListView : UserControl
	{
		public enum BookImageSize { Large, Medium, Small }

		// Spine sizes by BookImageSize; SelectPictBox picks its caption layout by these widths.
		private static readonly Size[] spineSizes = { new Size(40, 200), new Size(24, 130), new Size(18, 100) };
		private const int SPACE = 4;
		private const int SHELF = 12;

		private Panel tray;
		private ToolTip toolTip;
		private ListView bookList;
		private string infoFolder = "";
		private BookImageSize fBookSize = BookImageSize.Large;
		private ArrayList spines = new ArrayList();

		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectionUpdated;
		public event MouseEventHandler MouseWheelEx;

		public ImageBookListView()
		{
			tray = new Panel();
			tray.Location = new Point(0, 0);
			tray.MouseWheel += new MouseEventHandler(Spine_MouseWheel);
			toolTip = new ToolTip();
			toolTip.Active = false;
			BackColor = Color.White;
			Controls.Add(tray);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Clear();
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		#region プロパティ
		public Control ImageTray
		{
			get{return tray;}
		}

		public BookImageSize BookSize
		{
			get{return fBookSize;}
			set{fBookSize = value;}
		}

		/// <summary>
		/// Tooltips with the title and writer show while this is set.
		/// </summary>
		public bool ToolTipMode
		{
			get{return toolTip.Active;}
			set{toolTip.Active = value;}
		}

		public ListView BookList
		{
			set{bookList = value;}
		}
		#endregion

		/// <summary>
		/// The folder whose info folder holds the covers.
		/// </summary>
		public void SetFolder(string folder, bool v2Org)
		{
			infoFolder = new InfoFolderService(folder, v2Org).GetInfoFolderPath();
		}

		public void Clear()
		{
			foreach (SelectPictBox spine in spines)
			{
				if (spine.SmallImage != null)
				{
					spine.SmallImage.Dispose();
				}
				spine.Dispose();
			}
			spines.Clear();
			tray.Height = 0;
		}

		public void ResetTop()
		{
			tray.Top = 0;
		}

		public void SetFocus()
		{
			Focus();
		}

		/// <summary>
		/// Builds the spines again from the list's rows, in their order, at the current size.
		/// </summary>
		public void ImageUpdate()
		{
			tray.SuspendLayout();
			Clear();
			tray.Width = Width;
			tray.ContextMenu = ContextMenu;
			Size size = spineSizes[(int)fBookSize];
			int x = SPACE;
			int y = SPACE;
			if (bookList != null)
			{
				foreach (ListViewItem item in bookList.Items)
				{
					if (x + size.Width > Width - SPACE && x > SPACE)
					{
						x = SPACE;
						y += size.Height + SHELF;
					}
					SelectPictBox spine = new SelectPictBox();
					spine.SetBounds(x, y, size.Width, size.Height);
					spine.Font = Font;
					spine.Title = item.Text;
					spine.WriterName = item.SubItems[1].Text;
					spine.CaptionForeColor = item.SubItems[0].ForeColor;
					spine.CaptionBackColor = item.SubItems[0].BackColor;
					spine.NoPaintBackground = true;
					spine.SelectionPix = 3;
					spine.SmallImage = LoadCover(item.SubItems[5].Text);
					spine.ShowSmallImage = spine.SmallImage != null;
					spine.Selected = item.Selected;
					spine.Tag = item;
					spine.ContextMenu = ContextMenu;
					spine.MouseDown += new MouseEventHandler(Spine_MouseDown);
					spine.MouseWheel += new MouseEventHandler(Spine_MouseWheel);
					toolTip.SetToolTip(spine, item.Text + "\n" + item.SubItems[1].Text);
					spines.Add(spine);
					tray.Controls.Add(spine);
					x += size.Width + SPACE;
				}
			}
			tray.Height = (spines.Count == 0) ? 0 : y + size.Height + SHELF;
			tray.ResumeLayout();
		}

		/// <summary>
		/// Paints at once after the tray has moved.
		/// </summary>
		public void ImageUpdateNow()
		{
			Update();
		}

		/// <summary>
		/// Shows the list's selection on the spines.
		/// </summary>
		public void RestoreSelectedFromListView()
		{
			foreach (SelectPictBox spine in spines)
			{
				bool selected = ((ListViewItem)spine.Tag).Selected;
				if (spine.Selected != selected)
				{
					spine.Selected = selected;
				}
			}
		}

		/// <summary>
		/// The spines draw no finished mark (the list view's state image shows it), so there is
		/// nothing to redraw.
		/// </summary>
		public void ChangeFinishState(ListViewItem item, bool finish)
		{
		}

		/// <summary>
		/// The cover thumbnail of the info folder, read into memory so that the file stays free.
		/// </summary>
		private Bitmap LoadCover(string bookID)
		{
			string path = infoFolder + "\\" + bookID + ".bmp";
			// A book in another language is recorded as <id>.<lang>, its thumbnails as <id> (RegisterBook).
			if (!File.Exists(path))
			{
				path = infoFolder + "\\" + Path.GetFileNameWithoutExtension(bookID) + ".bmp";
			}
			if (!File.Exists(path))
			{
				return null;
			}
			try
			{
				return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
			}
			catch (Exception)
			{
				return null;
			}
		}

		private void Spine_MouseDown(object sender, MouseEventArgs e)
		{
			ListViewItem item = (ListViewItem)((SelectPictBox)sender).Tag;
			Focus();
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				item.Selected = !item.Selected;
			}
			else if (!item.Selected || e.Button == MouseButtons.Left)
			{
				foreach (ListViewItem other in bookList.Items)
				{
					if (other != item && other.Selected)
					{
						other.Selected = false;
					}
				}
				item.Selected = true;
			}
			item.Focused = true;
			RestoreSelectedFromListView();
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, EventArgs.Empty);
			}
			if (SelectionUpdated != null)
			{
				SelectionUpdated(this, EventArgs.Empty);
			}
			if (e.Button == MouseButtons.Left && e.Clicks == 2)
			{
				OnDoubleClick(EventArgs.Empty);
			}
		}

		private void Spine_MouseWheel(object sender, MouseEventArgs e)
		{
			OnMouseWheel(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (MouseWheelEx != null)
			{
				MouseWheelEx(this, e);
			}
		}
	}
}
