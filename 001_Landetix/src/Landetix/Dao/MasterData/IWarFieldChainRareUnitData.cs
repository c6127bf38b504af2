namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// レアユニットテーブル
	/// </summary>
	public interface IWarFieldChainRareUnitData
	{
		/// <summary>
		/// 敵ユニットID
		/// </summary>
		uint EnemyUnitID { get; }

		/// <summary>
		/// マップグループ
		/// </summary>
		uint MapGroup { get; }

		/// <summary>
		/// 確率
		/// </summary>
		uint Weight { get; }
	}
}
