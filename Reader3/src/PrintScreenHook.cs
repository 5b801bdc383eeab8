namespace Reader3
{
	/// <summary>
	/// Stand-in for the print-screen guard. On Windows a system keyboard hook shows its dialog when
	/// the Print Screen key is pressed over a book; no such hook can be had here, so the dialog is
	/// never shown and the viewer's keys are never held back by it.
	/// </summary>
	public class PrintScreenHook
	{
		public static bool IsShowPrintScreenDialog = false;
	}
}
