/*
 * Keeps the player's owned trophies as an in-memory view over the stored trophy records, indexed
 * by instance ID and, for event trophies, by event ID and event scheme. Most reads call UpdateList
 * first, which clears both indexes and rebuilds them from the store, so the maps act as a cache
 * that must be rebuilt before use. Adding a trophy for an event scheme first drops the held trophy
 * for that same event and scheme, both in memory and in the store. The helper classes below split
 * trophy lists into rank-match and other groups, page them, group them by month and order them.
 */
using System;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Model.Inventory;

namespace Landetix.Model.Inventory {
    public class TrophyInventory : IInventory {
        /// <summary>
        /// Trophy record store; when it is null, UpdateList leaves both indexes empty.
        /// </summary>
        private UserTrophyData userTrophyData;
        private Dictionary<uint, IInventoryItem> inventoryItemMap = new Dictionary<uint, IInventoryItem>();
        /// <summary>
        /// Event trophies keyed by EventID and then by EventSchemeType as uint; it holds at most
        /// one trophy per pair, and an inner map is removed once it becomes empty.
        /// </summary>
        private Dictionary<int, Dictionary<uint, IInventoryItemTrophy>> byEventIDAndEventScheme = new Dictionary<int, Dictionary<uint, IInventoryItemTrophy>>();

        public TrophyInventory()
        {
            userTrophyData = InventoryModel.GetDao<UserTrophyData>();
        }

        /// <summary>
        /// Rebuilds both inventoryItemMap and byEventIDAndEventScheme from the store.
        /// </summary>
        public void UpdateList() {
            // Both indexes are cleared together so that the rebuild cannot leave stale entries in
            // either one.
            inventoryItemMap.Clear();
            byEventIDAndEventScheme.Clear();
            if (userTrophyData != null) {
                userTrophyData.ForEachEntry<UserTrophyDataEntry>((UserTrophyDataEntry userTrophyDataEntry) => {
                    IInventoryItemTrophy inventoryItemTrophy = new InventoryItemTrophy(userTrophyDataEntry);
                    AddInternalEntry(inventoryItemTrophy);
                });
            }
        }

        public List<IInventoryItem> Items {
            get {
                // Each read rebuilds from the store and returns a new list, so callers can change
                // it without touching the cache.
                UpdateList();
                return new List<IInventoryItem>(inventoryItemMap.Values);
            }
        }

        public uint ItemEntryCount {
            // Reports the size of the last rebuild without refreshing; ItemEntryCount and
            // ItemCount are equal because each trophy counts once.
            get { return (uint)inventoryItemMap.Count; }
        }

        public uint ItemCount {
            get { return (uint)inventoryItemMap.Count; }
        }

        public List<IInventoryItem> AddEntry(uint elementID, uint count) {
            // count is not valid for trophy.
            if (count != 1) {
                throw new Exception("count must be one.");
            }

            UserTrophyDataEntry newUserTrophyDataDataEntry = new UserTrophyDataEntry();
            newUserTrophyDataDataEntry.TrophyID = elementID;
            IInventoryItemTrophy addedInventoryItemTrophy = new InventoryItemTrophy(newUserTrophyDataDataEntry);
            ITrophyItemData trophyItemData = addedInventoryItemTrophy.TrophyItemData;
            // Rebuild first so the event index matches the store before looking for a trophy to
            // replace.
            UpdateList();
            IInventoryItem addedItem;
            // For an event-scheme trophy, the indexed trophy with the same EventID and scheme is
            // removed from memory and from the store before the new one is inserted, so the pair
            // keeps at most one trophy.
            if (trophyItemData.EventSchemeType != null) {
                RemoveEntriesByEventIDAndEventScheme(trophyItemData.EventID, (uint)trophyItemData.EventSchemeType);
            }
            // The ID comes from the store's NextID and is set before insertion and before
            // AddInternalEntry reads InstanceID as the map key.
            newUserTrophyDataDataEntry.ID = userTrophyData.NextID();
            userTrophyData.InsertEntry(newUserTrophyDataDataEntry);
            AddInternalEntry(addedInventoryItemTrophy);
            addedItem = addedInventoryItemTrophy;
            return new List<IInventoryItem>() { addedItem };
        }

