/*
 * Plugs soldier capacity into ItemDataCacheManager. CreateItemDataInstance builds a
 * SoldierCapacityItemData for an element ID, and GetItemDataIterator walks CapacityMaster entries
 * tagged as InventoryItemType.SoldierCapacity.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Inventory
{
    public class SoldierCapacityItemDataManager : ItemDataCacheManager
    {
        public SoldierCapacityItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new SoldierCapacityItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CapacityMaster, CapacityMasterEntry>(InventoryItemType.SoldierCapacity);
        }
    }
}
