/*
 * Walks the entries of one master DAO and turns each entry into an inventory item through
 * InventoryDataModel.GetItemData using the entry's ID. When the item type already names a specific
 * element, the iterator does not step at all and Current returns that single item directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel.Transaction;

namespace Landetix.Model.Inventory {
    public class DaoBaseItemDataIter<DaoType, DaoEntryType> : IItemDataIterator
							where DaoType : TeldaRel.Transaction.Dao
							where DaoEntryType : DaoEntry
    {
        InventoryItemType itemType;
        DaoType masterData;
        /// <summary>
        /// Index into the DAO's entry list; -1 means before the first entry, so the first MoveNext
        /// lands on 0.
        /// </summary>
        int position = -1;

        public DaoBaseItemDataIter(InventoryItemType inItemType) {
            this.itemType = inItemType;
            this.masterData = InventoryModel.GetDao<DaoType>();
            position = -1;
        }

        // Gain support regardless System.Collection.IEnumerator or IEnumerator<T>
        Object IEnumerator.Current { get { return Current; }}

        private bool isOnlyOneEntryData {
            get {
                // uint.MaxValue is the marker for a type without a specific element, matching the
                // check in InventoryDataModel.GetItemData.
                return itemType.ElementID != uint.MaxValue;
            }
        }

        //メソッド
        public bool MoveNext()
        {
            if (isOnlyOneEntryData) {
                // In single-element mode a foreach yields nothing; the item is only reached by
                // reading Current.
                return false;
            }

            position++;
            return (position < masterData.Entries<DaoEntryType>().Count);
        }

        public bool MovePrev() {
            if (isOnlyOneEntryData) {
                return false;
            }

            // Stops at index 0, so MovePrev from the reset position -1 also returns false.
            if (position <= 0) {
                return false;
            }

            position--;
            return true;
        }

        public void Reset()
        {
            this.position = -1;
        }

        public void ResetToFirst() {
            this.position = 0;
        }

        public void ResetToLast() {
            // An empty entry list gives -1, the same as Reset.
            this.position = masterData.Entries<DaoEntryType>().Count - 1;
        }

        //プロパティ
        public IItem Current
        {
            get
            {
                if (isOnlyOneEntryData) {
                    return InventoryDataModel.GetItemData(itemType);
                }
                List<DaoEntryType> entries = masterData.Entries<DaoEntryType>();
                if (entries == null) {
                    global::Debug.Log("entries of " + typeof(DaoEntryType).Name + " is null");
                    return null;
                }
                if (position < 0 || position >= entries.Count) {
                    return null;
                }
                DaoEntryType entry = masterData.Entries<DaoEntryType>()[position] as DaoEntryType;
                return InventoryDataModel.GetItemData(itemType, entry.ID);
            }
        }

		public void Dispose() {}
    }
}
