using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Reader3.DM
{
	/// <summary>
	/// The key=value entries of an .inf file (INI form, "[Book]" and the lines under it). Keys
	/// are compared without case; the first entry of a key counts.
	/// </summary>
	public class Attribute
	{
		private Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public void LoadFromIni(string path, string encodingName)
		{
			values.Clear();
			foreach (string line in File.ReadAllLines(path, Encoding.GetEncoding(encodingName)))
			{
				int pos = line.IndexOf('=');
				if (pos <= 0)
				{
					continue;
				}
				string key = line.Substring(0, pos).Trim();
				if (!values.ContainsKey(key))
				{
					values[key] = line.Substring(pos + 1).Trim();
				}
			}
		}

		/// <summary>
		/// null when the file has no such key.
		/// </summary>
		public string GetValue(string key)
		{
			return (string)values[key];
		}
	}
}
