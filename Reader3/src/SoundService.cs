using System;
using System.IO;
using System.Media;

namespace Reader3
{
	/// <summary>
	/// The page-turn sound: a wave file played without waiting. A missing file or a machine
	/// without sound plays nothing.
	/// </summary>
	public class SoundService
	{
		private SoundPlayer player = null;

		public SoundService(string waveFile)
		{
			try
			{
				if (File.Exists(waveFile))
				{
					player = new SoundPlayer(waveFile);
					player.Load();
				}
			}
			catch (Exception)
			{
				player = null;
			}
		}

		public void Play()
		{
			try
			{
				if (player != null)
				{
					player.Play();
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
