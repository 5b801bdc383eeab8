using System;
using System.Collections;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The row of shelf folder buttons, one per folder of FolderServer in its order. The chosen
	/// one stays pushed. Setting SelectedIndex always raises SelectedIndexChanged, also for the
	/// index already chosen, so that setting it again reloads the folder.
	/// </summary>
	public class FolderButtonList : Panel
	{
		private ArrayList buttons = new ArrayList();
		private int fSelectedIndex = -1;

		public event EventHandler SelectedIndexChanged;

		public int Count
		{
			get{return buttons.Count;}
		}

		public ImageButton this[int index]
		{
			get{return (ImageButton)buttons[index];}
		}

		public int SelectedIndex
		{
			get{return fSelectedIndex;}
			set
			{
				fSelectedIndex = value;
				for (int i = 0; i < buttons.Count; i++)
				{
					this[i].Status = (i == value) ? ImageButton.ButtonImages.Pushed : ImageButton.ButtonImages.Normal;
				}
				if (SelectedIndexChanged != null)
				{
					SelectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// A new button, 96 pixels wide, at the end of the row.
		/// </summary>
		public void Add(string caption)
		{
			ImageButton button = new ImageButton();
			button.Caption = caption;
			button.ShowText = true;
			button.PushedLock = true;
			button.TabStop = false;
			button.Index = buttons.Count;
			button.SetBounds(buttons.Count * 100, 0, 96, Height);
			button.Click += new EventHandler(button_Click);
			buttons.Add(button);
			Controls.Add(button);
			Width = buttons.Count * 100;
		}

		/// <summary>
		/// Enabling the row again shows the chosen button pushed once more.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (Enabled && fSelectedIndex >= 0 && fSelectedIndex < buttons.Count)
			{
				this[fSelectedIndex].Status = ImageButton.ButtonImages.Pushed;
			}
		}

		private void button_Click(object sender, EventArgs e)
		{
			SelectedIndex = ((ImageButton)sender).Index;
		}
	}
}
