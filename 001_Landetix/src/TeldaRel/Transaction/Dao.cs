using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// A table of entries, kept in HeapManager under its type's name. A mutable one (player data)
    /// is marked dirty when it changes, until HeapManager has sent it.
    /// </summary>
    public abstract class Dao
    {
        protected readonly Dictionary<string, DaoEntry> entryDict = new Dictionary<string, DaoEntry>();

        /// <summary> The key the Dao is kept under in HeapManager: its type's full name. </summary>
        public string DictionaryKey
        {
            get { return this.GetType().ToString(); }
        }

        /// <summary>
        /// The entries of a Dao's data as the server gives it: a list of entry objects, one object
        /// holding the list under "data" or holding the entries by their place (1, 2, ...), taken in
        /// that order, as a player's saved data comes; else the object is the only entry.
        /// </summary>
        internal static IList Rows(object data)
        {
            IDictionary dict = data as IDictionary;
            IList list = data as IList ?? (dict?["data"] as IList);
            if (list != null || dict == null)
            {
                return list ?? new object[0];
            }
            if (dict.Values.Cast<object>().All(entry => entry is IDictionary))
            {
                return dict.Keys.Cast<object>().OrderBy(key => key.ToString().Length).ThenBy(key => key.ToString(), StringComparer.Ordinal).Select(key => dict[key]).ToList();
            }
            return new object[] { dict };
        }

        private bool dirty;

        /// <summary>
        /// The save data (JSON) of a watched Dao as it was loaded or last sent; null for a Dao that
        /// only InsertEntry and RemoveEntry mark dirty.
        /// </summary>
        private string kept;

        /// <summary>
        /// True while the Dao has changes that are not yet sent to the server: it was marked dirty
        /// (an entry inserted or removed, a failed save), or, when watched, its save data differs
        /// from the kept one, as after a change of an entry in place. Set false, the current save
        /// data is kept.
        /// </summary>
        public bool IsDirty
        {
            get { return this.dirty || (this.kept != null && this.kept != this.SaveJson()); }
            protected internal set
            {
                if (value)
                {
                    this.dirty = true;
                }
                else
                {
                    this.TakeSaveJson();
                }
            }
        }

        /// <summary> The save data to send; the Dao is no longer dirty, and a watched one keeps it as sent. </summary>
        internal string TakeSaveJson()
        {
            string json = this.SaveJson();
            this.dirty = false;
            if (this.kept != null)
            {
                this.kept = json;
            }
            return json;
        }

        /// <summary> Keeps the current save data, so that any later change of the entries makes the Dao dirty. </summary>
        protected void Watch()
        {
            this.kept = this.SaveJson();
        }

        private bool changed;

        /// <summary>
        /// True when the entries changed since this was last read: the one reader that keeps a
        /// view of the entries rebuilds it then.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                bool wasChanged = this.changed;
                this.changed = false;
                return wasChanged;
            }
        }

        /// <summary> Called on every change of the entries. </summary>
        protected virtual void OnChanged()
        {
        }

        private void Changed()
        {
            this.changed = true;
            this.OnChanged();
        }

        /// <summary> The Dao of type T in HeapManager, or null when none is loaded. </summary>
        public static T GetInstance<T>() where T : Dao
        {
            return HeapManager.Get(typeof(T).ToString()) as T;
        }

        public DaoEntry GetEntry(string key)
        {
            DaoEntry entry;
            return key != null && this.entryDict.TryGetValue(key, out entry) ? entry : null;
        }

        /// <summary> The ID a row made on the device takes: one past the highest ID the Dao holds (1 when it holds none). </summary>
        public uint NextID()
        {
            uint max = 0;
            foreach (DaoEntry entry in this.entryDict.Values)
            {
                max = Math.Max(max, entry.ID);
            }
            return max + 1;
        }

        public List<T> Entries<T>() where T : DaoEntry
        {
            var result = new List<T>();
            foreach (DaoEntry entry in this.entryDict.Values)
            {
                var typed = entry as T;
                if (typed != null)
                {
                    result.Add(typed);
                }
            }
            return result;
        }

        public T GetFirstEntry<T>() where T : DaoEntry
        {
            return this.GetFirstMatchedEntry<T>(x => true);
        }

        public T GetFirstMatchedEntry<T>(Predicate<T> match) where T : DaoEntry
        {
            return this.Entries<T>().Find(match);
        }

        public T GetLastMatchedEntry<T>(Predicate<T> match) where T : DaoEntry
        {
            return this.Entries<T>().FindLast(match);
        }

        public List<T> GetAllMatchedEntry<T>(Predicate<T> match) where T : DaoEntry
        {
            return this.Entries<T>().FindAll(match);
        }

        /// <summary> Adds the entry, or puts it in place of the one with its key. </summary>
        public virtual void InsertEntry(DaoEntry entry)
        {
            this.entryDict[entry.DictionaryKey] = entry;
            this.Changed();
        }

        public void AddEntries(IEnumerable<DaoEntry> entries)
        {
            foreach (DaoEntry entry in entries)
            {
                this.InsertEntry(entry);
            }
        }

        public virtual void RemoveEntry(string key)
        {
            if (this.entryDict.Remove(key))
            {
                this.Changed();
            }
        }

        public void ForEachEntry<T>(Action<T> action) where T : DaoEntry
        {
            this.Entries<T>().ForEach(action);
        }

        public void RemoveAllEntries<T>() where T : DaoEntry
        {
            this.RemoveMatchedEntries<T>(x => true);
        }

        public void RemoveMatchedEntries<T>(Predicate<T> match) where T : DaoEntry
        {
            foreach (T entry in this.GetAllMatchedEntry(match))
            {
                this.RemoveEntry(entry.DictionaryKey);
            }
        }

        /// <summary>
        /// The Dao as the save data keeps it: its entries as JSON objects under "data", the shape
        /// ImmutableDaoBase reads back.
        /// </summary>
        internal Hashtable ToSaveData()
        {
            var list = new ArrayList();
            foreach (DaoEntry entry in this.entryDict.Values)
            {
                list.Add(entry.ToSaveData());
            }
            var data = new Hashtable();
            data["data"] = list;
            return data;
        }

        /// <summary> The save data as the JSON text that is sent. </summary>
        internal string SaveJson()
        {
            return global::Sakasho.JSON.MiniJSON.jsonEncode(this.ToSaveData());
        }

        public override string ToString()
        {
            return this.GetType().Name + "(" + this.entryDict.Count + " entries)";
        }
    }
}
