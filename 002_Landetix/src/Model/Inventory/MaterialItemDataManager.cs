/*
 * Plugs material into ItemDataCacheManager. CreateItemDataInstance builds a MaterialItemData per
 * element ID, and GetItemDataIterator walks CurrencyMaster entries tagged as
 * InventoryItemType.Material.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class MaterialItemDataManager : ItemDataCacheManager
    {
        public MaterialItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new MaterialItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CurrencyMaster, CurrencyMasterEntry>(InventoryItemType.Material);
        }
    }
}
