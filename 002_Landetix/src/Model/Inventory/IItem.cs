namespace Landetix.Model.Inventory
{
	/// <summary>
	/// アイテムのマスター情報
	/// </summary>
	public interface IItem
	{
		/// <summary>アイテムの種別</summary>
		InventoryItemType ItemType { get; }

		/// <summary>アイテムの種別名</summary>
		string ItemTypeString { get; }

		/// <summary>アイテムのマスターID</summary>
		uint ElementID { get; }

		/// <summary>アイテム名</summary>
		string ItemName { get; }

		/// <summary>説明</summary>
		string Description { get; }

		/// <summary>レアリティ</summary>
		uint Rarity { get; }

		/// <summary>
		/// サムネイル画像
		/// </summary>
		string ThumbnailImagePath { get; }

		/// <summary>
		/// アイコン画像
		/// </summary>
		string IconImagePath { get; }
	}
}
