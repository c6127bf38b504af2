namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// ランキングモード種別定義
	/// </summary>
	public enum RankingModeType
	{
		/// <summary>
		/// 通常
		/// </summary>
		// The event has no ranking.
		None = -1,

		Default = 0,

		/// <summary>
		/// 拮抗回避モード
		/// </summary>
		AvoidTie = 1
	}
}
