/*
 * Plugs stamina capacity into ItemDataCacheManager. CreateItemDataInstance builds a
 * StaminaCapacityItemData for an element ID, which throws if the master entry is missing, and
 * GetItemDataIterator walks CapacityMaster entries tagged as InventoryItemType.StaminaCapacity.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
	public class StaminaCapacityItemDataManager : ItemDataCacheManager
	{
        public StaminaCapacityItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new StaminaCapacityItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CapacityMaster, CapacityMasterEntry>(InventoryItemType.StaminaCapacity);
        }

	}	// public class StaminaCapacityItemDataManager : ItemDataCacheManager

}
