/*
 * Shows a text, or a grid of cells, in a skinned panel that may be taller than the box, with an
 * optional scroll bar. UpdateGrid counts the rows: the number of grid rows, or how many
 * font-height lines the wrapped Text needs. UpdateScrollBar then limits BeginRow to the rows that
 * can still scroll. OnPaint draws from BeginRow down, moving the text up or starting the grid at
 * that row. Changes to the text, size, ShowRows or GridMode trigger a new count, while a scroll
 * bar's ValueChanged sets BeginRow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// Text over a skinned panel: its Text wrapped into rows, or in GridMode a grid of cells. Of
	/// RowMax rows, ShowRows are seen from BeginRow on; an attached ImageScrollBar moves BeginRow.
	/// </summary>
	public class ImageCaptionBox : ImagePanel
	{
		/// <summary>
		/// The first visible row; UpdateScrollBar limits it to between 0 and RowMax minus ShowRows.
		/// </summary>
		private int					fBeginRow = 0;
		private int					fRowMax = 0;
		private int					fShowRows = 1;
		private int					fCaret = 0;
		private bool				fGridMode = false;
		private StringAlignment		fTextAlignment = StringAlignment.Near;
		private ImageScrollBar		fScrollBar;
		private string[,]			cells = new string[0, 0];
		private int[]				columnWidths = new int[0];
		private int					rowHeight = 16;

		#region プロパティ
		public int BeginRow
		{
			get{return fBeginRow;}
			set
			{
				fBeginRow = value;
				Invalidate();
			}
		}
		/// <summary>
		/// A value set here is replaced at the next UpdateGrid.
		/// </summary>
		public int RowMax
		{
			get{return fRowMax;}
			set{fRowMax = value;}
		}
		public int ShowRows
		{
			get{return fShowRows;}
			set
			{
				fShowRows = value;
				UpdateGrid();
			}
		}
		public int Caret
		{
			get{return fCaret;}
			set{fCaret = value;}
		}
		public bool GridMode
		{
			get{return fGridMode;}
			set
			{
				fGridMode = value;
				UpdateGrid();
			}
		}
		public StringAlignment TextAlignment
		{
			get{return fTextAlignment;}
			set
			{
				fTextAlignment = value;
				Invalidate();
			}
		}
		public ImageScrollBar ScrollBar
		{
			get{return fScrollBar;}
			set
			{
				// The handler is removed from the old bar so that it no longer moves this box.
				if (fScrollBar != null)
				{
					fScrollBar.ValueChanged -= new ImageScrollBar.ValueChangedEventHandler(ScrollBar_ValueChanged);
				}
				fScrollBar = value;
				if (fScrollBar != null)
				{
					// One scroll step moves one row.
					fScrollBar.LargeChange = 1;
					fScrollBar.ValueChanged += new ImageScrollBar.ValueChangedEventHandler(ScrollBar_ValueChanged);
				}
				UpdateScrollBar();
			}
		}
		#endregion

		#region グリッド
		/// <summary>
		/// A new, empty grid.
		/// </summary>
		public void SetGridSize(int rows, int cols)
		{
			// Every cell starts as "" and every column width as 0; RowMax follows only at the next
			// UpdateGrid.
			cells = new string[rows, cols];
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					cells[r, c] = "";
				}
			}
			columnWidths = new int[cols];
		}
		public void SetRowHeight(int height)
		{
			rowHeight = height;
		}
		public void SetColumnWidth(int col, int width)
		{
			columnWidths[col] = width;
		}
		public void SetCellText(int row, int col, string text)
		{
			cells[row, col] = text;
			Invalidate();
		}

		/// <summary>
		/// Counts the rows again (grid rows, or the wrapped rows of Text) and sets the scroll bar
		/// to them.
		/// </summary>
		public void UpdateGrid()
		{
			if (fGridMode)
			{
				fRowMax = cells.GetLength(0);
			}
			else
			{
				// The width matches the drawing area, 2 pixels in from each side. Max(1, …) keeps
				// the measuring width positive in a very narrow box.
				Size size = TextRenderer.MeasureText(Text, Font, new Size(Math.Max(1, Width - 4), 0), TextFormatFlags.WordBreak);
				// Rounds up to whole lines: a measured height of 50 at a 16-pixel font gives
				// (50+15)/16 = 4 rows.
				fRowMax = (Text.Length == 0) ? 0 : (size.Height + Font.Height - 1) / Font.Height;
			}
			UpdateScrollBar();
			Invalidate();
		}

		private void UpdateScrollBar()
		{
			if (fScrollBar == null) return;
			// With 10 rows and 3 shown, max is 7. When all rows fit, max is 0 and the bar is
			// disabled.
			int max = Math.Max(0, fRowMax - fShowRows);
			if (fBeginRow > max)
			{
				fBeginRow = max;
			}
			fScrollBar.Maximum = max;
			fScrollBar.Value = fBeginRow;
			fScrollBar.Enabled = max > 0;
		}

		private void ScrollBar_ValueChanged(object sender, EventArgs e)
		{
			BeginRow = fScrollBar.Value;
		}
		#endregion

		#region 描画
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			UpdateGrid();
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateGrid();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!(fCanExpose && fHaveSkin))
			{
				using (SolidBrush back = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(back, ClientRectangle);
				}
			}
			base.OnPaint(e);
			using (SolidBrush fore = new SolidBrush(ForeColor))
			using (StringFormat format = new StringFormat())
			{
				if (fGridMode)
				{
					DrawGrid(e.Graphics, fore, format);
				}
				else
				{
					// A single row sits in the middle of the box; more rows run from the top.
					format.Alignment = fTextAlignment;
					format.LineAlignment = (fRowMax <= 1) ? StringAlignment.Center : StringAlignment.Near;
					// Moves the text up by the hidden rows. With BeginRow 2 and a 16-pixel font,
					// top is -32 and the area grows by 32 so the lower rows still fit.
					float top = (fRowMax <= 1) ? 0 : -fBeginRow * Font.Height;
					e.Graphics.DrawString(Text, Font, fore, new RectangleF(2, top, Width - 4, Height - top), format);
				}
			}
		}

		private void DrawGrid(Graphics g, Brush fore, StringFormat format)
		{
			format.FormatFlags = StringFormatFlags.NoWrap;
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.LineAlignment = StringAlignment.Center;
			// Stops at the last grid row even if ShowRows reaches further.
			int last = Math.Min(cells.GetLength(0), fBeginRow + fShowRows);
			for (int r = fBeginRow; r < last; r++)
			{
				int x = 2;
				for (int c = 0; c < columnWidths.Length; c++)
				{
					// Row r is drawn in slot r - BeginRow. Text longer than its column is cut off
					// with an ellipsis.
					g.DrawString(cells[r, c], Font, fore,
						new RectangleF(x, (r - fBeginRow) * rowHeight, columnWidths[c], rowHeight), format);
					x += columnWidths[c];
				}
			}
		}
		#endregion
	}
}
