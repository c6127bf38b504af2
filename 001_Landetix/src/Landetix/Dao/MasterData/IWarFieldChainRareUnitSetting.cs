using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// レアユニット設定
	/// </summary>
	public interface IWarFieldChainRareUnitSetting
	{
		/// <summary>
		/// ユニット出現割合1ラウンド目
		/// </summary>
		Dictionary<byte, float> SpawnRateMap { get; }

		/// <summary>
		/// レアユニット最大出現数
		/// </summary>
		uint MaxSpawn { get; }

		/// <summary>
		/// 各レアユニット最大出現ラウンド数
		/// </summary>
		uint MaxSpawnRound { get; }

		/// <summary>
		/// スコア倍率
		/// </summary>
		float BonusScoreRate { get; }
	}
}
