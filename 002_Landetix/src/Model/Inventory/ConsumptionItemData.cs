/*
 * Wraps a ConsumptionItemMaster entry as a generic consumption item with a fixed type, type label
 * and rarity of 1.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class ConsumptionItemData : IItem
    {
        private ConsumptionItemMasterEntry data = null;

        public ConsumptionItemData(uint inElementID)
        {
            data = InventoryModel.GetDaoEntry<ConsumptionItemMaster, ConsumptionItemMasterEntry>(inElementID);
            // Only a warning is logged, so data can stay null. ElementID, ItemName, Description
            // and both image paths then throw NullReferenceException.
            if(data == null)
                Debug.LogWarning("consumption master data of ID " + inElementID + " isn't found.");
        }

        public ConsumptionItemMasterEntry Data
        {
            get { return data; }
        }

        #region IItem properties
        public InventoryItemType ItemType
        {
            get { return InventoryItemType.ConsumptionItem; }
        }
        public string ItemTypeString
        {
            get
            {
                return "消耗品";
            }
        }
        public uint ElementID { get { return data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 1; } }

        public string ThumbnailImagePath
        {
            // ElementID 12 gives "Textures/Accessories/12". The icon uses the same path.
            get { return string.Format("Textures/Accessories/{0}", ElementID); }
        }
        public string IconImagePath
        {
            get { return string.Format("Textures/Accessories/{0}", ElementID); }
        }
        #endregion

    }
}
