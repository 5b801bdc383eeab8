using System;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The reader's folders. My Books is the registry's MyBooksPath (AppRegistry), else the
	/// per-user default under My Documents; the other folders lie inside it and are created here
	/// when missing.
	/// </summary>
	public class UserPreference
	{
		static UserPreference s_UserPreference;

		public string m_ApplicationPath;	// 実行ファイルのフォルダ
		public string m_LibraryPath;		// My Books（ライブラリ）
		public string m_InfoPath;			// 書籍情報 (.inf, .bmp)
		public string m_KeyringPath;		// 鍵ファイル (.ck, .pk, .inf)
		public string m_DownloadPath;		// ダウンロード (info, temp)
		public string m_SystemInfofolder;	// profile.xml, reader3.log

		public static UserPreference GetInstance()
		{
			if (s_UserPreference == null)
			{
				s_UserPreference = new UserPreference();
			}
			return s_UserPreference;
		}

		public UserPreference()
		{
			m_ApplicationPath = Path.GetDirectoryName(Application.ExecutablePath);

			m_LibraryPath = AppRegistry.GetMyBooksPath();
			if (m_LibraryPath.Length == 0)
			{
				string doc = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				m_LibraryPath = doc + @"\JALLELIX\BookReader3J\" + Environment.UserName + @"\My Books";
			}
			m_InfoPath = m_LibraryPath + @"\info";
			m_KeyringPath = m_LibraryPath + @"\keyring";
			m_DownloadPath = m_LibraryPath + @"\download";
			m_SystemInfofolder = m_LibraryPath + @"\systeminfofolder";

			string[] folders = { m_InfoPath, m_KeyringPath, m_DownloadPath + @"\info", m_DownloadPath + @"\temp", m_SystemInfofolder };
			foreach (string folder in folders)
			{
				Directory.CreateDirectory(folder);
			}
		}

		/// <summary>
		/// Clears the read-only flag of an existing file. Returns true when the file stays
		/// read-only; a missing file gives false.
		/// </summary>
		public bool RejectReadOnly(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					FileAttributes attr = File.GetAttributes(path);
					if ((attr & FileAttributes.ReadOnly) != 0)
					{
						File.SetAttributes(path, attr & ~FileAttributes.ReadOnly);
					}
				}
				return false;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
