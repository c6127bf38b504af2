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
			Dictionary<int, IUserEventDataModel> dictionary = this.FindAllByEventIDs(new List<int>
			{
				eventID
			}, createIfNotFound);
			// Without createIfNotFound an event with no stored record is absent from the result,
			// so this returns null.
			if (!dictionary.ContainsKey(eventID))
			{
				return null;
			}
			return dictionary[eventID];
		}
		public Dictionary<int, IUserEventDataModel> FindAllByEventIDs(List<int> eventIDs, bool createIfNotFound)
		{
			Dictionary<int, IUserEventDataModel> map = this.FindOrCreateHeapData();
			Dictionary<int, IUserEventDataModel> dictionary = new Dictionary<int, IUserEventDataModel>();
			HashSet<int> eventIDNotFound = new HashSet<int>();
			// Duplicate IDs in the input are collapsed, so each event appears at most once in the
			// result.
			eventIDs.ForEach(delegate(int eventID)
			{
				if (map.ContainsKey(eventID))
				{
					if (!dictionary.ContainsKey(eventID))
					{
						dictionary.Add(eventID, map[eventID]);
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
				Landetix.Dao.PlayerData.UserEventData instance = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventData>();
				// Records loaded from storage go into both the shared cache and the result, and
				// each found ID leaves the missing set.
				instance.ForEachEntry<UserEventDataEntry>(delegate(UserEventDataEntry entry)
				{
					if (eventIDNotFound.Contains(entry.EventID))
					{
						IUserEventDataModel userEventDataModel = new UserEventDataModel(entry);
						map.Add(userEventDataModel.EventID, userEventDataModel);
						dictionary.Add(userEventDataModel.EventID, userEventDataModel);
						eventIDNotFound.Remove(entry.EventID);
					}
				});
				if (createIfNotFound && eventIDNotFound.Count > 0)
				{
					using (HashSet<int>.Enumerator enumerator = eventIDNotFound.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							int current = enumerator.Current;
							UserEventDataEntry daoEntry = new UserEventDataEntry
							{
								ID = instance.NextID(),
								EventID = current,
								Data = new Dictionary<string, object>()
							};
							// Records created here are inserted into storage, added to the shared
							// cache and returned.
							instance.InsertEntry(daoEntry);
							IUserEventDataModel userEventDataModel2 = new UserEventDataModel(daoEntry);
							map.Add(userEventDataModel2.EventID, userEventDataModel2);
							dictionary.Add(userEventDataModel2.EventID, userEventDataModel2);
						}
					}
				}
			}
			return dictionary;
		}
		public void DeleteByEventID(int eventID)
		{
			Dictionary<int, IUserEventDataModel> dictionary = this.FindOrCreateHeapData();
			// Only records already in the shared cache can be deleted; an event never looked up is
			// left in storage.
			if (dictionary.ContainsKey(eventID))
			{
				Landetix.Dao.PlayerData.UserEventData instance = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventData>();
				IUserEventDataModel userEventDataModel = dictionary[eventID];
				// Storage is keyed by the record ID as a string, not by the event ID.
				instance.RemoveEntry(userEventDataModel.ID.ToString());
				dictionary.Remove(eventID);
			}
		}
		private Dictionary<int, IUserEventDataModel> FindOrCreateHeapData()
		{
			// The cache lives in HeapManager under this fixed name, so every collection instance
			// shares one map.
			string name = "UserEventDataModel";
			Dictionary<int, IUserEventDataModel> dictionary = HeapManager.Get(name) as Dictionary<int, IUserEventDataModel>;
			if (dictionary == null)
			{
				dictionary = new Dictionary<int, IUserEventDataModel>();
				HeapManager.Add(name, dictionary);
			}
			return dictionary;
		}
	}
}
