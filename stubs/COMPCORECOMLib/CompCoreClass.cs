// Stand-in for COMPCORECOMLib, the interop assembly of the CompCore COM library (CompCoreCom.dll),
// which cannot be had here. It holds only what SupportR3 calls: CompCoreClass packs one member
// file into an archive and unpacks it again. The archive is a zip file (System.IO.Compression),
// so it reads no archive made by the original library.
using System;
using System.IO;
using System.IO.Compression;

namespace COMPCORECOMLib
{
	public enum CmpKind
	{
		COMP_KIND_COPY_CHAL_OK,
	}

	public enum CmpError
	{
		COMP_ERROR_NONE,
		COMP_ERROR_FILE,	// a file could not be read or written, or the archive lacks the member
	}

	public class CompCoreClass
	{
		/// <summary>
		/// Packs folder\member, compressed, into a new archive folder\archive. The option is not
		/// used (callers pass 0).
		/// </summary>
		public CmpError DoEncode(string archive, string folder, string member, int option, CmpKind kind)
		{
			try
			{
				using (FileStream from = File.OpenRead(Path.Combine(folder, member)))
				using (ZipArchive zip = new ZipArchive(File.Create(Path.Combine(folder, archive)), ZipArchiveMode.Create))
				using (Stream to = zip.CreateEntry(member, CompressionLevel.Optimal).Open())
				{
					from.CopyTo(to);
				}
				return CmpError.COMP_ERROR_NONE;
			}
			catch (Exception)
			{
				return CmpError.COMP_ERROR_FILE;
			}
		}

		/// <summary>
		/// Unpacks the member of folder\archive into folder\member.
		/// </summary>
		public CmpError DoDecode(string archive, string folder, string member, int option)
		{
			try
			{
				using (ZipArchive zip = new ZipArchive(File.OpenRead(Path.Combine(folder, archive)), ZipArchiveMode.Read))
				{
					ZipArchiveEntry entry = zip.GetEntry(member);
					if (entry == null)
					{
						return CmpError.COMP_ERROR_FILE;
					}
					using (Stream from = entry.Open())
					using (FileStream to = File.Create(Path.Combine(folder, member)))
					{
						from.CopyTo(to);
					}
				}
				return CmpError.COMP_ERROR_NONE;
			}
			catch (Exception)
			{
				return CmpError.COMP_ERROR_FILE;
			}
		}
	}
}
