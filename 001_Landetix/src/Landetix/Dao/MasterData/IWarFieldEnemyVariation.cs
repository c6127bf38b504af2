namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Also exposes ResistsTable and TraitIDs through the two inherited holder interfaces.
	/// </summary>
	public interface IWarFieldEnemyVariation : IResistanceHolderDataEntry,ITraitHolderDataEntry
	{
		/// <summary>
		/// Gets敵ユニットID
		/// </summary>
		uint WarFieldEnemyID { get; }

		/// <summary>
		/// Gets行動AIID
		/// </summary>
		uint BattleAIID { get; }

		/// <summary>
		/// Gets抽選グループID
		/// </summary>
		uint LotID { get; }

		/// <summary>
		/// Gets基準確率
		/// </summary>
		uint LotDropRate { get; }
	}
}
