/*
 * Describes an item-capacity entry as an IItem, read from the capacity master by element ID. Only
 * the ID, name and description come from the entry, so those reads need it present, even though a
 * missing one only logs a warning. Type, label, rarity and image paths are fixed.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MasterData;

    public class ItemCapacityData : IItem
    {
        private CapacityMasterEntry data;

        public ItemCapacityData(uint elementID)
        {
            this.data = InventoryModel.GetDaoEntry<CapacityMaster, CapacityMasterEntry>(elementID);
            if (this.data == null)
            {
                Debug.LogWarning("the item capacity dao isn't specified.");
            }
        }

        public CapacityMasterEntry Data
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
                return InventoryItemType.ItemCapacity;
            }
        }

        public string ItemTypeString
        {
            get
            {
                // Fixed display label, not read from the master entry.
                return "アイテム枠";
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
                // Rarity is fixed at 1 for every capacity entry.
                return 1;
            }
        }

        public string ThumbnailImagePath
        {
            get
            {
                // No image: both the thumbnail and icon paths are string.Empty.
                return string.Empty;
            }
        }

        public string IconImagePath
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
