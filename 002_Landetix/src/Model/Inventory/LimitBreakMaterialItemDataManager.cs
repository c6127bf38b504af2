/*
 * Plugs limit break materials into ItemDataCacheManager. CreateItemDataInstance builds a
 * LimitBreakMaterialItemData for an element ID, and GetItemDataIterator walks
 * LimitBreakMaterialMaster entries tagged as InventoryItemType.LimitBreakMaterial.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class LimitBreakMaterialItemDataManager : ItemDataCacheManager
    {
        public LimitBreakMaterialItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new LimitBreakMaterialItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<LimitBreakMaterialMaster, LimitBreakMaterialMasterEntry>(InventoryItemType.LimitBreakMaterial);
        }

    }   //  class LimitBreakMaterialItemDataManager : ItemDataCacheManager
}
