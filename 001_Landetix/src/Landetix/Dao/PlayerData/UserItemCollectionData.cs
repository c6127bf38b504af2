/*
 * Keeps all of the player's item records inside one collection entry and looks them up by item
 * type ID and element ID. Every method goes through the Collection property. That property creates
 * and stores the entry on first need, so callers never see a null collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserItemCollectionData : TeldaRel.Transaction.MutableDaoBase<UserItemCollectionDataEntry>
	{
		public UserItemCollectionData(IList list) : base(list) {}
		public UserItemCollectionData(IDictionary dict) : base(dict) {}

		/// <summary> The player's collection: the one entry, made on first need. </summary>
		private UserItemCollectionDataEntry Collection
		{
			get
			{
				UserItemCollectionDataEntry entry = GetFirstEntry<UserItemCollectionDataEntry>();
				if (entry == null)
				{
					// When there is no entry yet, a new one is made and stored at once, so later
					// reads find it.
					entry = new UserItemCollectionDataEntry(1);
					InsertEntry(entry);
				}
				// This is set on every access, so the entry's change callback always reinserts
				// this same entry into the store.
				entry.OnChanged = () => InsertEntry(entry);
				return entry;
			}
		}

		public List<UserItemCollectionDataEntry.Record> FindAllRecords()
		{
			// A new list is returned, so adding to or removing from it leaves the collection's own
			// list unchanged.
			return new List<UserItemCollectionDataEntry.Record>(Collection.Records);
		}

		/// <summary> The record of the item; null when there is none and create is false. </summary>
		public UserItemCollectionDataEntry.Record FindRecord(string itemTypeID, uint elementID, bool create)
		{
			UserItemCollectionDataEntry collection = Collection;
			// Both the type ID, compared as an exact string, and the element ID must match; the
			// first match is used.
			UserItemCollectionDataEntry.Record record = collection.Records.Find(r => r.ItemTypeID == itemTypeID && r.ElementID == elementID);
			if (record == null && create)
			{
				record = new UserItemCollectionDataEntry.Record(collection, itemTypeID, elementID);
				collection.Records.Add(record);
				// The collection is reinserted after the new record is added, so the grown
				// collection is stored.
				InsertEntry(collection);
			}
			return record;
		}

		public List<UserItemCollectionDataEntry.Record> FindRecordsOfType(string itemTypeID)
		{
			// FindAll gives a new list, which is empty when no record has this type.
			return Collection.Records.FindAll(r => r.ItemTypeID == itemTypeID);
		}

	}
}
