namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// たてだて保有耐性
	/// </summary>
	public interface IResistanceHolderDataEntry
	{
		/// <summary>
		/// 有利相性倍率、ダメージ減算割合、不利相性倍率テーブル
		/// </summary>
		uint[] ResistsTable { get; }
	}
}
