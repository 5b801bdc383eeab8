using System;
using System.IO;

namespace Reader3
{
	/// <summary>
	/// The single-instance guard. A named Mutex is not shared between processes under Mono, so
	/// the guard is a lock on a file in the system-info folder: it holds between processes on
	/// Windows and under Mono alike, and ends with the process that holds it.
	/// </summary>
	public class MutexService
	{
		private const string LOCK_FILENAME = "reader3.lock";

		static MutexService s_MutexService;

		private FileStream lockFile = null;

		/// <summary>
		/// The guard of this process; null while another process holds it.
		/// </summary>
		public static MutexService GetInstance()
		{
			if (s_MutexService == null)
			{
				MutexService service = new MutexService();
				if (service.lockFile != null)
				{
					s_MutexService = service;
				}
			}
			return s_MutexService;
		}

		private MutexService()
		{
			string path = UserPreference.GetInstance().m_SystemInfofolder + @"\" + LOCK_FILENAME;
			FileStream fs = null;
			try
			{
				fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				fs.Lock(0, 1);
				lockFile = fs;
			}
			catch (IOException)
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		public void Close()
		{
			if (lockFile != null)
			{
				lockFile.Close();
				lockFile = null;
			}
			s_MutexService = null;
		}
	}
}
