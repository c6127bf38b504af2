/*
 * Supplies gold master data. CreateItemDataInstance builds a GoldItemData per element ID, which
 * throws if the entry is absent, and GetItemDataIterator walks the currency master tagged Gold.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class GoldItemDataManager : ItemDataCacheManager
    {
        public GoldItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new GoldItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CurrencyMaster, CurrencyMasterEntry>(InventoryItemType.Gold);
        }
    }
}
