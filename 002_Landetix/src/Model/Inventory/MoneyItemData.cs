/*
 * Describes money for display from a CurrencyMaster entry. Rarity is fixed at 0, the type label is
 * fixed, and the same money texture serves as thumbnail and icon.
 */
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.Model.Inventory
{
    public class MoneyItemData : IItem
    {
        private CurrencyMasterEntry data;

        public MoneyItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            // The warning does not include the element ID. A null entry leaves ElementID, ItemName
            // and Description to throw NullReferenceException when read.
            if (data == null) {
                Debug.LogWarning("the money item dao entry isn't found.");
            }
        }

        // Interface member
        #region
        public CurrencyMasterEntry Data { get { return this.data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.Money; } }
        public string ItemTypeString { get { return "銅銭"; } }
        public uint ElementID { get { return this.data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 0; } }
        public string ThumbnailImagePath { get { return "Textures/Common/money.png"; } }
        public string IconImagePath { get { return "Textures/Common/money.png"; } }
        #endregion

    }   //  public class MoneyItemData : IItem
}
