namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// スコア報酬グループ
	/// </summary>
	public interface IEvaluationRangeToRewardSetMappingData
	{
		/// <summary>
		/// 最小スコア
		/// </summary>
		int MinEvaluation { get; }

		/// <summary>
		/// 最大スコア
		/// </summary>
		int MaxEvaluation { get; }

		/// <summary>
		/// 報酬セットID
		/// </summary>
		uint RewardSetID { get; }
	}
}
