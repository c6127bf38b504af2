/*
 * Describes stamina for display from a CurrencyMaster entry, with rarity fixed at 0 and empty
 * strings for both image paths. A missing entry throws here rather than logging, so every instance
 * that is built holds data.
 */
using System;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class StaminaItemData : IItem
    {
        private CurrencyMasterEntry data;

        public StaminaItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            if (data == null)
                throw (new System.Exception("the stamina item dao entry isn't found."));
        }

        // Interface of IItem
        #region
        public CurrencyMasterEntry Data { get { return this.data; } }
        /// <summary>
        /// The type is fixed, whatever element ID was used for the lookup.
        /// </summary>
        public InventoryItemType ItemType { get { return InventoryItemType.Stamina; } }
        public string ItemTypeString { get { return "兵糧"; } }
        public uint ElementID { get { return this.data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 0; } }
        public string ThumbnailImagePath { get { return string.Empty; } }
        public string IconImagePath { get { return string.Empty; } }
        #endregion

    }   //  class StaminaItemData : IItem
}
