using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The base of the reader's windows (BookShelf, Viewer): the skin they are drawn with, the
	/// desktop and work area, and the move of a skinned, borderless window by its caption.
	/// </summary>
	public class R3BaseForm : Form
	{
		public delegate void UserMovedEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Raised when the user has dragged the window by its skin caption to another place.
		/// </summary>
		public event UserMovedEventHandler UserMoved;

		protected Win32API			API = new Win32API();
		protected SkinService		skinServer = null;
		protected bool				fSkinUsed = false;
		protected Rectangle			baseWorkSpace;			// 画面全体
		protected Rectangle			baseWorkSpaceTaskBar;	// 作業領域 (RECT: Width/Height = right/bottom)
		protected bool				FormDisposing = false;

		private bool				captionDrag = false;
		private Point				dragOffset;
		private Point				dragFrom;

		public SkinService SkinServer
		{
			get{return skinServer;}
		}

		/// <summary>
		/// The form keeps its own share of the given skin, so disposing this form's SkinServer
		/// leaves the skin to its other users.
		/// </summary>
		public void SetSkinServer(SkinService skin)
		{
			if (skinServer != null)
			{
				skinServer.Dispose();
			}
			skinServer = skin.Share();
		}

		/// <summary>
		/// A skinned window draws its own frame, so it has none from the system.
		/// </summary>
		public void SetSkinUsing(bool use)
		{
			fSkinUsed = use;
			if (use)
			{
				FormBorderStyle = FormBorderStyle.None;
			}
		}

		/// <summary>
		/// Reads the screen and the work area again; a maximized window then fills the work area
		/// (true) or the whole screen (false).
		/// </summary>
		protected void SetDeskTopSize(bool workArea)
		{
			baseWorkSpace = API.apiGetDeskTopSize(false);
			baseWorkSpaceTaskBar = API.apiGetDeskTopSize(true);
			Rectangle bounds = workArea ? Rectangle.FromLTRB(baseWorkSpaceTaskBar.X, baseWorkSpaceTaskBar.Y,
				baseWorkSpaceTaskBar.Width, baseWorkSpaceTaskBar.Height) : baseWorkSpace;
			if (MaximizedBounds != bounds)
			{
				MaximizedBounds = bounds;
			}
		}

		/// <summary>
		/// True when the screen size is not the one the last SetDeskTopSize read.
		/// </summary>
		protected bool IsDisplayChanged
		{
			get
			{
				return !baseWorkSpace.IsEmpty && API.apiGetDeskTopSize(false).Size != baseWorkSpace.Size;
			}
		}

		/// <summary>
		/// The client area inside the skin's frame.
		/// </summary>
		protected Rectangle GetWorkSpaceSize()
		{
			return skinServer.GetWorkSpaceRect(this);
		}

		protected virtual void OnUserMoved(EventArgs e)
		{
			if (UserMoved != null)
			{
				UserMoved(this, e);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (fSkinUsed && e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal
				&& e.Y < skinServer.GetCaptionHeight())
			{
				captionDrag = true;
				dragFrom = Location;
				dragOffset = new Point(Control.MousePosition.X - Left, Control.MousePosition.Y - Top);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (captionDrag)
			{
				Location = new Point(Control.MousePosition.X - dragOffset.X, Control.MousePosition.Y - dragOffset.Y);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (captionDrag)
			{
				captionDrag = false;
				if (Location != dragFrom)
				{
					OnUserMoved(EventArgs.Empty);
				}
			}
		}
	}
}
