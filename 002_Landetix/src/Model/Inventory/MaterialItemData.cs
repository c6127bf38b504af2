/*
 * Describes the material currency for display. Name and description come from a CurrencyMaster
 * entry, the same master table that money and stamina read. Rarity is fixed at 0, the type label
 * is fixed, and one common texture serves as both image paths.
 */
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.Model.Inventory
{
    public class MaterialItemData : IItem
    {
        private CurrencyMasterEntry data;

        public MaterialItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            // Failure only logs a warning. A null entry makes ElementID, ItemName and Description
            // throw when read.
            if (data == null)
                UnityEngine.Debug.LogWarning("failed to find material item data dao entry. elementID: " + elementID);
        }

        // Interface member
        #region
        public CurrencyMasterEntry Data { get { return this.data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.Material; } }
        public string ItemTypeString { get { return "資材"; } }
        public uint ElementID { get { return this.data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 0; } }
        public string ThumbnailImagePath { get { return "Textures/Common/material.png"; } }
        public string IconImagePath { get { return "Textures/Common/material.png"; } }
        #endregion

    }   //  public class MaterialItemData : IItem
}
