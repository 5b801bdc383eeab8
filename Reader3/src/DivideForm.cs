using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The small marker the viewer shows for a moment after a strip step: the page as an outline
	/// cut in strips (two in Wide2, three in Wide3; across the page in the rotated styles) with
	/// the strip in view filled. It never takes the focus from the viewer.
	/// </summary>
	public class DivideForm : Form
	{
		private Viewer.BookViewStyles fMode = Viewer.BookViewStyles.Dual;
		private int fStep = 0;

		public DivideForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.DimGray;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Size = new Size(48, 88);
		}

		protected override bool ShowWithoutActivation
		{
			get{return true;}
		}

		public void SetLocation(Viewer.BookViewStyles mode, int step)
		{
			fMode = mode;
			fStep = step;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int count = (fMode == Viewer.BookViewStyles.Wide2) ? 2 : (fMode == Viewer.BookViewStyles.Wide3) ? 3 : 1;
			Rectangle page = new Rectangle(6, 6, Width - 13, Height - 13);
			e.Graphics.FillRectangle(Brushes.White, page);
			for (int i = 0; i < count; i++)
			{
				Rectangle strip = new Rectangle(page.X, page.Y + page.Height * i / count, page.Width, page.Height / count);
				if (i == fStep)
				{
					e.Graphics.FillRectangle(Brushes.SteelBlue, strip);
				}
				e.Graphics.DrawRectangle(Pens.Black, strip);
			}
		}
	}
}
