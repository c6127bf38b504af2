/*
 * Supplies the item data cache for trait books: each element ID becomes a TraitBookItemData, and
 * iteration walks the entries of TraitBookMaster.
 */
using Landetix.Dao.MasterData;
namespace Landetix.Model.Inventory
{
	public class TraitBookItemDataManager : ItemDataCacheManager
	{
		public TraitBookItemDataManager() : base()
		{
		}

		protected override IItem CreateItemDataInstance (uint elementID)
		{
			return new TraitBookItemData(elementID);
		}

		public override IItemDataIterator GetItemDataIterator()
		{
			return new DaoBaseItemDataIter<TraitBookMaster, TraitBookMasterEntry>(InventoryItemType.TraitBook);
		}
	}
}
