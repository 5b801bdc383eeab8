using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// A shelf folder's custom book order: the info file names, one a line (UTF-8), in
	/// &lt;info folder&gt;\custom.lst.
	/// </summary>
	public class CustomListServer
	{
		private string folder;
		private bool v2Org;
		private string infoPath;
		private string listFile;

		public CustomListServer(string folder, bool v2Org)
		{
			this.folder = folder;
			this.v2Org = v2Org;
			infoPath = new InfoFolderService(folder, v2Org).GetInfoFolderPath();
			listFile = infoPath + @"\custom.lst";
		}

		public bool IsCustomListExists()
		{
			return File.Exists(listFile);
		}

		/// <summary>
		/// Adds the info file names in the saved order. Names whose file is gone are left out;
		/// records added since the order was saved follow it, in name order.
		/// </summary>
		public void LoadListToArray(ref ArrayList files)
		{
			ArrayList listed = new ArrayList();
			foreach (string name in File.ReadAllLines(listFile, Encoding.UTF8))
			{
				if (name.Length != 0 && File.Exists(infoPath + @"\" + name) && !listed.Contains(name.ToLower()))
				{
					files.Add(name);
					listed.Add(name.ToLower());
				}
			}
			ArrayList rest = new ArrayList();
			new BookInfoServer(folder, v2Org).GetInfoFiles("*.inf", ref rest);
			foreach (string name in rest)
			{
				if (!listed.Contains(name.ToLower())) files.Add(name);
			}
		}

		/// <summary>
		/// Saves the rows' order: each row's Id (sub-item 5, the info file's name without .inf).
		/// False when the file cannot be written.
		/// </summary>
		public bool SaveListToFile(ListView listView)
		{
			try
			{
				StringBuilder text = new StringBuilder();
				foreach (ListViewItem item in listView.Items)
				{
					text.Append(item.SubItems[5].Text + ".inf\r\n");
				}
				File.WriteAllText(listFile, text.ToString(), Encoding.UTF8);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
