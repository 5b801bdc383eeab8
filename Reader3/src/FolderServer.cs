using System;
using System.Collections;

namespace Reader3
{
	/// <summary>
	/// The shelf folders of one My Books: index 0 is the download folder, index 1 the library.
	/// Each folder keeps its book information in its own info subfolder. The ID "V2" would mark a
	/// folder of the older reader, whose layout differs.
	/// </summary>
	public class FolderServer
	{
		private ArrayList pathnames = new ArrayList();
		private ArrayList folderIDs = new ArrayList();

		public FolderServer(string myBooksPath)
		{
			AddFolder(myBooksPath + @"\download", "Download");
			AddFolder(myBooksPath, "Library");
		}

		private void AddFolder(string pathname, string folderID)
		{
			pathnames.Add(pathname);
			folderIDs.Add(folderID);
		}

		public int Count
		{
			get { return pathnames.Count; }
		}

		/// <summary>
		/// null for an index outside the list.
		/// </summary>
		public string GetFolderPathname(int index)
		{
			if (index < 0 || index >= pathnames.Count) return null;
			return (string)pathnames[index];
		}

		public string GetFolderID(int index)
		{
			if (index < 0 || index >= folderIDs.Count) return null;
			return (string)folderIDs[index];
		}

		/// <summary>
		/// The index of a folder, compared without case; -1 when it is not in the list.
		/// </summary>
		public int GetPathnameIndex(string pathname)
		{
			for (int i = 0; i < pathnames.Count; i++)
			{
				if (string.Compare((string)pathnames[i], pathname, true) == 0) return i;
			}
			return -1;
		}

		public void RemoveFolder(int index)
		{
			pathnames.RemoveAt(index);
			folderIDs.RemoveAt(index);
		}
	}
}
