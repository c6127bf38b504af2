namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// スコア報酬マスターデータ
	/// </summary>
	public interface IEvaluationRewardData
	{
		/// <summary>
		/// ギフトID
		/// </summary>
		uint GiftID { get; }
	}
}
