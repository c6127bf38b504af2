using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// スコア情報
	/// </summary>
	public interface IWarFieldChainScoreSetting
	{
		/// <summary>
		/// エリア撃破スコア
		/// </summary>
		Dictionary<uint, uint> AreaScoreMap { get; }

		/// <summary>
		/// エリア完全撃破スコア
		/// </summary>
		uint AreaPerfectScore { get; }

		/// <summary>
		/// 敵ユニット体力係数
		/// </summary>
		float UnitScoreEnemyLifeCoeff { get; }

		/// <summary>
		/// 体力差撃破スコア補正係数
		/// </summary>
		float UnitScoreLifeDiffCoeff { get; }

		/// <summary>
		/// 体力差撃破スコア補正平行移動値
		/// </summary>
		float UnitScoreLifeDiffAdjustment { get; }

		/// <summary>
		/// ユニット撃破スコア定数
		/// </summary>
		float UnitScoreConstant { get; }

		/// <summary>
		/// 連戦ボーナス撃破スコア
		/// </summary>
		uint UnitPerfectScore { get; }
	}
}
