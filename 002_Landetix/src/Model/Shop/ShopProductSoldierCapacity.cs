/*
 * Wraps a shop DAO entry as a gem-priced increase to the soldier capacity. The number of slots
 * gained comes from the first number in the product name, and a name without one makes
 * construction throw. Availability checks the remaining purchase allowance for this type before
 * the player's gems.
 */
using System;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	public class ShopProductSoldierCapacity : IShopProduct
	{
		readonly ShopProductsDaoEntry entry;
		/// <summary>
		/// Parsed once from the name and reported through both Count and CapacityCountToGet.
		/// </summary>
		readonly uint capacityCountToGet;
	
		public uint ProductID{ get { return entry.ID; } }
		public string ItemName{ get { return entry.Name; } }
		public string Description{ get { return entry.Description; } }
		public ShopProductType ItemType{ get { return ShopProductType.SoldierCapacity; } }
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.SoldierCapacity ); } }
		public string ThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.CharacterCapacityIconPath( Landetix.Library.Resource.Path.Shop.IconType.Large ); } }
		public string SmallThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.CharacterCapacityIconPath( Landetix.Library.Resource.Path.Shop.IconType.Small ); } }
		public uint Rest{ get { return entry.Rest; } }
		public uint Price{ get { return entry.Price; } }
		public uint Count{ get { return capacityCountToGet; } }
		public CurrencyID Currency{ get { return CurrencyID.Gem; } }

		public uint CapacityCountToGet{ get { return capacityCountToGet; } }

		public ShopProductAvailability Availability
		{
			get
			{
				// 掛売りの上限を超過している場合
				int restNumToLimitation = ShopModelUtility.GetPurchaseRestNumToLimitation( ItemType );
				// The uint and int are compared as long. For example, 5 slots against an allowance
				// of 4 gives PurchasingCountLimit.
				if( capacityCountToGet > restNumToLimitation )
				{
					return ShopProductAvailability.PurchasingCountLimit;
				}
				// ジェムが足りない場合
				InventoryItemGem gem = InventoryModel.Gem();
				// Reached only when the allowance check passes.
				if( gem.Count < Price )
				{
					return ShopProductAvailability.NotEnoughGem;
				}

				return ShopProductAvailability.Available;
			}
		}

		public ShopProductSoldierCapacity(ShopProductsDaoEntry inEntry)
		{
			entry = inEntry;

			// アイテム名から武将保持上限数を取り出す.
			int capacityCount = 0;
			// A name with no digits throws, which also aborts ShopModel.UpdateProductList if
			// GetShopProduct builds this type there.
			if( !ShopModelUtility.GetFirstNumeric( entry.Name, ref capacityCount ) )
			{
				throw new Exception( "Character capacity product name must have at least one numeric substring in the name." );
			}

			// The cast assumes the parsed number is not negative.
			capacityCountToGet = (uint)capacityCount;
		}

		public void OnCompletePurchase()
		{
		}
	}
}