        public IInventoryItem RemoveEntry(uint instanceID) {
            // Removes the trophy from the in-memory indexes first (null when the ID is not
            // cached), then removes the store record by the ID's decimal string whether or not it
            // was cached.
            IInventoryItemTrophy removedTrophy = RemoveInternalEntry(instanceID);

            userTrophyData.RemoveEntry(instanceID.ToString());
            return removedTrophy;
        }

        public IInventoryItemTrophy GetInventoryItemTrophy(uint instanceID) {
            // Reads the cache as the last rebuild left it; returns null when the ID is absent or
            // the item is not a trophy.
            if (inventoryItemMap.ContainsKey(instanceID)) {
                return inventoryItemMap[instanceID] as IInventoryItemTrophy;
            } else {
                return null;
            }
        }

        public List<IInventoryItemTrophy> GetInventoryItemTrophyList(bool includeNotOwned) {
            UpdateList();
            List<IInventoryItemTrophy> ret = new List<IInventoryItemTrophy>();
            // With includeNotOwned, the result follows the order of the trophy master data: each
            // master trophy yields the owned item when one has the same ElementID, and otherwise
            // an unowned InventoryItemTrophy built from the ElementID.
            if (includeNotOwned) {
                Dictionary<uint, IInventoryItemTrophy> trophyDict = new Dictionary<uint, IInventoryItemTrophy>();
                // All owned trophies
                foreach(KeyValuePair<uint, IInventoryItem> pair in inventoryItemMap) {
                    IInventoryItem iItem = pair.Value;
                    // Dictionary.Add throws ArgumentException if two owned trophies share an
                    // ElementID; owned trophies whose ElementID does not appear in the master
                    // iteration are not returned.
                    trophyDict.Add(iItem.ItemData.ElementID, iItem as IInventoryItemTrophy);
                }
                // all non owned trophies
                IItemDataIterator itemDataIterator = InventoryDataModel.GetIterator(InventoryItemType.Trophy);
                while(itemDataIterator.MoveNext()) {
                    IItem trophy = (IItem)itemDataIterator.Current;
                    if (trophyDict.ContainsKey(trophy.ElementID)) {
                        ret.Add(trophyDict[trophy.ElementID]);
                    }else {
                        ret.Add(new InventoryItemTrophy(trophy.ElementID));
                    }
                }
            } else {
                // Owned only: the order follows the enumeration order of inventoryItemMap.
                foreach(KeyValuePair<uint, IInventoryItem> pair in inventoryItemMap) {
                    IInventoryItem iItem = pair.Value;
                    ret.Add(iItem as IInventoryItemTrophy);
                }
            }
            return ret;
        }

        public List<IInventoryItemTrophy> GetClosedEventInventoryItemTrophy(bool includeNotOwned) {
            UpdateList();
            List<EventSchedule> eventSchedules = new EventScheduleBuilder().BuildAfterClosedEventSchedules();
            return GetEventInventoryItemTrophy(eventSchedules, includeNotOwned);
        }

        public List<IInventoryItemTrophy> GetAllEventInventoryItemTrophy(bool includeNotOwned) {
            UpdateList();
            // Follows the same path as GetClosedEventInventoryItemTrophy; only the Int64.MaxValue
            // argument to BuildAfterClosedEventSchedules differs.
            List<EventSchedule> eventSchedules = new EventScheduleBuilder().BuildAfterClosedEventSchedules(Int64.MaxValue);
            return GetEventInventoryItemTrophy(eventSchedules, includeNotOwned);
        }

