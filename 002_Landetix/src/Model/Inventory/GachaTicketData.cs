/*
 * Presents a gacha ticket, stored as a row of the consumption-item master, as an IItem. Its rarity
 * and purchase limit come from generic value columns of that row. Its item type is not fixed; it
 * is derived from the master name and the element ID through InventoryItemType.Convert.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MasterData;
    using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
    using System;

    public class GachaTicketData : IItem
    {
        private ConsumptionItemMasterEntry data;

        public GachaTicketData(uint inElementID)
        {
            this.data = InventoryModel.GetDaoEntry<ConsumptionItemMaster, ConsumptionItemMasterEntry>(inElementID);
            if (this.data == null)
            {
                // Only a warning is logged, so later reads of the ID, name, description, rarity or
                // limit need the entry to exist.
                Debug.LogWarning("consumption master data of ID " + inElementID + " isn't found.");
            }
            this.ItemType = InventoryItemType.Convert("ConsumptionItemMaster", inElementID);
        }

        public ConsumptionItemMasterEntry Data
        {
            get
            {
                return this.data;
            }
        }

        public InventoryItemType ItemType { get; private set; }

        public string ItemTypeString
        {
            get
            {
                // Label plus rarity: for example, rarity 3 gives the label followed by "3".
                return ("ガチャチケット★" + this.Rarity);
            }
        }

        public uint ElementID
        {
            get
            {
                return this.data.ID;
            }
        }

        public string ItemName
        {
            get
            {
                return this.data.Name;
            }
        }

        public string Description
        {
            get
            {
                return this.data.Description;
            }
        }

        public uint Rarity
        {
            get
            {
                // Rarity is the Value0 column cast to uint. The image paths below are chosen by
                // this rarity, not by element ID.
                return (uint) this.Data.Value0;
            }
        }

        public string ThumbnailImagePath
        {
            get
            {
                return Item.GachaTicketIconPath(this.Rarity, Item.IconType.THUMBNAIL);
            }
        }

        public string IconImagePath
        {
            get
            {
                return Item.GachaTicketIconPath(this.Rarity, Item.IconType.ICON);
            }
        }

        public int PurchaseLimit
        {
            get
            {
                // The purchase limit is the Value2 column as stored.
                return this.data.Value2;
            }
        }
    }
}
