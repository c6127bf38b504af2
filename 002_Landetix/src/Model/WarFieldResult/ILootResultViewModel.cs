using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 報酬結果の表示情報
	/// </summary>
	public interface ILootResultViewModel
	{
		/// <summary>表示タイプ</summary>
		LootViewType ViewType { get; }

		/// <summary>名称（アイテム名称、キャラクター名称）</summary>
		string Name { get; }

		/// <summary>説明文</summary>
		string Description { get; }

		/// <summary>画像パス</summary>
		string ThumbnailImagePath { get; }

		/// <summary>
		/// レアリティ
		/// </summary>
		uint Rarity { get; }

		/// <summary>アイテムID</summary>
		uint ID { get; }

		/// <summary>
		/// アイテムの種類
		/// </summary>
		InventoryItemType ItemType { get; }

		/// <summary>
		/// アイテム種別の表示名
		/// </summary>
		string ItemTypeString { get; }

		/// <summary>報酬のグレード</summary>
		LootMasterEntry.LootGrade Grade { get; }

		/// <summary>数</summary>
		uint Amount { get; }

		/// <summary>
		/// キャラID
		/// </summary>
		uint CharacterID { get; }

		/// <summary>
		/// True when this loot is new to the player.
		/// </summary>
		bool IsNew();
	}
}
