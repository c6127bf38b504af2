/*
 * Supplies item-capacity master data. CreateItemDataInstance builds an ItemCapacityData per
 * element ID, and GetItemDataIterator walks the capacity master table tagged with the ItemCapacity
 * type.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class ItemCapacityDataManager : ItemDataCacheManager
    {
        public ItemCapacityDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new ItemCapacityData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CapacityMaster, CapacityMasterEntry>(InventoryItemType.ItemCapacity);
        }
    }
}
