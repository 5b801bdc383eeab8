using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace Reader3
{
	/// <summary>
	/// Reads the book records of a shelf folder: the UTF-16 "[Book] key=value" .inf files that
	/// RegisterBook writes into the folder's info folder.
	/// </summary>
	public class BookInfoServer
	{
		/// <summary>
		/// One record. A field whose key is missing is ""; a record that cannot be read has every
		/// field "", so its Id is "" too.
		/// </summary>
		public class InfStruct
		{
			public string BookName = "";
			public string WriterName = "";
			public string AccDate = "";			// LstAccess
			public string Comment = "";
			public string Id = "";
			public string File = "";
			public string Page = "";
			public string ISBN = "";
			public string PublisherName = "";
			public string SeriesName = "";
			public string BookClassID = "";
			public string BookDate = "";
			public string ReadFinish = "";
			public string BookNameK = "";
			public string WriterNameK = "";
			public string FolderName = "";
		}

		private string infoPath;

		public BookInfoServer(string folder, bool v2Org)
		{
			infoPath = new InfoFolderService(folder, v2Org).GetInfoFolderPath();
		}

		/// <summary>
		/// Adds the names (without folder) of the info files that match the pattern, in name order.
		/// Throws when the info folder cannot be read.
		/// </summary>
		public void GetInfoFiles(string pattern, ref ArrayList files)
		{
			string[] names = Directory.GetFiles(infoPath, pattern);
			Array.Sort(names, StringComparer.OrdinalIgnoreCase);
			foreach (string name in names)
			{
				files.Add(Path.GetFileName(name));
			}
		}

		/// <summary>
		/// One InfStruct for each info file name of the list, in the same order.
		/// </summary>
		public ArrayList GetInfFilesStruct(ArrayList files)
		{
			ArrayList list = new ArrayList();
			foreach (string name in files)
			{
				InfStruct inf = new InfStruct();
				try
				{
					Reader3.DM.Attribute attr = new Reader3.DM.Attribute();
					attr.LoadFromIni(infoPath + @"\" + name, "UTF-16");
					inf.BookName = Value(attr, "BookName");
					inf.WriterName = Value(attr, "WriterName");
					inf.AccDate = Value(attr, "LstAccess");
					inf.Comment = Value(attr, "Comment");
					inf.Id = Value(attr, "Id");
					inf.File = Value(attr, "File");
					inf.Page = Value(attr, "Page");
					inf.ISBN = Value(attr, "ISBN");
					inf.PublisherName = Value(attr, "PublisherName");
					inf.SeriesName = Value(attr, "SeriesName");
					inf.BookClassID = Value(attr, "BookClassID");
					inf.BookDate = Value(attr, "BookDate");
					inf.ReadFinish = Value(attr, "ReadFinish");
					inf.BookNameK = Value(attr, "BookNameK");
					inf.WriterNameK = Value(attr, "WriterNameK");
					inf.FolderName = Value(attr, "FolderName");
					// The viewer keeps the read-finish stamp and the last access in <id>.xml
					// beside the record (ViewerEnvService).
					string env = infoPath + @"\" + inf.Id + ".xml";
					if (inf.Id.Length != 0 && System.IO.File.Exists(env))
					{
						ViewerEnvService viewerEnv = new ViewerEnvService();
						viewerEnv.LoadEnvXml(env);
						inf.ReadFinish = viewerEnv.ReadFinish ? "true" : "";
						if (viewerEnv.LastAccess.Length >= 10)
						{
							inf.AccDate = viewerEnv.LastAccess.Substring(0, 10);
						}
					}
				}
				catch (Exception)
				{
					inf = new InfStruct();
				}
				list.Add(inf);
			}
			return list;
		}

		private static string Value(Reader3.DM.Attribute attr, string key)
		{
			string value = attr.GetValue(key);
			return (value == null) ? "" : value;
		}

		/// <summary>
		/// The day (yyyy/MM/dd) the book's key came into the keyring; for a book without a key, the
		/// day its record was written; "" when neither exists.
		/// </summary>
		public string GetBuyDate(string id)
		{
			string[] files = { UserPreference.GetInstance().m_KeyringPath + @"\" + id + ".ck", infoPath + @"\" + id + ".inf" };
			foreach (string file in files)
			{
				if (System.IO.File.Exists(file))
				{
					return System.IO.File.GetLastWriteTime(file).ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo);
				}
			}
			return "";
		}
	}
}
