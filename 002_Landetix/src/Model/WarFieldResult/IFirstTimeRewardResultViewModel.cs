/*
 * View data for a first-time reward: its reward kind, display name, thumbnail file or URL, amount,
 * inventory item type, and the gift model behind it.
 */
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.TransactionObject;

namespace Landetix.Model.WarFieldResult
{
	public interface IFirstTimeRewardResultViewModel
	{
		/// <summary>
		/// 報酬の種類
		/// </summary>
		FirstTimeRewardType FirstTimeRewardType { get; }

		/// <summary>名称（アイテム名称、キャラクター名称）</summary>
		string Name { get; }

		/// <summary>サムネファイルまたはURL</summary>
		string ThumbnailImagePath { get; }

		/// <summary>個数</summary>
		uint Amount { get; }

		/// <summary>
		/// アイテムの種類
		/// </summary>
		InventoryItemType ItemType { get; }

		AbstractGiftModel Gift { get; }
	}
}
