/*
 * Wraps one evolution-material DAO entry as an inventory item that can also be sold. The DAO
 * stores the count as int while the interface uses uint, so each read and write casts between
 * them, and the stack is capped at 0xffff. Decrease and Sell both drop the entry through the
 * owning inventory when the count reaches zero. Sell also credits the sale price to
 * UserModel.Money.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.PlayerData;
    using System;

    public class InventoryItemEvolutionMaterial : IInventoryItem, ISalesItem
    {
        private const uint MAX_COUNT = 0xffff;
        private UserEvolutionMaterialInventoryDataEntry userHeld;
        private EvolutionMaterialItemData itemData;

        public InventoryItemEvolutionMaterial(UserEvolutionMaterialInventoryDataEntry inUserHeld)
        {
            this.userHeld = inUserHeld;
            this.itemData = InventoryDataModel.GetItemData<EvolutionMaterialItemData>(InventoryItemType.EvolutionMaterial, inUserHeld.ElementID);
            if ((this.userHeld == null) || (this.itemData == null))
            {
                Debug.LogWarning("Can't initialize InventoryItemEvolutionMaterial.");
            }
        }

        public bool Decrease(uint num)
        {
            if (this.Count < num)
            {
                return false;
            }
            // The guard above keeps the count from going below zero. For example, with 5 held,
            // Decrease(5) leaves 0 and removes the entry.
            this.userHeld.Count -= (int) num;
            if (this.userHeld.Count == 0)
            {
                InventoryModel.GetInventory(this.ItemData.ItemType).RemoveEntry(this.InstanceID);
            }
            return true;
        }

        public bool Increase(uint num)
        {
            // The cap is checked on the new total. For example, with 65000 held, Increase(600)
            // gives 65600, which is above 65535, so it returns false and leaves the count
            // unchanged.
            uint newCount = this.Count + num;
            if (newCount > this.MaxCount)
            {
                return false;
            }
            this.userHeld.Count = (int) newCount;
            return true;
        }

        public uint Sell(uint num)
        {
            // Selling more than is held returns uint.MaxValue as the failure value, with nothing
            // removed or paid.
            if (num > this.SalesCountMax)
            {
                return uint.MaxValue;
            }
            this.userHeld.Count -= (int) num;
            if (this.userHeld.Count == 0)
            {
                InventoryModel.GetInventory(this.ItemData.ItemType).RemoveEntry(this.InstanceID);
            }
            // Payment is price times quantity: for example, price 50 with 3 sold adds 150 to
            // Money. If the stack emptied, the item is removed before payment.
            uint salesTotal = this.SalesPrice * num;
            UserModel model = ModelFacade.Get<UserModel>();
            model.Money += (int) salesTotal;
            return salesTotal;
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
                return (uint) this.userHeld.Count;
            }
        }

        public uint MaxCount
        {
            get
            {
                return 0xffff;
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

        public uint SalesPrice
        {
            get
            {
                return (uint) this.itemData.Data.SalesPrice;
            }
        }

        public uint SalesCountMax
        {
            get
            {
                // The sell limit is the whole held stack.
                return (uint) this.userHeld.Count;
            }
        }
    }
}
