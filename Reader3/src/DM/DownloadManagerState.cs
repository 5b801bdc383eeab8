namespace Reader3.DM
{
	/// <summary>
	/// DownloadManagerの処理状態を返します。
	/// </summary>
	public enum DownloadManagerState : int
	{
		Idle,		// なし
		Active,		// DL開始
		Complete,	// 正常終了
		/// <summary>
		/// Set when the user cancels the download.
		/// </summary>
		Cansel		// ユーザーエラー
	}
}
