/*
 * Flag enums holding Win32 window style and extended window style bit values, so styles can be
 * combined with bitwise OR.
 */
using System;
using System.Windows.Forms;

namespace Reader3
{
	[FlagsAttribute]
	public enum WindowStyleFlags : uint
	{
		WS_OVERLAPPED = 0U,
		WS_POPUP = 2147483648U,
		WS_CHILD = 1073741824U,
		WS_MINIMIZE = 536870912U,
		WS_VISIBLE = 268435456U,
		WS_DISABLED = 134217728U,
		WS_CLIPSIBLINGS = 67108864U,
		WS_CLIPCHILDREN = 33554432U,
    WS_MAXIMIZE = 16777216U,
		WS_BORDER = 8388608U,
		WS_DLGFRAME = 4194304U,
		WS_VSCROLL = 2097152U,
		WS_HSCROLL = 1048576U,
		WS_SYSMENU = 524288U,
		WS_THICKFRAME = 262144U,
		WS_GROUP = 131072U,
		WS_TABSTOP = 65536U,
		/// <summary>
		/// These share their bits with WS_GROUP and WS_TABSTOP, so a bit test cannot tell the two
		/// members of each pair apart.
		/// </summary>
		WS_MINIMIZEBOX = 131072U,
		WS_MAXIMIZEBOX = 65536U
	}

	[FlagsAttribute]
	public enum ExtendedWindowStyleFlags
	{
		WS_EX_DLGMODALFRAME = 1,
		WS_EX_NOPARENTNOTIFY = 4,
		WS_EX_TOPMOST = 8,
		WS_EX_ACCEPTFILES = 16,
		WS_EX_TRANSPARENT = 32,
		WS_EX_MDICHILD = 64,
		WS_EX_TOOLWINDOW = 128,
		WS_EX_WINDOWEDGE = 256,
		WS_EX_CLIENTEDGE = 512,
		WS_EX_CONTEXTHELP = 1024,
		WS_EX_RIGHT = 4096,
		/// <summary>
		/// Zero-valued members are the defaults; a bit test against them always yields 0, so they
		/// can only be detected by the absence of the opposite flag.
		/// </summary>
		WS_EX_LEFT = 0,
		WS_EX_RTLREADING = 8192,
		WS_EX_LTRREADING = 0,
		WS_EX_LEFTSCROLLBAR = 16384,
		WS_EX_RIGHTSCROLLBAR = 0,
		WS_EX_CONTROLPARENT = 65536,
		WS_EX_STATICEDGE = 131072,
		WS_EX_APPWINDOW = 262144,
		WS_EX_LAYERED = 524288,
		WS_EX_NOINHERITLAYOUT = 1048576,
		WS_EX_LAYOUTRTL = 4194304,
		WS_EX_COMPOSITED = 33554432,
		WS_EX_NOACTIVATE = 134217728
	}
}
