namespace jallelix.BookReader3J
{
	public class BookInfo
	{
		/// <summary>
		/// Which side a book opens from; the viewer keeps it as an int and tests it against 0
		/// (LeftFirst).
		/// </summary>
		public enum OpenType { LeftFirst, RightFirst }
	}
}
