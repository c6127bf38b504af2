/*
 * Exposes one evolution-material master entry as an IItem, read by element ID through
 * InventoryModel. The constructor only logs a warning when the entry is missing, so the getters
 * that read data (ElementID, ItemName, Description, Rarity and both image paths) need a found
 * entry. ItemType and ItemTypeString are fixed values.
 */
namespace Landetix.Model.Inventory
{
    using Landetix.Dao.MasterData;
    using Landetix.Library.Resource;

    public class EvolutionMaterialItemData : IItem
    {
        private EvolutionMaterialMasterEntry data;

        public EvolutionMaterialItemData(uint inElementID)
        {
            this.data = InventoryModel.GetDaoEntry<EvolutionMaterialMaster, EvolutionMaterialMasterEntry>(inElementID);
            if (this.data == null)
            {
                Debug.LogWarning("evolution material master entry of ID: " + inElementID + " isn't found.");
            }
        }

        public EvolutionMaterialMasterEntry Data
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
                return InventoryItemType.EvolutionMaterial;
            }
        }

        public string ItemTypeString
        {
            get
            {
                // Fixed display label for the item type, not read from master data.
                return "進化素材";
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
                return this.data.Rarity;
            }
        }

        public string ThumbnailImagePath
        {
            get
            {
                // The path comes from the resource Path helper keyed by ElementID, so it also
                // needs the master entry.
                return Path.EvolutionMaterial.ThumbnailPath(this.ElementID);
            }
        }

        public string IconImagePath
        {
            get
            {
                // Returns the same thumbnail path as ThumbnailImagePath.
                return Path.EvolutionMaterial.ThumbnailPath(this.ElementID);
            }
        }
    }
}
