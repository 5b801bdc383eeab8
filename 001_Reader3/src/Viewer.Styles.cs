namespace Reader3
{
	/// <summary>
	/// The view styles, moved here from Viewer.4.cs so that R3Panel and CursorService, which
	/// name them, build before the rest of Viewer.
	/// </summary>
	public partial class Viewer : R3BaseForm
	{
		public enum BookViewStyles { Dual, Single, Left , Right , Wide3 , Wide2 };
	}
}
