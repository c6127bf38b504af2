/*
 * Wraps a shop DAO entry as one of the five Takumi product types, which is passed in by the
 * caller. It is a single gem-priced unit with no thumbnail, and it is available when the player's
 * gems reach the price.
 */
using System;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	public class ShopProductTakumi : IShopProduct
	{
		readonly ShopProductsDaoEntry entry;
		
		public uint ProductID{ get { return entry.ID; } }
		public string ItemName{ get { return entry.Name; } }
		public string Description{ get { return entry.Description; } }
		/// <summary>
		/// Set from the constructor argument, so one class serves Takumi_01 to Takumi_05.
		/// </summary>
		public ShopProductType ItemType{ get; private set; }
		/// <summary>
		/// All Takumi types report the category name of Takumi_01, whatever ItemType holds.
		/// </summary>
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.Takumi_01 ); } }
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
				// Fresh gem count at each access. For example, Price 15 with 14 gems gives
				// NotEnoughGem.
				if( gem.Count < Price )
				{
					return ShopProductAvailability.NotEnoughGem;
				}

				return ShopProductAvailability.Available;
			}
		}

		/// <summary>
		/// The caller chooses the Takumi type, and it is not checked against the entry's own
		/// product type.
		/// </summary>
		public ShopProductTakumi(ShopProductsDaoEntry inEntry, ShopProductType type)
		{
			entry = inEntry;
			ItemType = type;
		}

		public void OnCompletePurchase()
		{
		}
	}
}
