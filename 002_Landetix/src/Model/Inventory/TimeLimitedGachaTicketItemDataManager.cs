/*
 * Plugs time-limited gacha tickets into ItemDataCacheManager. CreateItemDataInstance builds a
 * TimeLimitedGachaTicketItemData for an element ID, which throws on a missing master entry, and
 * GetItemDataIterator walks GachaTicketMaster entries tagged as
 * InventoryItemType.TimeLimitedGachaTicket.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
    public class TimeLimitedGachaTicketItemDataManager : ItemDataCacheManager
    {
        public TimeLimitedGachaTicketItemDataManager()
        {
        }

        protected override IItem CreateItemDataInstance(uint elementID)
        {
            return new TimeLimitedGachaTicketItemData(elementID);
        }

        public override IItemDataIterator GetItemDataIterator()
        {
            return new DaoBaseItemDataIter<GachaTicketMaster, GachaTicketMasterEntry>(InventoryItemType.TimeLimitedGachaTicket);
        }

    }   //  class TimeLimitedGachaTicketItemDataManager : ItemDataCacheManager
}
