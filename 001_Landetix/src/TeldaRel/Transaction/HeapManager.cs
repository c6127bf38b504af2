using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// The game's store of loaded data, by key: each Dao under its type's name, and any other value
    /// a part of the game keeps for later (a session, the current war field...).
    /// </summary>
    public static partial class HeapManager
    {
        private static readonly Dictionary<string, object> heap = new Dictionary<string, object>();

        /// <summary> The value under key; null when there is none. </summary>
        public static object Get(string key)
        {
            object value;
            return key != null && heap.TryGetValue(key, out value) ? value : null;
        }

        /// <summary> Keeps value under key, in place of what was there. </summary>
        public static void Add(string key, object value)
        {
            heap[key] = value;
        }

        /// <summary> Takes the value under key out of the heap and returns it; null when there was none. </summary>
        public static object Remove(string key)
        {
            object value = Get(key);
            heap.Remove(key);
            return value;
        }

        /// <summary> True while some Dao has changes that are not yet sent. </summary>
        public static bool IsDirtyDaoExists
        {
            get
            {
                foreach (object value in heap.Values)
                {
                    var dao = value as Dao;
                    if (dao != null && dao.IsDirty)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