        private List<IInventoryItemTrophy> GetEventInventoryItemTrophy(List<EventSchedule> eventSchedules, bool includeNotOwned) {
            // Lookups use the TrophyInventory obtained from InventoryModel rather than this
            // instance.
            TrophyInventory trophyInventory = InventoryModel.GetInventory<TrophyInventory>();
            TrophyItemDataManager trophyItemDataManager = InventoryDataModel.GetItemDataManager(InventoryItemType.Trophy) as TrophyItemDataManager;

            List<IInventoryItemTrophy> inventoryItemTrophyList = new List<IInventoryItemTrophy>();
            // Output is ordered by schedule and then by the order of each schedule's schemes, with
            // at most one entry per schedule and scheme.
            eventSchedules.ForEach((EventSchedule eventSchedule) => {
                eventSchedule.Master.Schemes.ForEach((EventScheduleMasterEntry.EventSchemeEntry scheme) => {
                    // Scheme names are mapped to EventSchemeType by name; Enum.Parse throws
                    // ArgumentException for a name that is not a member.
                    uint eventScheme = (uint)Enum.Parse(typeof(EventSchemeType), scheme.Name);
                    IInventoryItemTrophy inventoryItemTrophy = trophyInventory.GetInventoryItemByEventIDAndEventScheme(eventSchedule.EventID, eventScheme);
                    if (inventoryItemTrophy != null) {
                        inventoryItemTrophyList.Add(inventoryItemTrophy);
                    } else if (includeNotOwned) {
                        // Unowned: the first master trophy for the event and scheme stands in;
                        // when the master has none, the pair is skipped.
                        List<ITrophyItemData> trophyList = trophyItemDataManager.GetItemDataInstanceList(eventSchedule.EventID, eventScheme);
                        if (trophyList.Count > 0) {
                            inventoryItemTrophy = new InventoryItemTrophy(trophyList[0].ElementID);
                            inventoryItemTrophyList.Add(inventoryItemTrophy);
                        }
                    }
                });
            });

            return inventoryItemTrophyList;
        }

        public IInventoryItemTrophy GetInventoryItemByEventIDAndEventScheme(int eventID, uint eventScheme) {
            // Returns null when either the event ID or the scheme is missing; reads the cache
            // without rebuilding.
            if (byEventIDAndEventScheme.ContainsKey(eventID) && byEventIDAndEventScheme[eventID].ContainsKey(eventScheme)) {
                return byEventIDAndEventScheme[eventID][eventScheme];
            } else {
                return null;
            }
        }

        private void AddInternalEntry(IInventoryItemTrophy inventoryItemTrophy) {
            // Dictionary.Add throws on a duplicate InstanceID, which is why UpdateList clears the
            // map before reloading.
            inventoryItemMap.Add(inventoryItemTrophy.InstanceID, inventoryItemTrophy);
            // Register to eventID and eventScheme dictonary
            if (inventoryItemTrophy.TrophyItemData.Type == TrophyType.Event) {
                if (inventoryItemTrophy.TrophyItemData.EventSchemeType != null) {
                    int eventID = inventoryItemTrophy.TrophyItemData.EventID;
                    uint eventScheme = (uint)inventoryItemTrophy.TrophyItemData.EventSchemeType;
                    if (!byEventIDAndEventScheme.ContainsKey(eventID)) {
                        byEventIDAndEventScheme.Add(eventID, new Dictionary<uint, IInventoryItemTrophy>());
                    }
                    if (!byEventIDAndEventScheme[eventID].ContainsKey(eventScheme)) {
                        byEventIDAndEventScheme[eventID].Add(eventScheme, inventoryItemTrophy);
                    }
                }
            }
        }

        private IInventoryItemTrophy RemoveInternalEntry(uint instanceID) {
            IInventoryItem iInventoryItemTrophy = null;

            // An unknown ID returns null and leaves both indexes untouched.
            if (!inventoryItemMap.ContainsKey(instanceID)) {
                return null;
            }
            iInventoryItemTrophy = inventoryItemMap[instanceID];
            IInventoryItemTrophy removedInventoryItemTrophy = iInventoryItemTrophy as IInventoryItemTrophy;
            inventoryItemMap.Remove(instanceID);
            // Clears the event index slot for the trophy's event and scheme, then drops the
            // event's inner map once it is empty, so ContainsKey on an event ID means at least one
            // scheme is held.
            if (removedInventoryItemTrophy.TrophyItemData.Type == TrophyType.Event) {
                if (removedInventoryItemTrophy.TrophyItemData.EventSchemeType != null) {
                    int eventID = removedInventoryItemTrophy.TrophyItemData.EventID;
                    uint eventScheme = (uint)removedInventoryItemTrophy.TrophyItemData.EventSchemeType;
                    if (byEventIDAndEventScheme.ContainsKey(eventID) && byEventIDAndEventScheme[eventID].ContainsKey(eventScheme)) {
                        byEventIDAndEventScheme[eventID].Remove(eventScheme);
                        if (byEventIDAndEventScheme[eventID].Count == 0) {
                            byEventIDAndEventScheme.Remove(eventID);
                        }
                    }
                }
            }

            return removedInventoryItemTrophy;
        }

