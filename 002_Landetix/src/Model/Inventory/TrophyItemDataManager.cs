/*
 * Caches trophy item data by element ID in its own map and also indexes event trophies by event ID
 * and then by event scheme. Fetching a single event trophy that isn't cached also builds every
 * other trophy of that event, so later per-scheme lookups can be answered from the index.
 * GetItemDataInstanceList serves those lookups and scans the trophy master by event ID when the
 * index has nothing yet.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory
{
	public class TrophyItemDataManager : ItemDataCacheManager
	{
		private Dictionary<uint, ITrophyItemData> itemDataMap = new Dictionary<uint, ITrophyItemData>();
		/// <summary>
		/// The outer key is the event ID and the inner key is the scheme as uint; each list holds
		/// the trophies added for that pair, in insertion order.
		/// </summary>
		private Dictionary<int, Dictionary<uint, List<ITrophyItemData>>> byEventIDAndEventScheme = new Dictionary<int, Dictionary<uint, List<ITrophyItemData>>>();
		
		public TrophyItemDataManager() : base()
		{
		}

		public override IItem GetItemDataInstance (uint elementID)
		{
			if (itemDataMap.ContainsKey (elementID))
			{
				return itemDataMap [elementID];
			}
			var itemData = CreateItemDataInstance(elementID);
			if (null == itemData)
			{
				Debug.LogWarning ("failed to get item data of type " + this.GetType ().Name + " and id " + elementID);
				return null;
			}
			var trophyItemData = itemData as ITrophyItemData;
			AddInternal (trophyItemData);
			
			// A non-zero EventID pulls in all sibling trophies of that event from TrophyMaster,
			// skipping the one just added.
			if (0L != trophyItemData.EventID)
			{
				TrophyMaster master = HeapManager.Get (typeof( TrophyMaster ).ToString ()) as TrophyMaster;
				List<TrophyMasterEntry> eventTrophyMasters = master.FindAllByEventID (trophyItemData.EventID);
				eventTrophyMasters.ForEach ((trophyMaster) =>
				{
					if (trophyItemData.ElementID != trophyMaster.ID)
					{
						var item = CreateItemDataInstance (trophyMaster.ID);
						AddInternal (item as ITrophyItemData);
					}
				});
			}
			return itemData;
		}

		protected override IItem CreateItemDataInstance (uint elementID)
		{
			return new TrophyItemData(elementID);
		}
		
		public override IItemDataIterator GetItemDataIterator()
		{
			return new DaoBaseItemDataIter<TrophyMaster, TrophyMasterEntry>(InventoryItemType.Trophy);
		}

		private void AddInternal (ITrophyItemData trophyItemData)
		{
			itemDataMap.Add (trophyItemData.ElementID, trophyItemData);
			// Only Event-type trophies with a scheme are indexed. For example, EventID 12 with
			// scheme 2 goes into byEventIDAndEventScheme[12][2], while all other trophies live
			// only in itemDataMap.
			if (trophyItemData.Type == TrophyType.Event)
			{
				if (trophyItemData.EventSchemeType.HasValue)
				{
					var eventID = trophyItemData.EventID;
					var eventScheme = (uint)trophyItemData.EventSchemeType.Value;
					if (false == byEventIDAndEventScheme.ContainsKey (eventID))
					{
						byEventIDAndEventScheme.Add (eventID, new Dictionary<uint, List<ITrophyItemData>>());
					}
					if (false == byEventIDAndEventScheme[eventID].ContainsKey (eventScheme))
					{
						byEventIDAndEventScheme[eventID].Add (eventScheme, new List<ITrophyItemData>());
					}
					byEventIDAndEventScheme[eventID][eventScheme].Add (trophyItemData);
				}
			}
		}

		/// <summary>
		/// On a miss, builds every not yet cached trophy of the event, including ones of other
		/// schemes, and returns only those of the requested scheme.
		/// </summary>
		public List<ITrophyItemData> GetItemDataInstanceList(int eventID, uint eventScheme)
		{
			if (byEventIDAndEventScheme.ContainsKey(eventID) && byEventIDAndEventScheme[eventID].ContainsKey(eventScheme))
			{
				// Returns the cached list itself, so changes made by the caller show up in the
				// cache.
				return byEventIDAndEventScheme [eventID] [eventScheme];
			}
			TrophyMaster master = HeapManager.Get (typeof( TrophyMaster ).ToString ()) as TrophyMaster;
			List<TrophyMasterEntry> eventTrophyMasters = master.FindAllByEventID(eventID);
			eventTrophyMasters.ForEach ((trophyMaster) =>
			              {
				if (itemDataMap.ContainsKey( trophyMaster.ID ))
				{
					return;
				}
				var item = CreateItemDataInstance( trophyMaster.ID ) as ITrophyItemData;
				AddInternal( item );
			});
			if (byEventIDAndEventScheme.ContainsKey(eventID) && byEventIDAndEventScheme[eventID].ContainsKey(eventScheme))
			{
				return byEventIDAndEventScheme [eventID] [eventScheme];
			}
			// This empty list is not stored, so a later call for the same pair scans the master
			// again.
			return new List<ITrophyItemData> ();
		}
	}
}
