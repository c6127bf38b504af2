/*
 * Holds a player's items with entry and unit counts; entries are added by master ID and count, and
 * removed by instance ID.
 */
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
	public interface IInventory
	{
		/// <summary>アイテム所持情報データ</summary>
		List<IInventoryItem> Items { get; }

		/// <summary>
		/// 所持しているアイテムのエントリー数
		/// </summary>
		uint ItemEntryCount { get; }

		/// <summary>
		/// 所持しているアイテムの個数の合計
		/// </summary>
		uint ItemCount { get; }

		List<IInventoryItem> AddEntry(uint elementID, uint count);

		IInventoryItem RemoveEntry(uint instanceID);
	}
}
