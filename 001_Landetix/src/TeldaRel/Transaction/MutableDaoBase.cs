using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// A Dao of the player's own data, which the game changes and HeapManager sends back to the
    /// server when it is dirty.
    /// </summary>
    public abstract class MutableDaoBase<TEntry> : ImmutableDaoBase<TEntry> where TEntry : DaoEntry
    {
        protected MutableDaoBase()
        {
        }

        protected MutableDaoBase(IList list) : base(list)
        {
        }

        protected MutableDaoBase(IDictionary dict) : base(dict)
        {
        }

        protected override void OnChanged()
        {
            this.IsDirty = true;
        }
    }
}
