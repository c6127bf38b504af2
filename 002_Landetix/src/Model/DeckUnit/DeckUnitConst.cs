namespace Landetix.Model.DeckUnit
{
	/// <summary>
	/// Slot limits shared by every deck unit; leader and strategist slots default to IDs 1 and 2.
	/// </summary>
	public static class DeckUnitConst
	{
		/// <summary>
		/// 部隊ユニットに配置できるキャラスロットの最大数
		/// </summary>
		public const byte maxSlotNum = 5;

		/// <summary>
		/// 部隊ユニットに配置できる大将キャラスロットのデフォルトのスロットID
		/// </summary>
		public const byte defaultLeaderCharacterSlotID = 1;

		/// <summary>
		/// 部隊ユニットに配置できる軍師キャラスロットのデフォルトのスロットID
		/// </summary>
		public const byte defaultStrategistCharacterSlotID = 2;
	}
}
