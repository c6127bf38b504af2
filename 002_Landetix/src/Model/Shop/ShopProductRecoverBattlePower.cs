/*
 * Wraps a shop DAO entry as a gem-priced bundle of battle-power recovery items. The bundle size is
 * read from the first number in the product name. Availability checks the remaining purchase
 * allowance for this type before the player's gems, so a capped purchase reports the limit even
 * when gems are short.
 */
using System;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	public class ShopProductRecoverBattlePower : IShopProduct
	{
		readonly ShopProductsDaoEntry entry;
		/// <summary>
		/// Set once in the constructor from the product name and used as both Count and
		/// RecoverItemCountToGet.
		/// </summary>
		readonly uint recoverItemCountToGet;

		public uint ProductID{ get { return entry.ID; } }
		public string ItemName{ get { return entry.Name; } }
		public string Description{ get { return entry.Description; } }
		public ShopProductType ItemType{ get { return ShopProductType.RecoverBattlePower; } }
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.RecoverBattlePower ); } }
		public string ThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.BattlePowerRecoverItemIconPath( Landetix.Library.Resource.Path.Shop.IconType.Large ); } }
		public string SmallThumbnailPath{ get { return Landetix.Library.Resource.Path.Shop.BattlePowerRecoverItemIconPath( Landetix.Library.Resource.Path.Shop.IconType.Small ); } }
		public uint Rest{ get { return entry.Rest; } }
		public uint Price{ get { return entry.Price; } }
		public uint Count{ get { return recoverItemCountToGet; } }
		public CurrencyID Currency{ get { return CurrencyID.Gem; } }

		public uint RecoverItemCountToGet{ get { return recoverItemCountToGet; } }

		public ShopProductAvailability Availability
		{
			get
			{
				// 掛売りの上限を超過している場合
				int restNumToLimitation = ShopModelUtility.GetPurchaseRestNumToLimitation( ItemType );
				// The uint and int are compared as long, so a negative allowance always reports
				// the limit. For example, a bundle of 3 with 2 left gives PurchasingCountLimit.
				if( recoverItemCountToGet > restNumToLimitation )
				{
					return ShopProductAvailability.PurchasingCountLimit;
				}
				// ジェムが足りない場合
				InventoryItemGem gem = InventoryModel.Gem();
				if( gem.Count < Price )
				{
					return ShopProductAvailability.NotEnoughGem;
				}

				return ShopProductAvailability.Available;
			}
		}

		public ShopProductRecoverBattlePower(ShopProductsDaoEntry inEntry)
		{
			entry = inEntry;

			// アイテム名から回復アイテム数を取り出す.
			int itemCount = 0;
			// Unlike SoldierCapacity, a name without digits does not throw. It logs a warning and
			// treats the bundle as 1 item.
			if( !ShopModelUtility.GetFirstNumeric( entry.Name, ref itemCount ) )
			{
				Debug.LogWarning( "BattlePowerRecoverItem product name must have at least one numeric substring in the name." );
				itemCount = 1;
			}

			// The cast assumes the parsed number is not negative.
			recoverItemCountToGet = (uint)itemCount;
		}

		public void OnCompletePurchase()
		{
		}
	}
}
