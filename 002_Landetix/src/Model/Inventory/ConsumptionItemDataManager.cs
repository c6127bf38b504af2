/*
 * Supplies consumption-item master data to the inventory model. CreateItemDataInstance builds one
 * ConsumptionItemData per element ID, and GetItemDataIterator walks the consumption master table
 * tagged as ConsumptionItem.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class ConsumptionItemDataManager : ItemDataCacheManager
    {
        public ConsumptionItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new ConsumptionItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<ConsumptionItemMaster, ConsumptionItemMasterEntry>(InventoryItemType.ConsumptionItem);
        }
    }
}
