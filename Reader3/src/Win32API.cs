/*
 * Wraps user32 calls for the viewer window and desktop. Window-style methods read the style with
 * GetWindowLong, set or clear bits, write it back with SetWindowLong, and most then call
 * apiShowWindow(IntPtr) so the new frame appears. Other methods change system-wide settings
 * (full-window drag, border width), report screen or work-area size, and hide or show the taskbar.
 * The only state kept is taskBarRect, filled when the taskbar is hidden.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	public class Win32API
	{
		/// <summary>
		/// Negative indices go straight to GetWindowLong/SetWindowLong; only STYLE and EXSTYLE are
		/// used by the methods below.
		/// </summary>
		private enum GWL {
			WINDPROC = -4,
			HINSTANCE = -6,
			HWNDPARENT = -8,
			STYLE = -16,
			EXSTYLE = -20,
			USERDATA = -21,
			ID = -12
		}
		/// <summary>
		/// Bit values meant to be OR-ed together for SetWindowPos, as apiShowWindow does.
		/// </summary>
		private enum SWP {
			NOSIZE = 0x0001,
			NOMOVE = 0x0002,
			NOZORDER = 0x0004,
			NOREDRAW = 0x0008,
			NOACTIVATE = 0x0010,
			FRAMECHANGED = 0x0020,
			SHOWWINDOW = 0x0040,
			HIDEWINDOW = 0x0080,
			NOCOPYBITS = 0x0100,
			NOOWNERZORDER = 0x0200,
			NOSENDCHANGING = 0x0400
		}
		/// <summary>
		/// Declared with UInt32 so style values combine with the uint WS_ constants without casts,
		/// including WS_POPUP's high bit.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern UInt32 GetWindowLong(IntPtr hWnd, GWL index);
		[DllImport("user32.dll")]
		private static extern UInt32 SetWindowLong(IntPtr hWnd, GWL index, UInt32 unValue);
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int cmd);
		[DllImport("user32.dll")]
		private static extern int GetSystemMetrics(int cmd);
		/// <summary>
		/// Four overloads of one function that differ only in how uiParam and pvParam are
		/// marshalled: bool for setting drag, ref bool for reading it, ref Rectangle for the work
		/// area, int for border width.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo( uint uiAction, bool uiParam, IntPtr pvParam , uint fWinIni);
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo( uint uiAction, uint uiParam, ref bool pvParam, uint fWinIni);
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo( uint uiAction, uint uiParam, ref Rectangle pvParam, uint fWinIni);
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo(  uint uiAction, int uiParam, IntPtr pvParam , uint fWinIni);
		[DllImport("user32.dll")]
		private static extern IntPtr FindWindow( string lpClassName , string lpWindowName );
		[DllImport("user32.dll")]
		private static extern bool GetWindowRect( IntPtr hWnd , ref Rectangle pRect );
		[DllImport("user32.dll")]
		private static extern bool MoveWindow ( IntPtr hWnd , int x , int y , int width , int height , bool repaint );
		[DllImport("user32.dll")]
		private static extern int GetKeyState( int nVirtKey );
		[DllImport("user32.dll")]
		private static extern UInt32 SetWindowPos(IntPtr hWnd,IntPtr hWndInsertAfter,int x,int y,int width,int height,SWP flags);

		//[~~~~ Window用Const ]--------------------------------------------------------

		private const uint WS_CAPTION = 0x00C00000;
		private const uint WS_SYSMENU = 0x00080000;
		private const uint WS_SIZEBOX = 0x00040000;
		private const uint WS_POPUP = 0x80000000;
		private const uint WS_CLIPSIBLINGS = 0x04000000;
		private const uint WS_MINIMIZEBOX = 0x00020000;
		private const uint WS_MAXIMIZEBOX = 0x00010000;
		private const uint WS_BORDER = 0x00800000;
		private const uint WS_OVERLAPPED = 0x00000000;
		private const uint WS_OVERLAPPEDWINDOW = 0x00CF0000;

		private const uint WS_EX_WINDOWEDGE = 0x00000100;
		private const uint WS_EX_CLIENTEDGE = 0x00000200;

		private const int SW_SHOWNORMAL = 1;

		private const int SW_HIDE = 0;
		private const int SM_CXSCREEN = 0;
		private const int SM_CYSCREEN = 1;
		private const int SM_CXFULLSCREEN = 16;
		private const int SM_CYFULLSCREEN = 17;
		private const uint SPI_GETWORKAREA = 48;
		private const uint SPI_SETDRAGFULLWINDOWS = 37;
		private const uint SPI_GETDRAGFULLWINDOWS = 38;
		private const uint SPI_SETBORDER = 6;

		/// <summary>
		/// Filled in RECT order by GetWindowRect, so its Width and Height hold the right and bottom
		/// edges.
		/// </summary>
		private Rectangle taskBarRect;

		/// <summary>
		/// Strips caption, sizing frame, border and edge styles for a frameless window; the change
		/// shows only after a frame refresh.
		/// </summary>
		public void apiSetWindowStyle ( IntPtr hWnd )
		{
			// ウィンドウスタイル変更（不要なボーダー、キャプションを削除）
			uint style = GetWindowLong( hWnd , GWL.STYLE );
			// Example: a WS_OVERLAPPEDWINDOW style of 0x00CF0000 becomes 0x000B0000, keeping only
			// the system menu, minimize and maximize bits.
			style = style & (~WS_CAPTION) & (~WS_SIZEBOX) & ~WS_BORDER ;
			SetWindowLong ( hWnd , GWL.STYLE , style );

			uint Exstyle = GetWindowLong( hWnd , GWL.EXSTYLE );
			Exstyle = Exstyle & ~WS_EX_WINDOWEDGE & ~WS_EX_CLIENTEDGE ;
			SetWindowLong ( hWnd , GWL.EXSTYLE , Exstyle );

		}
		
		public void apiSetSizeBox ( IntPtr hWnd , bool active )
		{
			uint style = GetWindowLong( hWnd , GWL.STYLE );
			if ( active )
			{
				// Adds the sizing frame and thin border back; other style bits are kept.
				style = style | WS_SIZEBOX | WS_BORDER ;
				SetWindowLong ( hWnd , GWL.STYLE , style );
				// The style change only takes effect after SWP_FRAMECHANGED, which apiShowWindow
				// sends.
				apiShowWindow ( hWnd );
			}
			else
			{
				// Only the sizing frame is cleared; WS_BORDER stays set if it was set.
				style =  style & (~WS_SIZEBOX);
				SetWindowLong ( hWnd , GWL.STYLE , style );
				apiShowWindow ( hWnd );
			}
		}

		public void apiShowSystemMenu ( IntPtr hWnd )
		{
			// メニューを表示
			uint style = GetWindowLong( hWnd , GWL.STYLE );
			style = style | WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX | WS_SIZEBOX | WS_BORDER ;
			SetWindowLong ( hWnd , GWL.STYLE , style );
			apiShowWindow ( hWnd );
		}

		/// <summary>
		/// Same styles as apiShowSystemMenu minus sizing and border, and no frame refresh, so the
		/// change waits for a later one.
		/// </summary>
		public void apiShowSystemMenuOnly ( IntPtr hWnd )
		{
			// メニューを表示
			uint style = GetWindowLong( hWnd , GWL.STYLE );
			style = style | WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX ;
			SetWindowLong ( hWnd , GWL.STYLE , style );
		}

		/// <summary>
		/// Only sets the menu, minimize and maximize bits and clears nothing, then refreshes the
		/// frame.
		/// </summary>
		public void apiNoBorder ( IntPtr hWnd )
		{
			// メニューを表示
			uint style = GetWindowLong( hWnd , GWL.STYLE );
			style = style | WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX ;
			SetWindowLong ( hWnd , GWL.STYLE , style );
			apiShowWindow ( hWnd );
		}

		public void apiShowWindow (IntPtr hWnd )
		{
			// Keeps position, size and Z order and only forces the non-client frame to be
			// recalculated.
			const SWP flag = SWP.NOMOVE|SWP.NOSIZE|SWP.NOZORDER|SWP.FRAMECHANGED;

			// ウィンドウの位置、サイズの更新
			SetWindowPos ( hWnd, IntPtr.Zero , 0,0,0,0,flag);
		}

		/// <summary>
		/// Passes cmd unchanged; ShowWindow returns whether the window was visible before the call,
		/// not whether the call succeeded.
		/// </summary>
		public bool apiShowWindow ( IntPtr hWnd , int cmd )
		{
			return ShowWindow ( hWnd , cmd );
		}

		/// <summary>
		/// Reads first so the system-wide setting is written only when it actually changes.
		/// </summary>
		public void apiSetFullDrag ( bool param )
		{
			bool state = apiGetFullDrag();
			if ( state != param )
			{
				// fWinIni 0 changes the setting for the session only, without writing the user
				// profile or broadcasting the change.
				SystemParametersInfo ( SPI_SETDRAGFULLWINDOWS , param , (IntPtr)0 , 0 );
			}
		}
		
		public bool apiGetFullDrag ()
		{
			bool isParam = false;
			// The result of the call is ignored, so a failed query reads as false.
			SystemParametersInfo ( SPI_GETDRAGFULLWINDOWS , 0 , ref isParam , 0 );
			return isParam;
		}

		public Rectangle apiGetDeskTopSize ( bool workarea )
		{
			// X and Y stay 0 in both branches unless the work-area call writes them.
			Rectangle retVal = new Rectangle ( 0 , 0 , 0 , 0 );
			if ( workarea )
			{
				// SPI_GETWORKAREA writes a RECT of left, top, right, bottom, so Width and Height
				// here hold right and bottom coordinates.
				SystemParametersInfo ( SPI_GETWORKAREA , 0 , ref retVal , 0 );
			}
			else
			{
				// Primary monitor only; on a 1920x1080 screen the result is (0, 0, 1920, 1080).
				retVal.Width = GetSystemMetrics ( SM_CXSCREEN );
				retVal.Height = GetSystemMetrics ( SM_CYSCREEN );
			}
			return retVal;
		}

		public void apiSetBorderWidth ( int bdWidth )
		{
			// bdWidth travels in uiParam; with fWinIni 0 the new width is not saved to the
			// profile.
			SystemParametersInfo ( SPI_SETBORDER , bdWidth , (IntPtr)0 , 0 );
		}

		public void apiTaskBarVisible ( bool visible )
		{
			IntPtr hWnd = IntPtr.Zero ;
			if ( visible )
			{
				// The taskbar handle is looked up on every call rather than cached.
				hWnd = FindWindow ( "Shell_TrayWnd", null ) ;
				ShowWindow ( hWnd , SW_SHOWNORMAL );
			}
			else
			{
				IntPtr hWnd2 = FindWindow ( "Shell_TrayWnd", null ) ;
				// The taskbar rectangle is saved before hiding; showing again does not use it.
				GetWindowRect ( hWnd2 , ref taskBarRect );
				ShowWindow ( hWnd2 , SW_HIDE );				
			}
		}

		public void apiWindowMax ( IntPtr hWnd )
		{
			// 3 is SW_MAXIMIZE for ShowWindow.
			ShowWindow ( hWnd , 3 );
		}

		public void apiWindowNormal ( IntPtr hWnd )
		{
			// SW_SHOWNORMAL restores from maximized or minimized.
			ShowWindow ( hWnd , SW_SHOWNORMAL );
		}


	}
}
