using System;

namespace Reader3
{
	/// <summary>
	/// Role 的摘要说明。
	/// </summary>
	public class Role
	{
		public Role()
		{
		}

		public  bool IsWin98ME()
		{
			System.OperatingSystem osInfo = System.Environment.OSVersion;
			// Win32Windows is the platform ID of the 9x/ME family.
			if (osInfo.Platform != PlatformID.Win32Windows)
				return false;
			return true;
		}
	
		public bool IsVista()
		{
			System.OperatingSystem osInfo = System.Environment.OSVersion;
			System.Version verinfo = osInfo.Version;
			// Major version 6 or higher counts as Vista or later.
			if (verinfo.Major < 6)
				return false;
			return true;
		}

		
		public bool IsXP_After()
		{
			System.OperatingSystem osInfo = System.Environment.OSVersion;
			System.Version verinfo = osInfo.Version;
			// Versions 6 and above return true; among 5.x every minor from 1 (XP) on does, 5.2
			// (XP x64, Server 2003) too, so only 5.0 returns false.
			if (verinfo.Major >= 6)
				return true;
			if (verinfo.Major != 5)
				return false;
			if (verinfo.Minor == 0)
				return false;
			if (verinfo.Minor >= 1)
				return true;
			return false;
		}

		/// <summary>
		/// 判断是否管理员账户
		/// </summary>
		public bool IsAdmin()
		{
			// 9x/ME has no Windows account roles, so the user is always treated as administrator
			// there.
			if (IsWin98ME())
				return true;
			System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
			
			System.Security.Principal.WindowsPrincipal principal  = new System.Security.Principal.WindowsPrincipal(identity);
			// The built-in role, not its English name, which other languages of Windows spell otherwise.
			if (!principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
			{
				return false;
			}

			return true;
			
		}
	}
}
