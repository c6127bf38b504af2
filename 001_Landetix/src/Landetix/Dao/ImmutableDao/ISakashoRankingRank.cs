namespace Landetix.Dao.ImmutableDao
{
	/// <summary>
	/// Score is a double, so exact equality between scores can misjudge ties.
	/// </summary>
	public interface ISakashoRankingRank
	{
		/// <summary>
		/// プレイヤーID
		/// </summary>
		uint PlayerID { get; }

		/// <summary>
		/// 順位
		/// </summary>
		int Rank { get; }

		/// <summary>
		/// スコア
		/// </summary>
		double Score { get; }
	}
}
