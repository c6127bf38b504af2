namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 挑戦戦
	/// </summary>
	public interface IChallengeWarFieldData
	{
		/// <summary>
		/// ID
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// 開催開始日時
		/// </summary>
		long OpenedAt { get; }

		/// <summary>
		/// 開催終了日時
		/// </summary>
		long ClosedAt { get; }

		/// <summary>
		/// ポイント集計日時
		/// </summary>
		long CountedAt { get; }

		/// <summary>
		/// 報酬ゲット開始日時
		/// </summary>
		long RewardOpenedAt { get; }

		/// <summary>
		/// 報酬ゲット終了日時
		/// </summary>
		long RewardClosedAt { get; }

		/// <summary>
		/// 出撃条件
		/// </summary>
		uint Condition { get; }

		/// <summary>
		/// 傾向
		/// </summary>
		uint EnemyTrend { get; }

		/// <summary>
		/// 特別効果
		/// </summary>
		uint SpecialEffect { get; }

		/// <summary>
		/// 連戦条件ID
		/// </summary>
		uint ChainConfigID { get; }

		/// <summary>
		/// ランキング報酬グループID
		/// </summary>
		uint RankingRewardGroupID { get; }

		/// <summary>
		/// スコア報酬グループID
		/// </summary>
		uint ScoreRewardGroupID { get; }

		/// <summary>
		/// 初めてプレイした時のカットシーンID
		/// </summary>
		uint? InitialCutSceneID { get; }

		/// <summary>
		/// ナビのコメントグループID
		/// </summary>
		uint NavCommentGroup { get; }

		/// <summary>
		/// 場所名
		/// </summary>
		string BankName { get; }
		
		/// <summary>
		/// 戦況変化イベント名
		/// </summary>
		string EventName { get; }

		/// <summary>
		/// スコア上限
		/// </summary>
		uint ScoreUpperLimit { get; }
	}
}
