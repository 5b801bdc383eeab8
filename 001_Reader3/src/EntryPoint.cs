namespace Reader3
{
	/// <summary>
	/// Placeholder entry point so that the reader builds as a program while its start
	/// (ReaderApplication and the BookShelf window) is not in the build yet. It does nothing.
	/// </summary>
	static class EntryPoint
	{
		[System.STAThread]
		static void Main()
		{
		}
	}
}
