/*
 * Represents the held count of one gacha ticket type, backed by a consumption DAO entry; the
 * constructor creates one with count 0 when none is passed in. All count changes go through
 * SetCount, which writes the DAO entry and raises a GachaTicketUpdated event, so listeners hear of
 * every change. Unlike the consumption item, reaching zero keeps the entry. PurchaseGacha hands
 * ticket-paid gacha purchases to GachaPurchaseManager.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent.Gacha;
    using Landetix.TransactionObject;
    using System;

    public class InventoryItemGachaTicket : IInventoryItem
    {
        private const uint INVALID_NUM = 0xffffffff;
        private UserConsumptionItemInventoryDataEntry userHeld;
        private GachaTicketData itemData;

        public InventoryItemGachaTicket(InventoryItemType itemType, UserConsumptionItemInventoryDataEntry inUserHeld)
        {
            this.userHeld = inUserHeld;
            if (this.userHeld == null)
            {
                // A missing entry is created and inserted into the DAO instance so the ticket
                // always has an entry to count, and its ID is logged.
                UserConsumptionItemInventoryData dao = Dao.GetInstance<UserConsumptionItemInventoryData>();
                this.userHeld = new UserConsumptionItemInventoryDataEntry(itemType.ElementID, 0);
                dao.InsertEntry(this.userHeld);
                Debug.Log(string.Format("GachaTicket has inserted. [ID={0}, ElementID={1}]", this.userHeld.ID, itemType.ElementID));
            }
            // Item data is fetched with the given type and its element ID, independently of the
            // DAO entry.
            this.itemData = InventoryDataModel.GetItemData<GachaTicketData>(itemType, itemType.ElementID);
        }

        public bool Decrease(uint num)
        {
            // Fails with no change when fewer than num are held. For example, with 2 held,
            // Decrease(3) returns false.
            if (this.Count < num)
            {
                return false;
            }
            uint newCount = this.Count - num;
            this.SetCount(newCount);
            return true;
        }

        public bool Increase(uint num)
        {
            uint newCount = this.Count + num;
            if (newCount > this.MaxCount)
            {
                return false;
            }
            this.SetCount(newCount);
            return true;
        }

        public void PurchaseGacha(int gachaProductID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null)
        {
            GachaPurchaseManager.PurchaseGacha(gachaProductID, CurrencyID.Ticket, quantity, onSuccessCallBack, onErrorCallBack, 0);
        }

        public bool SetCount(uint num)
        {
            // Writes the given count as is and always returns true; the limit checks are in
            // Increase and Decrease.
            this.userHeld.Count = num;
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.GachaTicketUpdated);
            return true;
        }

        public IItem ItemData
        {
            get
            {
                return this.itemData;
            }
        }

        public uint InstanceID
        {
            get
            {
                return this.userHeld.ID;
            }
        }

        public uint Count
        {
            get
            {
                return this.userHeld.Count;
            }
        }

        public uint MaxCount
        {
            get
            {
                return 0xffffffff;
            }
        }

        public long LastGotTime
        {
            get
            {
                return DateUtil.UnixTime();
            }
        }

        public bool IsNew
        {
            get
            {
                return false;
            }
        }
    }
}
