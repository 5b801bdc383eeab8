using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The page-turn cursors of the viewer's work panel (R3Panel). The stock pan cursors stand for
	/// the cursor art, which is missing: the turn arrows point left and right, or down and up where
	/// the Left and Right view styles split the panel top and bottom.
	/// </summary>
	public class CursorService
	{
		public enum CursorType { Left, Right, Screen, Cross }

		private static CursorService s_CursorService;
		private bool fBusy = false;

		public static CursorService GetInstance()
		{
			if (s_CursorService == null)
			{
				s_CursorService = new CursorService();
			}
			return s_CursorService;
		}

		/// <summary>
		/// While set, R3Panel leaves the cursor as it is.
		/// </summary>
		public bool Busy
		{
			get{return fBusy;}
			set{fBusy = value;}
		}

		public Cursor GetCursorFont(CursorType type, Viewer.BookViewStyles style)
		{
			switch (type)
			{
				case CursorType.Left:
					if (style == Viewer.BookViewStyles.Left) return Cursors.PanSouth;
					if (style == Viewer.BookViewStyles.Right) return Cursors.PanNorth;
					return Cursors.PanWest;
				case CursorType.Right:
					if (style == Viewer.BookViewStyles.Left) return Cursors.PanNorth;
					if (style == Viewer.BookViewStyles.Right) return Cursors.PanSouth;
					return Cursors.PanEast;
				case CursorType.Cross:
					return Cursors.Cross;
				default:
					return Cursors.Hand;
			}
		}
	}
}
