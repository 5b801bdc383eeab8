using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using jallelix.BookReader3J;

namespace Reader3
{
	/// <summary>
	/// The sticky-note tabs at one edge of the book. Both lists hold every note; the main list
	/// shows the tabs of the pages before the one in view (PageIndex), the other list those after
	/// it. A click on a tab asks for its page (PageJump); a click beside the tabs turns the page
	/// towards that side.
	/// </summary>
	public class MarkerPanelList : UserControl
	{
		/// <summary>
		/// A sticky note: its page and its colour (an index into Colors).
		/// </summary>
		public class MarkerItem
		{
			public int MarkPage;
			public int ColorID;
		}

		public static readonly Color[] Colors = { Color.Gold, Color.HotPink, Color.LimeGreen, Color.DeepSkyBlue };

		public delegate void PageUpClickEventHandler(object sender, EventArgs e);
		public event PageUpClickEventHandler PageUpClick;
		public delegate void PageDownClickEventHandler(object sender, EventArgs e);
		public event PageDownClickEventHandler PageDownClick;
		public delegate void PageJumpEventHandler(object sender, int pageIndex);
		public event PageJumpEventHandler PageJump;

		private ArrayList items = new ArrayList();
		private int fPageIndex = -1;

		public BookInfo.OpenType BookOpenType { get; set; }
		public bool MainList { get; set; }
		public int MarkerHeight { get; set; }
		public int MarkerMinimumSize { get; set; }
		public int MarkerWidth { get; set; }
		public bool PickerMode { get; set; }
		public int SelectedIndex { get; set; }
		public int Spacing { get; set; }
		public Viewer.BookViewStyles ViewMode { get; set; }
		public double ZoomFactor { get; set; }

		public MarkerPanelList()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			MarkerHeight = 64;
			MarkerMinimumSize = 32;
			Spacing = 8;
		}

		public int PageIndex
		{
			get{return fPageIndex;}
			set{fPageIndex = value; Invalidate();}
		}

		public int Count
		{
			get{return items.Count;}
		}

		public MarkerItem this[int index]
		{
			get{return (MarkerItem)items[index];}
		}

		/// <summary>
		/// The position of the note on the page; -1 when the page has none.
		/// </summary>
		public int IndexOf(int page)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (this[i].MarkPage == page) return i;
			}
			return -1;
		}

		/// <summary>
		/// Adds a note, kept in page order; a page holds one note.
		/// </summary>
		public void Add(int page, int colorID)
		{
			if (IndexOf(page) != -1) return;
			MarkerItem item = new MarkerItem();
			item.MarkPage = page;
			item.ColorID = colorID;
			int at = 0;
			while (at < items.Count && this[at].MarkPage < page) at++;
			items.Insert(at, item);
			Invalidate();
		}

		public void Remove(int page)
		{
			int i = IndexOf(page);
			if (i != -1)
			{
				items.RemoveAt(i);
				Invalidate();
			}
		}

		/// <summary>
		/// The notes this list shows, in the order they stand from the top.
		/// </summary>
		private ArrayList Shown()
		{
			ArrayList shown = new ArrayList();
			foreach (MarkerItem item in items)
			{
				if (MainList ? item.MarkPage < fPageIndex : item.MarkPage > fPageIndex) shown.Add(item);
			}
			return shown;
		}

		private Rectangle TabRect(int i, int count)
		{
			int h = MarkerHeight;
			if (count * (h + Spacing) > Height)
			{
				h = Math.Max(MarkerMinimumSize, Height / Math.Max(1, count) - Spacing);
			}
			return new Rectangle(0, i * (h + Spacing), Width - 1, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ArrayList shown = Shown();
			using (Font font = new Font(FontFamily.GenericSansSerif, 7))
			using (StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical))
			{
				for (int i = 0; i < shown.Count; i++)
				{
					MarkerItem item = (MarkerItem)shown[i];
					Rectangle r = TabRect(i, shown.Count);
					using (SolidBrush brush = new SolidBrush(Colors[item.ColorID % Colors.Length]))
					{
						e.Graphics.FillRectangle(brush, r);
					}
					e.Graphics.DrawRectangle(Pens.Gray, r);
					e.Graphics.DrawString((item.MarkPage + 1).ToString(), font, Brushes.Black, r, format);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (PickerMode || e.Button != MouseButtons.Left)
			{
				base.OnMouseDown(e);
				return;
			}
			ArrayList shown = Shown();
			for (int i = 0; i < shown.Count; i++)
			{
				if (TabRect(i, shown.Count).Contains(e.Location))
				{
					if (PageJump != null) PageJump(this, ((MarkerItem)shown[i]).MarkPage);
					return;
				}
			}
			// The main list stands at the side of the pages already read.
			if (MainList)
			{
				if (PageDownClick != null) PageDownClick(this, EventArgs.Empty);
			}
			else
			{
				if (PageUpClick != null) PageUpClick(this, EventArgs.Empty);
			}
		}
	}
}
