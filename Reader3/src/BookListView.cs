using System;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The shelf's list. It is as tall as its rows and is scrolled by its tray moving its Top, so
	/// it shows no scroll bar; the wheel is handed on as MouseWheelEx.
	/// </summary>
	public class BookListView : ListView
	{
		public event MouseEventHandler MouseWheelEx;

		/// <summary>
		/// The height of one row (the first row's; the font's while the list is empty).
		/// </summary>
		public int ItemHeight
		{
			get
			{
				if (Items.Count == 0)
				{
					return Font.Height;
				}
				return GetItemRect(0).Height;
			}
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
