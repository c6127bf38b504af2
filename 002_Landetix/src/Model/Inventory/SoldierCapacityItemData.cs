/*
 * Describes the soldier slot capacity for display from a CapacityMaster entry, the master table
 * the stamina capacity item also uses. Rarity is fixed at 1, and icons come from
 * Path.Item.CharacterCapacityIconPath. A missing entry only logs a warning.
 */
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;

namespace Landetix.Model.Inventory
{
    public class SoldierCapacityItemData : IItem
    {
        private CapacityMasterEntry data;

        public SoldierCapacityItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<
                CapacityMaster, CapacityMasterEntry>(elementID);
            if (data == null)
                UnityEngine.Debug.LogWarning("the soldier capacity item dao entry isn't found.");
        }

        // Interface member
        #region
        public CapacityMasterEntry Data { get { return this.data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.SoldierCapacity; } }
        public string ItemTypeString { get { return "武将枠"; } }
        public uint ElementID { get { return this.data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 1; } }
        public string ThumbnailImagePath
        {
            // Thumbnail and icon share one builder and differ only in the icon type passed:
            // Thumbnail here, Normal below. Neither reads the master entry, so both still work
            // when data is null.
            get { return Path.Item.CharacterCapacityIconPath(Path.Item.IconType.Thumbnail); }
        }
        public string IconImagePath
        {
            get { return Path.Item.CharacterCapacityIconPath(Path.Item.IconType.Normal); }
        }
        #endregion

    }   //  public class SoldierCapacityItemData : IItem
}
