/*
 * Describes gold as an IItem backed by a currency master entry looked up by element ID. Unlike the
 * other item data classes here, which only warn, this one throws when the entry is missing. As a
 * result, every constructed instance has data for the ID, the name, the description and the
 * MaxCount that InventoryItemGold reads.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MasterData;
    using System;

    public class GoldItemData : IItem
    {
        private CurrencyMasterEntry data;

        public GoldItemData(uint elementID)
        {
            this.data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            if (this.data == null)
            {
                throw new Exception("the gold item data entry isn't specified.");
            }
        }

        public CurrencyMasterEntry Data
        {
            get
            {
                return this.data;
            }
        }

        public InventoryItemType ItemType
        {
            get
            {
                return InventoryItemType.Gold;
            }
        }

        public string ItemTypeString
        {
            get
            {
                // Fixed display label, independent of the master entry.
                return "金";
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
                // Gold has no rarity grade, so this is always 0.
                return 0;
            }
        }

        public string ThumbnailImagePath
        {
            get
            {
                // Thumbnail and icon use the same fixed texture.
                return "Textures/Common/item_gold.png";
            }
        }

        public string IconImagePath
        {
            get
            {
                return "Textures/Common/item_gold.png";
            }
        }
    }
}
