/*
 * Wraps a shop DAO entry as a gem-priced stamina refill. It has one unit per purchase and no
 * thumbnail. The amount it reports is the user's current maximum stamina, read from a UserModel
 * captured at construction.
 */
using System;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.TransactionObject;
using Landetix.Model.Inventory;

namespace Landetix.Model.Shop
{
	public class ShopProductStaminaRecovery : IShopProduct
	{
		readonly ShopProductsDaoEntry entry;
		readonly UserModel user;
		
		public uint ProductID{ get { return entry.ID; } }
		public string ItemName{ get { return entry.Name; } }
		public string Description{ get { return entry.Description; } }
		public ShopProductType ItemType{ get { return ShopProductType.StaminaRecovery; } }
		public string ItemTypeName{ get { return ShopModelUtility.GetCategoryName( ShopProductType.StaminaRecovery ); } }
		public string ThumbnailPath{ get { return string.Empty; } }
		public string SmallThumbnailPath{ get { return ThumbnailPath; } }
		/// <summary>
		/// Stock and price come from the entry at each access.
		/// </summary>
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
				// Equal gems and price count as enough.
				if( gem.Count < Price )
				{
					return ShopProductAvailability.NotEnoughGem;
				}

				return ShopProductAvailability.Available;
			}
		}

		public ShopProductStaminaRecovery(ShopProductsDaoEntry inEntry)
		{
			entry = inEntry;
			// The UserModel is fetched once here. RecoveryAmount then reads from that same
			// instance.
			user = ModelFacade.Get<UserModel>();
		}

		public void OnCompletePurchase()
		{
		}

		/// <summary>
		/// Read at each access, so it follows changes to StaminaMax on the captured model.
		/// </summary>
		public int RecoveryAmount { get { return user.StaminaMax; } } 
	}
}
