using System;
using System.Collections;
using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// A Dao read from the server's JSON: a list of entry objects, or one object holding the list
    /// under "data", or holding the entries by their keys, as a player's saved data comes (or
    /// being the only entry).
    /// </summary>
    public abstract class ImmutableDaoBase<TEntry> : Dao where TEntry : DaoEntry
    {
        protected ImmutableDaoBase()
        {
        }

        protected ImmutableDaoBase(IList list)
        {
            this.Load(list);
        }

        protected ImmutableDaoBase(IDictionary dict)
        {
            this.Load(Rows(dict));
        }

        /// <summary> The first entry that matches, typed as this Dao's entries. </summary>
        public TEntry GetFirstMatchedEntry(Predicate<TEntry> match)
        {
            return this.GetFirstMatchedEntry<TEntry>(match);
        }

        /// <summary> The first of the matching entries in the order that order sorts them. </summary>
        public TEntry GetFirstMatchedEntry(Predicate<TEntry> match, Comparison<TEntry> order)
        {
            List<TEntry> matched = this.GetAllMatchedEntry<TEntry>(match);
            matched.Sort(order);
            return matched.Count > 0 ? matched[0] : null;
        }

        /// <summary> Removes every entry. </summary>
        public void Clear()
        {
            this.RemoveAllEntries<TEntry>();
        }

        /// <summary> Every entry, typed as this Dao's entries. </summary>
        public List<TEntry> Entries()
        {
            return this.Entries<TEntry>();
        }

        /// <summary> The last entry that matches, typed as this Dao's entries. </summary>
        public TEntry GetLastMatchedEntry(Predicate<TEntry> match)
        {
            return this.GetLastMatchedEntry<TEntry>(match);
        }

        /// <summary> The last of the matching entries in the order that order sorts them. </summary>
        public TEntry GetLastMatchedEntry(Predicate<TEntry> match, Comparison<TEntry> order)
        {
            List<TEntry> matched = this.GetAllMatchedEntry<TEntry>(match);
            matched.Sort(order);
            return matched.Count > 0 ? matched[matched.Count - 1] : null;
        }

        /// <summary> Every entry that matches, typed as this Dao's entries. </summary>
        public List<TEntry> GetAllMatchedEntry(Predicate<TEntry> match)
        {
            return this.GetAllMatchedEntry<TEntry>(match);
        }

        private void Load(IList list)
        {
            if (list == null)
            {
                return;
            }
            foreach (object item in list)
            {
                // Each entry reads itself in its (IDictionary) constructor.
                var entry = (TEntry)Activator.CreateInstance(typeof(TEntry), (IDictionary)item);
                this.entryDict[entry.DictionaryKey] = entry;
            }
        }
    }
}
