namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// ランクマッチのフィーバーの状態
	/// </summary>
	public enum RmcFeverState : int
	{
		/// <summary>
		/// Integer values follow declaration order starting at 0.
		/// </summary>
		Normal,     // 無し
		BeforeFever, // 確定フィーバーステージクリア後、まだチャレンジしていない状態
		Fever, // フィーバーする状態
	}
}