        private void RemoveEntriesByEventIDAndEventScheme(int eventID, uint eventScheme) {
            if (byEventIDAndEventScheme.ContainsKey(eventID) && byEventIDAndEventScheme[eventID].ContainsKey(eventScheme)) {
                   // Removes only the single indexed trophy for the pair, first from memory and
                   // then from the store; nothing happens when the pair is not indexed.
                   uint instanceID = byEventIDAndEventScheme[eventID][eventScheme].InstanceID;
                    RemoveInternalEntry(instanceID);
                    userTrophyData.RemoveEntry(instanceID.ToString());
            }
        }
    }

    /// <summary>
    /// Splits a trophy list into rank-match trophies and all others; both keys exist even when a
    /// group is empty.
    /// </summary>
    public class TrophyCategorizedCollection {
        private Dictionary<bool, List<IInventoryItemTrophy>> trophiesByRankMatchOrNot;

        public TrophyCategorizedCollection(List<IInventoryItemTrophy> inventoryItemTrophyList) {
            Dictionary<bool, List<IInventoryItemTrophy>> trophiesByRankMatchOrNot = new Dictionary<bool, List<IInventoryItemTrophy>>();
            trophiesByRankMatchOrNot.Add(true, new List<IInventoryItemTrophy>());
            trophiesByRankMatchOrNot.Add(false, new List<IInventoryItemTrophy>());

            inventoryItemTrophyList.ForEach((IInventoryItemTrophy inventoryItemTrophy) => {
                // A null EventSchemeType counts as not rank match.
                bool isRankMatch = (inventoryItemTrophy.TrophyItemData.EventSchemeType != null) && (inventoryItemTrophy.TrophyItemData.EventSchemeType == EventSchemeType.RankMatch);
                trophiesByRankMatchOrNot[isRankMatch].Add(inventoryItemTrophy);
            });
            this.trophiesByRankMatchOrNot = trophiesByRankMatchOrNot;
        }

        public TrophyListEnumerator GetTrophyListEnumerator(bool isRankMatch, IComparer<IInventoryItemTrophy> comparer, int countPerIteration) {
            // Sorts the stored group in place, so the order persists into later calls; the
            // enumerator pages over that same list.
            trophiesByRankMatchOrNot[isRankMatch].Sort(comparer);
            return new TrophyListEnumerator(trophiesByRankMatchOrNot[isRankMatch], countPerIteration);
        }
    }

    /// <summary>
    /// Enumerates a list in pages of countPerIteration items; Current is null before the first
    /// MoveNext and after the end.
    /// </summary>
    public class TrophyListEnumerator: IEnumerator<List<IInventoryItemTrophy>> {
        private List<IInventoryItemTrophy> list;
        private int currentIndex;
        private int lastIndex;
        private List<IInventoryItemTrophy> currentList;
        private int countPerIteration;

        public TrophyListEnumerator(List<IInventoryItemTrophy> list, int countPerIteration) {
            this.countPerIteration = countPerIteration;
            this.list = list;
            currentIndex = -1;
            // lastIndex is fixed here from the list's length at construction.
            lastIndex = this.list.Count - 1;
            currentList = null;
        }

        void IDisposable.Dispose() {
        }

        object System.Collections.IEnumerator.Current {
            get { return Current; }
        }

        public bool MoveNext() {
            int count = 0;
            currentList = new List<IInventoryItemTrophy>();
            // For example, 5 items with countPerIteration 2 give pages of indexes 0-1, then 2-3,
            // then 4, and the fourth call returns false; a countPerIteration of 0 or less ends at
            // once.
            while(count < countPerIteration && currentIndex < lastIndex) {
                currentIndex++;
                count++;
                currentList.Add(list[currentIndex]);
            }
            if (currentList.Count == 0) {
                currentList = null;
                return false;
            }

            return true;
        }

        public void Reset() {
            // Reset only rewinds the index; Current keeps the last page until MoveNext runs.
            currentIndex = -1;
        }

        public List<IInventoryItemTrophy> Current {
            get { return currentList; }
        }
    }

