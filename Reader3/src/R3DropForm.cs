using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The viewer's zoom drop-down: a box for a typed percentage over a list whose first four
	/// items fit the page (whole, height, width, half width) and whose others are percentages.
	/// </summary>
	public class R3DropForm : Form
	{
		public delegate void SelectionChangedHandler(object sender, EventArgs e, int selIndex);
		public event SelectionChangedHandler SelectionChanged;

		public TextBox zoomTextBox;
		public ListBox dropListBox;

		public R3DropForm()
		{
			MessageService mes = MessageService.GetInstance();
			zoomTextBox = new TextBox();
			dropListBox = new ListBox();
			zoomTextBox.SetBounds(0, 0, 96, 20);
			dropListBox.SetBounds(0, 20, 96, 150);
			dropListBox.IntegralHeight = false;
			dropListBox.Items.AddRange(new object[] {
				mes.GetMessage("zm-FitAll"), mes.GetMessage("zm-FitHeight"), mes.GetMessage("zm-FitWidth"),
				mes.GetMessage("zm-FitHalfWidth"), "50%", "75%", "100%", "125%", "150%", "200%" });
			dropListBox.SelectedIndexChanged += new EventHandler(dropListBox_SelectedIndexChanged);
			Controls.Add(zoomTextBox);
			Controls.Add(dropListBox);
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new Size(96, 170);
			// The viewer reads the typed keys through the form's KeyPress.
			KeyPreview = true;
		}

		private void dropListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (dropListBox.SelectedIndex >= 0 && SelectionChanged != null)
			{
				SelectionChanged(this, e, dropListBox.SelectedIndex);
			}
		}
	}
}
