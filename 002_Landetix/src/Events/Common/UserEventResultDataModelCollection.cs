/*
 * Finds, loads, creates and deletes event result models by event ID. Loaded models are kept in one
 * dictionary stored in HeapManager, so every instance of this class shares it. IDs not yet in that
 * dictionary are looked up by scanning the DAO's entries, and when asked, new entries are inserted
 * for any IDs still missing.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Dao.PlayerData;

namespace Landetix.Events.Common
{
	public class UserEventResultDataModelCollection
	{
		public UserEventResultDataModelCollection ()
		{
		}
		
        public IUserEventResultDataModel FindByEventID(int eventID, bool createIfNotFound) {
            Dictionary<int, IUserEventResultDataModel> found  = FindAllByEventIDs (new List<int> {eventID}, createIfNotFound);
            // Null when the ID is neither cached nor stored and createIfNotFound is false.
            if(!found.ContainsKey (eventID)) { return null; }
            return found [eventID];
        }
        
        public Dictionary<int, IUserEventResultDataModel> FindAllByEventIDs(List<int> eventIDs, bool createIfNotFound) {            
            // get scheme data from HeapManager
            Dictionary<int, IUserEventResultDataModel> map = FindOrCreateHeapData ();

            // check scheme data in HeapManager(map)
            Dictionary<int, IUserEventResultDataModel> found = new Dictionary<int, IUserEventResultDataModel> ();
            // Each requested ID lands in found or in eventIDNotFound once, so repeated IDs in
            // eventIDs are handled as one.
            HashSet<int> eventIDNotFound = new HashSet<int> ();
            eventIDs.ForEach (delegate (int eventID) {
                if (map.ContainsKey (eventID)) {
                    if (!found.ContainsKey (eventID)) { found.Add (eventID, map [eventID]); }
                } else if (!eventIDNotFound.Contains (eventID)) {
                    eventIDNotFound.Add (eventID);
                }
            });
            
            // search from dao if search key is not contains in HeapManager(map)
            if (0 < eventIDNotFound.Count) {
                Landetix.Dao.PlayerData.UserEventResultData userEventResultDao = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventResultData> ();
                userEventResultDao.ForEachEntry<UserEventResultDataEntry> (delegate(UserEventResultDataEntry entry) {
                    // Removing a matched ID means a later DAO entry with the same EventID is
                    // skipped, so map.Add never meets a duplicate key here.
                    if(eventIDNotFound.Contains (entry.EventID)) {
                        IUserEventResultDataModel schemeData = new UserEventResultDataModel (entry);
                        map.Add (schemeData.EventID, schemeData);
                        found.Add (schemeData.EventID, schemeData);
                        eventIDNotFound.Remove (entry.EventID);
                    } 
                });
                
                // create if is flagged(createIfNotFound)
                if (createIfNotFound && 0 < eventIDNotFound.Count) {
                    // Newly created models go into both the result and the shared map.
                    foreach (int eventID in eventIDNotFound) {
                        // Example: for eventIDs [5, 7] with 5 cached and no stored entry for 7, a
                        // new entry with EventID 7 and empty Data is inserted, and the result
                        // holds models for both 5 and 7.
                        UserEventResultDataEntry entry = new UserEventResultDataEntry ();
                        entry.EventID = eventID;
                        entry.Data = new Dictionary<string, object> ();
                        userEventResultDao.InsertEntry (entry);
                        
                        IUserEventResultDataModel schemeData = new UserEventResultDataModel (entry);
                        map.Add (schemeData.EventID, schemeData);
                        found.Add (schemeData.EventID, schemeData);
                    }
                }
            }
            return found;
        }
        
        public void DeleteByEventID(int eventID) {
            Dictionary<int, IUserEventResultDataModel> map = FindOrCreateHeapData ();
            // Only models already in the shared map are deleted; an event never loaded through
            // this class leaves its stored entry untouched.
            if(map.ContainsKey(eventID)) {
                Landetix.Dao.PlayerData.UserEventResultData userEventResultDao = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.PlayerData.UserEventResultData> ();
                IUserEventResultDataModel model = map [eventID];
                // The DAO entry is removed by the model's ID as a string, and the model is dropped
                // from the shared map so later finds no longer return it.
                userEventResultDao.RemoveEntry (model.ID.ToString());
                map.Remove (eventID);
            }
        }

        private Dictionary<int, IUserEventResultDataModel> FindOrCreateHeapData() {
            string key = "UserEventResultDataModel";
            // The map lives in HeapManager under a fixed key and is created and registered on
            // first use.
            Dictionary<int, IUserEventResultDataModel> map = HeapManager.Get (key) as Dictionary<int, IUserEventResultDataModel>;
            if(null == map) {
                map = new Dictionary<int, IUserEventResultDataModel> ();
                HeapManager.Add (key, map);
            }
            return map;
        }
	}
}
