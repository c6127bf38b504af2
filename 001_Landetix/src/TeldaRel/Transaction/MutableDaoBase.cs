using System;
using System.Collections;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// A Dao of the player's own data, which the game changes and HeapManager sends back to the
    /// server when it is dirty. One of the player's saved Daos (TransactionSetting.PlayerClassPrefix)
    /// is watched from when it is made: a change of its entries in place makes it dirty too.
    /// </summary>
    public abstract class MutableDaoBase<TEntry> : ImmutableDaoBase<TEntry> where TEntry : DaoEntry
    {
        protected MutableDaoBase()
        {
            this.WatchPlayerData();
        }

        protected MutableDaoBase(IList list) : base(list)
        {
            this.WatchPlayerData();
        }

        protected MutableDaoBase(IDictionary dict) : base(dict)
        {
            this.WatchPlayerData();
        }

        private void WatchPlayerData()
        {
            if (this.GetType().FullName.StartsWith(TransactionSetting.PlayerClassPrefix, StringComparison.Ordinal))
            {
                this.Watch();
            }
        }

        protected override void OnChanged()
        {
            this.IsDirty = true;
        }
    }
}
