using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 戦場マップテーブル
	/// </summary>
	public interface IWarFieldChainMapData
	{
		/// <summary>
		/// 戦場ID
		/// </summary>
		uint WarFieldID { get; }

		/// <summary>
		/// マップグループ
		/// </summary>
		uint MapGroup { get; }

		/// <summary>
		/// 確率
		/// </summary>
		uint Weight { get; }

		/// <summary>
		/// 登場ステージID
		/// </summary>
		List<uint> EnemyAreaIDs { get; }

		/// <summary>
		/// 出現ボスステージID
		/// </summary>
		uint? BossAreaID { get; }
	}
}
