using System;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// A chapter item of the viewer's book menu: the page it jumps to.
	/// </summary>
	public class R3MenuItem : MenuItem
	{
		private int fPageIndex = 0;

		public R3MenuItem(string text, EventHandler onClick) : base(text, onClick)
		{
		}

		public int PageIndex
		{
			get{return fPageIndex;}
			set{fPageIndex = value;}
		}
	}
}
