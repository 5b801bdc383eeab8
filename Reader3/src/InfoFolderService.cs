using System;

namespace Reader3
{
	/// <summary>
	/// Where a shelf folder keeps its book records (.inf), thumbnails and custom order.
	/// </summary>
	public class InfoFolderService
	{
		private string infoFolder;

		/// <summary>
		/// v2Org marks a folder of the 2.0 reader. Its layout is not known and FolderServer gives
		/// no folder that ID, so such a folder is read like any other.
		/// </summary>
		public InfoFolderService(string folder, bool v2Org)
		{
			infoFolder = folder + @"\info";
		}

		public string GetInfoFolderPath()
		{
			return infoFolder;
		}
	}
}
