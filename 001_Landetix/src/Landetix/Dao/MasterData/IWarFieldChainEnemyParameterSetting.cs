using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 敵強化計算パラメータ情報
	/// </summary>
	public interface IWarFieldChainEnemyParameterSetting
	{
		/// <summary>
		/// 戦場の敵強化攻略値
		/// </summary>
		int LifeEnhancementOffset { get; }

		/// <summary>
		/// 1Lvごとの戦場の敵攻略値
		/// </summary>
		int LifeEnhancementPerLv { get; }

		/// <summary>
		/// 戦場ごとの敵レベルの重み
		/// </summary>
		List<IWarFieldChainEnemyLvPartitionWeight> EnemyLvPartitionWeights { get; }
	}
}
