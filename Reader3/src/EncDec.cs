using System;
using System.Security.Cryptography;
using System.Text;

namespace Reader3
{
	/// <summary>
	/// Text encryption for settings and data files: AES over the UTF-8 text with a key made from
	/// the key string, carried as Base64 with the IV in front.
	/// </summary>
	public class EncDec
	{
		public string EncryptString(string plain, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = KeyBytes(key);
				byte[] data = Encoding.UTF8.GetBytes(plain);
				byte[] enc = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
				byte[] all = new byte[aes.IV.Length + enc.Length];
				aes.IV.CopyTo(all, 0);
				enc.CopyTo(all, aes.IV.Length);
				return Convert.ToBase64String(all);
			}
		}

		/// <summary>
		/// Returns "" when the text is not something EncryptString made with this key.
		/// </summary>
		public string DecryptString(string cipher, string key)
		{
			try
			{
				byte[] all = Convert.FromBase64String(cipher);
				using (Aes aes = Aes.Create())
				{
					aes.Key = KeyBytes(key);
					byte[] iv = new byte[aes.IV.Length];
					Array.Copy(all, iv, iv.Length);
					aes.IV = iv;
					byte[] data = aes.CreateDecryptor().TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
					return Encoding.UTF8.GetString(data);
				}
			}
			catch (Exception)
			{
				return "";
			}
		}

		public string StringToBase64StringWithEncode(string text, string encodingName)
		{
			return Convert.ToBase64String(Encoding.GetEncoding(encodingName).GetBytes(text));
		}

		private byte[] KeyBytes(string key)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
			}
		}
	}
}
