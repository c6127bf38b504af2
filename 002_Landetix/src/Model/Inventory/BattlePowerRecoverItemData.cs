/*
 * Wraps a ConsumptionItemMaster entry as a battle-power recovery item. The constructor looks up
 * the entry, resolves the concrete item type from the element ID, and derives how much battle
 * power one item restores. Icons are chosen by the entry's Value0, and the purchase limit comes
 * from Value2.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using System;

namespace Landetix.Model.Inventory
{
    public class BattlePowerRecoverItemData : IItem
    {
        private ConsumptionItemMasterEntry data = null;

        public BattlePowerRecoverItemData(uint inElementID)
        {
            data = InventoryModel.GetDaoEntry<ConsumptionItemMaster, ConsumptionItemMasterEntry>(inElementID);
            // Only a warning is logged, so data can stay null. ElementID, ItemName, Description,
            // PurchaseLimit and both image paths then throw NullReferenceException when read.
            if (data == null)
                Debug.LogWarning("consumption master data of ID " + inElementID + " isn't found.");

            ItemType = InventoryItemType.Convert("ConsumptionItemMaster", inElementID);

            // An ID that converts to BattlePowerRecoverItem3 gives RecoverAmount 3, and
            // BattlePowerRecoverItem1 gives 1. Any other converted type gives 0.
            RecoverAmount = ItemType == InventoryItemType.BattlePowerRecoverItem1 ? 1 :
                            ItemType == InventoryItemType.BattlePowerRecoverItem3 ? 3 : 0;
        }

        public ConsumptionItemMasterEntry Data
        {
            get { return data; }
        }

        #region IItem properties
        public InventoryItemType ItemType
        {
            get;
            private set;
        }

        public string ItemTypeString
        {
            get { return "太鼓"; }
        }

        public uint ElementID { get { return data.ID; } }

        public string ItemName { get { return data.Name; } }

        public string Description { get { return data.Description; } }

        public uint Rarity { get { return 1; } }

        public string ThumbnailImagePath
        {
            // The thumbnail and the icon are both keyed by Value0 and differ only in IconType:
            // Normal here, BoxAcceptedLine for the icon.
            get { return Path.Item.BattlePowerRecoverItemIconPath((uint)Data.Value0, Path.Item.IconType.Normal); }
        }

        public string IconImagePath
        {
            get { return Path.Item.BattlePowerRecoverItemIconPath((uint)Data.Value0, Path.Item.IconType.BoxAcceptedLine); }
        }
        #endregion

        #region BattlePowerRecoverItemData new properties
        public int RecoverAmount
        {
            get;
            private set;
        }
        public int PurchaseLimit
        {
            get { return data.Value2; }
        }
        #endregion
    }
}
