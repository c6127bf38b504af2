namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// ランキングモード種別定義
	/// </summary>
	public enum RankingModeType
	{
		// The event has no ranking.
		None = -1,

		/// <summary>
		/// 通常
		/// </summary>
		Default = 0,

		Normal = Default,

		/// <summary>
		/// 拮抗回避モード
		/// </summary>
		AvoidTie = 1,

		// The challenge war field's rankings: by accuracy, and by the first term.
		Accuracy = 2,

		Term1 = 3
	}
}
