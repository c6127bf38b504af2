/*
 * Describes the stamina capacity for display from a CapacityMaster entry, with rarity fixed at 1
 * and empty strings for both image paths. A missing entry throws, so every instance that is built
 * holds data.
 */
using System;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
	public class StaminaCapacityItemData : IItem
	{
        private CapacityMasterEntry data;

        public StaminaCapacityItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<
                CapacityMaster, CapacityMasterEntry>(elementID);
            // InventoryItemStaminaCapacity throws the same message text, so a search for this
            // message can lead to either place.
            if (data == null)
                throw (new System.Exception("Can't initialize InventoryItemStaminaCapacity."));
        }

        // Interface member.
        #region
        public CapacityMasterEntry Data { get { return this.data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.StaminaCapacity; } }
        public string ItemTypeString { get { return "兵糧最大値"; } }
        public uint ElementID { get { return this.data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 1; } }
        public string ThumbnailImagePath { get { return string.Empty; } }
        public string IconImagePath { get { return string.Empty; } }
        #endregion

    }	// class StaminaCapacityItemData : IItem
}
