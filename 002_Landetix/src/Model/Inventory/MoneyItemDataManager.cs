/*
 * Plugs money into ItemDataCacheManager. CreateItemDataInstance builds a MoneyItemData for an
 * element ID, and GetItemDataIterator walks CurrencyMaster entries tagged as
 * InventoryItemType.Money.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class MoneyItemDataManager : ItemDataCacheManager
    {
        public MoneyItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new MoneyItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CurrencyMaster, CurrencyMasterEntry>(InventoryItemType.Money);
        }
    }
}
