/*
 * Describes the gem currency as an IItem backed by a currency master entry looked up by element
 * ID. Type, label, rarity and image paths are fixed. Only the ID, name and description come from
 * the entry, so those reads need it to exist, even though a missing entry only logs a warning.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MasterData;

    public class GemItemData : IItem
    {
        private CurrencyMasterEntry data;

        public GemItemData(uint elementID)
        {
            this.data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            if (this.data == null)
            {
                Debug.LogWarning("the gem item data entry isn't specified.");
            }
        }

        /// <summary>
        /// InventoryItemGem reads its MaxCount from this entry.
        /// </summary>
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
                return InventoryItemType.Gem;
            }
        }

        public string ItemTypeString
        {
            get
            {
                return "宝玉";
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
                // Currency has no rarity grade, so 0 is returned unconditionally.
                return 0;
            }
        }

        public string ThumbnailImagePath
        {
            get
            {
                // Thumbnail and icon share one fixed texture path.
                return "Textures/Common/item_gem.png";
            }
        }

        public string IconImagePath
        {
            get
            {
                return "Textures/Common/item_gem.png";
            }
        }
    }
}
