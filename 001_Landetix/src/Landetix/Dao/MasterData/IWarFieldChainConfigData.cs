namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 戦場連戦設定
	/// </summary>
	public interface IWarFieldChainConfigData
	{
		/// <summary>
		/// 初期ラウンド数
		/// </summary>
		uint InitialMaxRound { get; }

		/// <summary>
		/// 休憩時回復率
		/// </summary>
		float LifeRecoverRate { get; }

		/// <summary>
		/// ラウンド延長割合
		/// </summary>
		uint ExtendRoundCount { get; }

		/// <summary>
		/// 掘り出し物上限数
		/// </summary>
		int MaxLootCount { get; }

		/// <summary>
		/// レベルグループ
		/// </summary>
		uint LevelGroup { get; }

		/// <summary>
		/// 天候グループ
		/// </summary>
		uint WeatherGroup { get; }

		/// <summary>
		/// 敵強化計算パラメーター詳細
		/// </summary>
		IWarFieldChainEnemyParameterSetting EnemyParameterSetting { get; }

		/// <summary>
		/// レアユニット出現率
		/// </summary>
		IWarFieldChainRareUnitSetting RareUnitSetting { get; }

		/// <summary>
		/// スコア計算詳細
		/// </summary>
		IWarFieldChainScoreSetting ScoreSetting { get; }
	}
}
