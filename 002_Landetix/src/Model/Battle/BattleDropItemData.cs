/*
 * Turns one reserved loot entry into a drop result. The constructor copies the entry's type and
 * grade, then looks up its item from the master-data name and element ID through the inventory
 * model. Comparer orders drops so that Rare ones come first.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using Landetix.Model.WarField.Loot;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// 戦闘でのドロップアイテム情報
	/// </summary>
	public class BattleDropItemData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="loot"></param>
		public BattleDropItemData(
			CharacterReservedLoot loot
		)
		{
			lootType = loot.type;
			lootGrade = loot.grade;

			item = GetItemData(loot.inMasterDataName, loot.inElementID);
		}

		/// <summary>
		/// ドロップアイテムのタイプ
		/// </summary>
		public LootMasterEntry.LootType lootType { get; private set; }

		/// <summary>
		/// ドロップアイテムのグレード
		/// </summary>
		public LootMasterEntry.LootGrade lootGrade { get; private set; }

		/// <summary>
		/// ドロップアイテムの内部IDに基づくアイテム
		/// </summary>
		public IItem item { get; private set; }

		// 内部IDからアイテムデータを取得する
		private IItem GetItemData(string inMasterDataName, uint inElementID)
		{
			// アイテム名からアイテム種別をゲットする
			InventoryItemType itemType = InventoryItemType.Convert(inMasterDataName, inElementID);
			// A name and ID pair that maps to no item type leaves item null instead of throwing,
			// so anything that reads item has to handle null.
			if (itemType == null) return null;

			// アイテム種別と内部IDからアイテム情報をゲットする
			IItem retItem = InventoryDataModel.GetItemData(itemType, inElementID);
			return retItem;
		}

		/// <summary>
		/// ドロップアイテムのレア度を比較する
		/// </summary>
		/// <param name="next">比較対象のドロップアイテム</param>
		/// <returns></returns>
		public int Comparer(BattleDropItemData next)
		{
			// Whenever this drop is Rare the result is -1, whatever next is. Any two non-Rare
			// drops compare as 0, so only the Rare type affects the order.
			if (lootType == LootMasterEntry.LootType.Rare) return -1;
			if (next.lootType == LootMasterEntry.LootType.Rare) return 1;

			return 0;
		}
	}
}
