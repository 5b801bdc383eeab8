/*
 * Owner-draws and measures the book-info menu items, and declares the helper that runs a Viewer on
 * its own thread, plus the enums the Viewer form uses. The measure handler and the draw handler
 * build the same 12-pixel MS UI Gothic font, so the measured size matches the drawn text.
 * ViewerThread gives each new Viewer its own thread and message loop.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Management;

using System.Windows.Forms;
using System.Reflection;

using Reader3.DM;

namespace Reader3
{
	/// <summary>
	/// フォームのクラスです。
	/// </summary>
	public partial class Viewer : R3BaseForm
	{

		//[ Menu Drow ]--------------------------------------------------------------

		void menuItemBookInfo_DrawItem ( 
			System.Object sender, 
			System.Windows.Forms.DrawItemEventArgs e )
		{

			// Both check icons are read from embedded resources on every paint and disposed at the
			// end, so nothing is kept between draws.
			Assembly myAssembly= Assembly.GetExecutingAssembly();
			System.Drawing.Icon check = new Icon ( myAssembly.GetManifestResourceStream ( "Reader3.res.check.ico" ));
			System.Drawing.Icon checkGray = new Icon ( myAssembly.GetManifestResourceStream ( "Reader3.res.checkGray.ico" ));

			e.DrawBackground () ;
			Font defFont = new Font ( "MS UI Gothic", 12, System.Drawing.FontStyle.Regular,   System.Drawing.GraphicsUnit.Pixel ); 
			MenuItem item = (MenuItem)sender ;

			// Disabled wins over selected: a disabled item that is also highlighted still gets the
			// menu background, gray text and the gray check icon.
			if (((e.State & DrawItemState.Disabled) == DrawItemState.Disabled))
			{
				//disabled.
				e.Graphics.FillRectangle( 
					SystemBrushes.Menu , 
					e.Bounds ) ;
				e.Graphics.DrawString( item.Text , defFont , 
					SystemBrushes.GrayText ,
					e.Bounds.Left+ICONOFFSET,e.Bounds.Top+1 ) ;		
				if ( item.Checked )
				{
					e.Graphics.DrawIcon(checkGray, 0, e.Bounds.Top);
				}
			}
			else if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
			{
				//not selected.
				e.Graphics.FillRectangle( 
					SystemBrushes.Menu , 
					e.Bounds ) ;
				e.Graphics.DrawString( item.Text , defFont , 
					SystemBrushes.MenuText ,
					e.Bounds.Left+ICONOFFSET,e.Bounds.Top+1 ) ;		
				if ( item.Checked )
				{
					e.Graphics.DrawIcon(check, 0, e.Bounds.Top);
				}
			}
			else
			{
				//active.
				e.Graphics.FillRectangle( 
					SystemBrushes.Highlight , 
					e.Bounds ) ;
				e.Graphics.DrawString( item.Text , defFont ,
					SystemBrushes.HighlightText ,
					e.Bounds.Left+ICONOFFSET,e.Bounds.Top+1  ) ;
				if ( item.Checked )
				{
					e.Graphics.DrawIcon(check, 0, e.Bounds.Top);
				}
			}
			e.DrawFocusRectangle () ;
			defFont.Dispose();
			check.Dispose();
			checkGray.Dispose();
		}

		void menuItemBookInfo_MeasureItem ( 
			System.Object sender, 
			System.Windows.Forms.MeasureItemEventArgs e )
		{
			Font defFont = new Font ( "MS UI Gothic", 12, System.Drawing.FontStyle.Regular,   System.Drawing.GraphicsUnit.Pixel ); 
			MenuItem item = (MenuItem)sender ;
			SizeF sizef = e.Graphics.MeasureString ( item.Text , defFont ) ;
			// Convert.ToInt32 rounds to the nearest integer rather than truncating, e.g. a
			// measured height of 14.6 becomes 15.
			e.ItemHeight = Convert.ToInt32( sizef.Height ) ;
			e.ItemWidth = Convert.ToInt32( sizef.Width ) ;
			defFont.Dispose();
		}



		/// <summary>
		/// One static list shared by every Viewer instance, whichever thread created it.
		/// </summary>
		public static ArrayList staticViewerList = new ArrayList();

		private class ViewerThread
		{
			private Thread m_ViewerThread;
			private string m_JallelixFilename;

			public ViewerThread ( string jallelixFilename )
			{
				CreateViewer ( jallelixFilename );
			}

			public void CreateViewer ( string jallelixFilename )
			{
				// The file name is stored before Start so ViewerProc can read it on the new
				// thread; calling CreateViewer again starts a second thread and overwrites both
				// fields.
				m_JallelixFilename = jallelixFilename;
				m_ViewerThread = new Thread ( new ThreadStart ( ViewerProc ));
				m_ViewerThread.Name = "ViewerProc";
				m_ViewerThread.Start ();
			}

			private void ViewerProc ()
			{
				// Application.Run blocks this thread until the form closes, and because the thread
				// is not marked as background it keeps the process alive while the window is open.
				Application.Run ( new Viewer ( m_JallelixFilename , null , false ));
			}
		}

		public enum BaloonState { AddMode, FlyMode, ShowMode, HideMode };

		public enum BookViewStyles { Dual, Single, Left , Right , Wide3 , Wide2 };

		private enum PageState { Top , Middle , Last , Okuzuke };
		private enum FitType { All , Width , Height , WidthHalf };
		private enum ScreenType { WorkSpace , Main , Sub };
	}
}
