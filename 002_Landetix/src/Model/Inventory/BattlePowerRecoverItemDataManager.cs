/*
 * Supplies recovery item data. Each element ID becomes a new BattlePowerRecoverItemData, and
 * iteration runs over ConsumptionItemMaster entries under the item type given at construction.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class BattlePowerRecoverItemDataManager : ItemDataCacheManager
    {
        /// <summary>
        /// This is read only by the iterator. CreateItemDataInstance lets each item work out its
        /// own type from the element ID.
        /// </summary>
        private InventoryItemType itemType;

        public BattlePowerRecoverItemDataManager(InventoryItemType itemType)
        {
            this.itemType = itemType;
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new BattlePowerRecoverItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<Landetix.Dao.MasterData.ConsumptionItemMaster, Landetix.Dao.MasterData.ConsumptionItemMasterEntry>(itemType);
        }
    }
}
