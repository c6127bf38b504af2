/*
 * Finds user event models by event ID. They are held in a dictionary shared through HeapManager
 * and filled from the UserEventData DAO when needed. FindAllByEventIDs returns IDs that are
 * already cached, scans the stored entries once for the rest, and can insert empty records for IDs
 * that are still missing. FindByEventID calls it with a single ID. DeleteByEventID removes both
 * the stored entry and the cache entry, but only for IDs that are already cached.
 */
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Events.Common.UserEventData;
using System;
using System.Collections.Generic;

namespace Landetix.Events.Common
{
	public class UserEventDataModelCollection
	{
		public UserEventDataModelCollection()
		{
		}
		public IUserEventDataModel FindByEventID(int eventID, bool createIfNotFound)
		{
			Dictionary<int, IUserEventDataModel> models = this.FindAllByEventIDs(new List<int>
			{
				eventID
			}, createIfNotFound);
			// When createIfNotFound is false and no stored record has this event ID, the map lacks
			// the key and null is returned.
			if (!models.ContainsKey(eventID))
			{
				return null;
			}
			return models[eventID];
		}
		public Dictionary<int, IUserEventDataModel> FindAllByEventIDs(List<int> eventIDs, bool createIfNotFound)
		{
			Dictionary<int, IUserEventDataModel> cache = this.FindOrCreateHeapData();
			Dictionary<int, IUserEventDataModel> result = new Dictionary<int, IUserEventDataModel>();
			// Repeated input IDs are collapsed. For example, [5, 5, 7] with only 5 cached gives a
			// result of {5} and leaves {7} to look up.
			HashSet<int> eventIDNotFound = new HashSet<int>();
			eventIDs.ForEach(delegate(int eventID)
			{
				if (cache.ContainsKey(eventID))
				{
					if (!result.ContainsKey(eventID))
					{
						result.Add(eventID, cache[eventID]);
					}
				}
				else
				{
					if (!eventIDNotFound.Contains(eventID))
					{
						eventIDNotFound.Add(eventID);
					}
				}
			});
			if (eventIDNotFound.Count > 0)
			{
				Landetix.Dao.PlayerData.UserEventData userEventData = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventData>();
				userEventData.ForEachEntry<UserEventDataEntry>(delegate(UserEventDataEntry entry)
				{
					if (eventIDNotFound.Contains(entry.EventID))
					{
						IUserEventDataModel loadedModel = new UserEventDataModel(entry);
						cache.Add(loadedModel.EventID, loadedModel);
						result.Add(loadedModel.EventID, loadedModel);
						// The ID is removed after its first match, so only the first stored entry
						// for each event ID is loaded.
						eventIDNotFound.Remove(entry.EventID);
					}
				});
				if (createIfNotFound && eventIDNotFound.Count > 0)
				{
					using (HashSet<int>.Enumerator enumerator = eventIDNotFound.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							int missingEventID = enumerator.Current;
							UserEventDataEntry daoEntry = new UserEventDataEntry
							{
								ID = userEventData.NextID(),
								EventID = missingEventID,
								Data = new Dictionary<string, object>()
							};
							// Records created here are inserted into storage, added to the shared
							// cache and returned.
							userEventData.InsertEntry(daoEntry);
							IUserEventDataModel createdModel = new UserEventDataModel(daoEntry);
							cache.Add(createdModel.EventID, createdModel);
							result.Add(createdModel.EventID, createdModel);
						}
					}
				}
			}
			return result;
		}
		public void DeleteByEventID(int eventID)
		{
			Dictionary<int, IUserEventDataModel> cache = this.FindOrCreateHeapData();
			// Stored records that were never loaded into the cache are left untouched.
			if (cache.ContainsKey(eventID))
			{
				Landetix.Dao.PlayerData.UserEventData userEventData = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventData>();
				IUserEventDataModel userEventDataModel = cache[eventID];
				// The stored entry is removed by the record ID as a string, not by the event ID.
				userEventData.RemoveEntry(userEventDataModel.ID.ToString());
				cache.Remove(eventID);
			}
		}
		private Dictionary<int, IUserEventDataModel> FindOrCreateHeapData()
		{
			string name = "UserEventDataModel";
			// The `as` cast gives null both when nothing is stored under the name and when another
			// type is, and either way a new empty dictionary is registered.
			Dictionary<int, IUserEventDataModel> cache = HeapManager.Get(name) as Dictionary<int, IUserEventDataModel>;
			if (cache == null)
			{
				cache = new Dictionary<int, IUserEventDataModel>();
				HeapManager.Add(name, cache);
			}
			return cache;
		}
	}
}
