/*
 * Wraps one stored item collection record, exposing its type, element ID, count and checked flag,
 * and passing increment and check calls to the record.
 */
namespace Landetix.Model.Item
{
    using TeldaRel;
    using Landetix.Dao.PlayerData;
    using Landetix.GameComponent;
    using Landetix.Model.Inventory;
    using System;

    public class UserItemCollectionModel
    {
        private UserItemCollectionDataEntry.Record entry;

        public UserItemCollectionModel(UserItemCollectionDataEntry.Record inRecord)
        {
            this.entry = inRecord;
        }

        public InventoryItemType ItemType
        {
            get
            {
                // The type is converted from the record's IDs on every read rather than stored.
                return InventoryItemType.Convert(entry.ItemTypeID, entry.ElementID);
            }
        }

        public uint ElementID
        {
            get
            {
                return entry.ElementID;
            }
        }

        public uint Count
        {
            get
            {
                return entry.Count;
            }
        }

        public bool IsChecked
        {
            get
            {
                return entry.IsChecked;
            }
        }

        public uint Increment(uint count = 1)
        {
            // Whatever the record's Increment returns is passed back unchanged, and the default
            // step is 1.
            return entry.Increment(count);
        }

        public void Check()
        {
            entry.Check();
        }
    }
}
