/*
 * Plugs stamina into ItemDataCacheManager. CreateItemDataInstance builds a StaminaItemData for an
 * element ID, which throws when the entry is missing, and GetItemDataIterator walks CurrencyMaster
 * entries tagged as InventoryItemType.Stamina.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class StaminaItemDataManager : ItemDataCacheManager
    {
        public StaminaItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new StaminaItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CurrencyMaster, CurrencyMasterEntry>(InventoryItemType.Stamina);
        }

    }   //  class StaminaItemDataManager : ItemDataCacheManager
}
