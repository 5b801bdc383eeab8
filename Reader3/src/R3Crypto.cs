using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Reader3
{
	/// <summary>
	/// The environment ID and the header of a book's key file (keyring\&lt;id&gt;.ck).
	/// The key file begins with one ASCII header line, "R3CK &lt;rental&gt; &lt;yyyyMMdd&gt;": rental 0 is
	/// a bought book, 1 a rental that ends after the given day. The key data follows the line.
	/// </summary>
	public class R3Crypto
	{
		private const string HEADER_MAGIC = "R3CK";

		private bool fCryptoReady = false;
		private int fRentalStatus = 0;

		public R3Crypto()
		{
		}

		public R3Crypto(string ckPath)
		{
			try
			{
				string line;
				using (StreamReader reader = new StreamReader(ckPath, Encoding.ASCII))
				{
					line = reader.ReadLine();
				}
				string[] header = line.Split(' ');
				if (header.Length == 3 && header[0] == HEADER_MAGIC)
				{
					bool rental = (header[1] == "1");
					DateTime lastDay = DateTime.ParseExact(header[2], "yyyyMMdd", CultureInfo.InvariantCulture);
					// 0: 購入 1: レンタル期間中 2: レンタル期限切れ
					fRentalStatus = !rental ? 0 : (DateTime.Today > lastDay ? 2 : 1);
					fCryptoReady = true;
				}
			}
			catch (Exception)
			{
				// 読めない鍵ファイルは未準備のまま
			}
		}

		/// <summary>
		/// True when the key file's header was read.
		/// </summary>
		public bool IsCryptoReady
		{
			get { return fCryptoReady; }
		}

		/// <summary>
		/// 0 for a bought book, 1 for a rental in its period, 2 for an expired rental.
		/// </summary>
		public int CkRentalStatusByHeader
		{
			get { return fRentalStatus; }
		}

		/// <summary>
		/// An ASCII ID of this machine and user: 16 hex digits of a hash of both names.
		/// </summary>
		public string GetEnvID()
		{
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + @"\" + Environment.UserName));
				return BitConverter.ToString(hash, 0, 8).Replace("-", "");
			}
		}
	}
}
