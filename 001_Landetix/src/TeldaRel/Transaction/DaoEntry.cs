using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// One record of a Dao (a row of a master table or of the player's data), read from the
    /// server's JSON by Init. Its Dao keys it by DictionaryKey, its ID as text.
    /// </summary>
    public abstract class DaoEntry
    {
        protected DaoEntry()
        {
        }

        protected DaoEntry(IDictionary dict)
        {
            this.Init(dict);
        }

        public uint ID { get; protected set; }

        public virtual string DictionaryKey
        {
            get { return this.ID.ToString(); }
        }

        /// <summary> Reads the record from the server's JSON object. </summary>
        public virtual void Init(IDictionary dict)
        {
        }
    }
}