    /// <summary>
    /// Enumerates event trophies grouped by calendar month, newest month first.
    /// </summary>
    public class TrophyGroupedByMonthEnumerator: IEnumerator<List<IInventoryItemTrophy>> {
        private Dictionary<DateTime, List<IInventoryItemTrophy>> trophiesByMonth;
        private List<DateTime> months;
        private int currentIndex;
        private int lastIndex;
        private List<IInventoryItemTrophy> currentList;

        public TrophyGroupedByMonthEnumerator(List<IInventoryItemTrophy> inventoryItemTrophyList) {
            currentIndex = -1;
            currentList = null;

            Dictionary<DateTime, List<IInventoryItemTrophy>> trophiesByMonth = new Dictionary<DateTime, List<IInventoryItemTrophy>>();
            // Sorts the caller's list in place by Year, then Month, then EventOpenedAt, all
            // ascending, so each month's group keeps that ascending order.
            inventoryItemTrophyList.Sort((IInventoryItemTrophy a, IInventoryItemTrophy b) => {
                int compareResult = a.TrophyItemData.Year.CompareTo(b.TrophyItemData.Year);
                if (compareResult == 0) {
                    compareResult = a.TrophyItemData.Month.CompareTo(b.TrophyItemData.Month);
                    if (compareResult == 0) {
                        compareResult = a.TrophyItemData.EventOpenedAt.CompareTo(b.TrophyItemData.EventOpenedAt);
                    }
                }
                return compareResult;
            });

            inventoryItemTrophyList.ForEach((IInventoryItemTrophy inventoryItemTrophy) => {
                ITrophyItemData trophyItemData = inventoryItemTrophy.TrophyItemData;
                // Trophies with EventID 0 are left out of every group.
                if (trophyItemData.EventID != 0) {
                    // The key is the first day of the trophy's month; new DateTime throws
                    // ArgumentOutOfRangeException when Month is outside 1 to 12.
                    DateTime dateTime = new DateTime(trophyItemData.Year, trophyItemData.Month, 1);
                    if (!trophiesByMonth.ContainsKey(dateTime)) {
                        trophiesByMonth.Add(dateTime, new List<IInventoryItemTrophy>());
                    }
                    trophiesByMonth[dateTime].Add(inventoryItemTrophy);
                }
            });
            this.trophiesByMonth = trophiesByMonth;
            List<DateTime> months = new List<DateTime>();
            foreach (KeyValuePair<DateTime, List<IInventoryItemTrophy>> date in trophiesByMonth) {
                months.Add(date.Key);
            }
            // Comparing b to a sorts descending, which puts the latest month at index 0.
            months.Sort((DateTime a, DateTime b) => {
                return b.CompareTo(a);
            });
            this.months = months;

            lastIndex = months.Count - 1;
        }

        void IDisposable.Dispose() {
        }

        object System.Collections.IEnumerator.Current {
            get { return Current; }
        }

        public bool MoveNext() {
            currentIndex++;
            if (currentIndex <= lastIndex) {
                // Current is the stored group list itself, not a copy.
                currentList = trophiesByMonth[months[currentIndex]];
                return true;
            } else {
                currentList = null;
                return false;
            }
        }

        public void Reset() {
            currentIndex = -1;
        }

        public List<IInventoryItemTrophy> Current {
            get { return currentList; }
        }
    }

    public class TrophyEvaluationComparer : IComparer<IInventoryItemTrophy> {
        public TrophyEvaluationComparer() {}

        public int Compare(IInventoryItemTrophy a, IInventoryItemTrophy b) {
            // Higher Evaluation comes first; ties put the latest EventClosedAt first, because b is
            // compared with a.
            int compareResult = b.TrophyItemData.Evaluation.CompareTo(a.TrophyItemData.Evaluation);
            if (compareResult != 0) {
                return compareResult;
            }
            compareResult = b.TrophyItemData.EventClosedAt.CompareTo(a.TrophyItemData.EventClosedAt);
            return compareResult;
        }
    }

    public class TrophyEventClosedAtComparer : IComparer<IInventoryItemTrophy> {
        public TrophyEventClosedAtComparer() {}

        public int Compare(IInventoryItemTrophy a, IInventoryItemTrophy b) {
            // The latest EventClosedAt comes first.
            int compareResult = b.TrophyItemData.EventClosedAt.CompareTo(a.TrophyItemData.EventClosedAt);
            return compareResult;
        }
    }
}
