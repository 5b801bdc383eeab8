using System;
using System.Collections;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// Orders list rows by the text of one sub-item; Descending reverses the order.
	/// </summary>
	public class ListViewItemSorter : IComparer
	{
		private int fColumn = 0;
		private SortOrder fOrder = SortOrder.Ascending;

		public int Column
		{
			get{return fColumn;}
			set{fColumn = value;}
		}

		public SortOrder Order
		{
			get{return fOrder;}
			set{fOrder = value;}
		}

		public int Compare(object x, object y)
		{
			int result = String.Compare(((ListViewItem)x).SubItems[fColumn].Text, ((ListViewItem)y).SubItems[fColumn].Text);
			return (fOrder == SortOrder.Descending) ? -result : result;
		}
	}
}
