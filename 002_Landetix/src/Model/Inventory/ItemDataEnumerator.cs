/*
 * Lets a foreach run over all items of one inventory type, asking InventoryDataModel for a new
 * iterator each time enumeration starts.
 */
using System.Collections;

namespace Landetix.Model.Inventory
{
    public class ItemDataEnumerator : IEnumerable
    {
        private InventoryItemType itemType;

        public ItemDataEnumerator(InventoryItemType inType)
        {
            this.itemType = inType;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return (System.Collections.IEnumerator)InventoryDataModel.GetIterator(this.itemType);
        }
    }
}
