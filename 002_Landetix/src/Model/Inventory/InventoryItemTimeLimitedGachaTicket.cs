/*
 * Wraps one held time-limited gacha ticket, pairing the player's stored entry (ID and count) with
 * the master item data found by its ElementID, and exposes both through IInventoryItem. Every
 * count change goes through SetCount. SetCount writes the stored count, asks the inventory of the
 * item's type to drop the entry once the count reaches zero, and raises a GachaTicketUpdated
 * event. Each icon and mask path comes from the ticket's ImageID with a different icon type, and
 * buying a gacha with the ticket is handed to GachaPurchaseManager.
 */
namespace Landetix.Model.Inventory
{
	using Landetix.Dao.PlayerData;
	using Landetix.Dao.MasterData;
	using Landetix.TransactionObject;
	using System;
	using Landetix.GameComponent.Gacha;
	using Resource = Landetix.Library.Resource;

	public class InventoryItemTimeLimitedGachaTicket : IInventoryItem
	{
		private UserGachaTicketInventoryDataEntry userHeld = null;
		private TimeLimitedGachaTicketItemData itemData = null;
		
		public InventoryItemTimeLimitedGachaTicket(UserGachaTicketInventoryDataEntry inUserHeld)
		{
			userHeld = inUserHeld;
			// When no master data exists for the entry's ElementID, construction throws, so later
			// property reads can use itemData directly.
			itemData = InventoryDataModel.GetItemData<TimeLimitedGachaTicketItemData>(InventoryItemType.TimeLimitedGachaTicket, inUserHeld.ElementID);
			if(null == userHeld || null == itemData)
				throw new System.Exception("Can't initialize InventoryItemTimeLimitedGachaTicket.");
		}

		public IItem ItemData
		{
			get { return itemData; }
		}

		public uint InstanceID
		{
			get { return userHeld.ID; }
		}

		public uint Count
		{
			get { return (uint)userHeld.Count; }
		}

		public uint MaxCount
		{
			get { return uint.MaxValue; }
		}

		public long LastGotTime
		{
			// Comes from DateUtil.UnixTime() at each read rather than from the stored entry.
			get { return DateUtil.UnixTime(); }
		}

		public bool IsNew
		{
			get { return false; }
		}

		public uint GroupID
		{
			get { return itemData.GroupID; }
		}

		public uint Rarity
		{
			get { return itemData.Rarity; }
		}

		public string ThumbnailImagePath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Resource.Path.Item.IconType.THUMBNAIL);
			}
		}

		public string SmallThumbnailImagePath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Resource.Path.Item.IconType.SMALL_THUMBNAIL);
			}
		}

		public string IconImagePath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Resource.Path.Item.IconType.ITEM_LIST);
			}
		}

		public string WhiteLineImagePath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconPath(itemData.ImageID, Resource.Path.Item.IconType.WHITELINE);
			}
		}

		public string ThumbnailImageMaskPath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Resource.Path.Item.IconType.THUMBNAIL);
			}
		}

		public string SmallThumbnailImageMaskPath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Resource.Path.Item.IconType.SMALL_THUMBNAIL);
			}
		}

		public string IconImageMaskPath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Resource.Path.Item.IconType.ITEM_LIST);
			}
		}

		public string WhiteLineImageMaskPath
		{
			get
			{
				return Resource.Path.Item.TimeLimitedGachaTicketIconMaskPath(itemData.ImageID, Resource.Path.Item.IconType.WHITELINE);
			}
		}

		public bool Increase(uint num)
		{
			uint count = Count + num;
			if (MaxCount < count)
				return false;
			
			SetCount(count);

			return true;
		}

		public bool Decrease(uint num)
		{
			// Asking for more than is held returns false and leaves the count untouched, e.g.
			// Count 3 with Decrease(5); Decrease(3) instead reaches SetCount(0) and the entry is
			// removed.
			if(Count < num)
				return false;
			
			uint count = Count - num;
			SetCount(count);
			
			return true;
		}

		public bool SetCount(uint num)
		{
			userHeld.Count = (int)num;
			// At zero the entry is removed through the inventory registered for this item type;
			// the event below is raised either way, and the result is always true.
			if (0 == userHeld.Count)
			{
				IInventory invenroty = InventoryModel.GetInventory(ItemData.ItemType);
				invenroty.RemoveEntry(InstanceID);				
			}
			InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.GachaTicketUpdated);
			return true;
		}

		public void PurchaseGacha( int gachaProductID, uint ticketGroupID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null )
		{
			// The currency is fixed to CurrencyID.TimeLimitedTicket and the ticket group goes
			// last; the callbacks pass through unchanged.
			GachaPurchaseManager.PurchaseGacha( gachaProductID, CurrencyID.TimeLimitedTicket, quantity, onSuccessCallBack, onErrorCallBack, ticketGroupID );
		}
	}
}
