/*
 * Supplies gem master data. CreateItemDataInstance builds a GemItemData per element ID, and
 * GetItemDataIterator walks the currency master table tagged with the Gem type.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class GemItemDataManager : ItemDataCacheManager
    {
        public GemItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new GemItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<CurrencyMaster, CurrencyMasterEntry>(InventoryItemType.Gem);
        }
    }
}
