/*
 * Supplies gacha ticket master data for one ticket item type. The stored type tags the
 * consumption-master iterator. CreateItemDataInstance builds GachaTicketData, which works out its
 * own type from the element ID.
 */
namespace Landetix.Model.Inventory
{
    using TeldaRel.Transaction;
    using Landetix.Dao.MasterData;

    public class GachaTicketItemDataManager : ItemDataCacheManager
    {
        private InventoryItemType itemType;

        public GachaTicketItemDataManager(InventoryItemType itemType)
        {
            this.itemType = itemType;
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new GachaTicketData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<ConsumptionItemMaster, ConsumptionItemMasterEntry>(this.itemType);
        }
    }
}
