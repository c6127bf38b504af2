/*
 * Wraps a shop DAO entry as a gem-priced product of the ExtendRound type. It has one unit per
 * purchase and no thumbnail. It is available only when the player's gems reach the price.
 */
using System;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	public class ShopProductExtendRound : IShopProduct
	{
		readonly ShopProductsDaoEntry entry;
		
		public uint ProductID{ get { return entry.ID; } }
		public string ItemName{ get { return entry.Name; } }
		public string Description{ get { return entry.Description; } }
		public ShopProductType ItemType{ get { return ShopProductType.ExtendRound; } }
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.ExtendRound ); } }
		/// <summary>
		/// Both thumbnail paths are empty for this type.
		/// </summary>
		public string ThumbnailPath{ get { return string.Empty; } }
		public string SmallThumbnailPath{ get { return ThumbnailPath; } }
		public uint Rest{ get { return entry.Rest; } }
		public uint Price{ get { return entry.Price; } }
		public uint Count{ get { return 1; } }
		public CurrencyID Currency{ get { return CurrencyID.Gem; } }

		public ShopProductAvailability Availability
		{
			get
			{
				// ジェムが足りない場合
				InventoryItemGem gem = InventoryModel.Gem();
				// Fresh gem count at each access. For example, Price 20 with 19 gems gives
				// NotEnoughGem.
				if( gem.Count < Price )
				{
					return ShopProductAvailability.NotEnoughGem;
				}

				return ShopProductAvailability.Available;
			}
		}

		public ShopProductExtendRound(ShopProductsDaoEntry inEntry)
		{
			entry = inEntry;
		}

		/// <summary>
		/// Has no body, so a purchase leaves this object unchanged.
		/// </summary>
		public void OnCompletePurchase()
		{
		}
	}
}
