using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// The Dao of one of the player's inventories, which its inventory model lists again after a
	/// change.
	/// </summary>
	public abstract class InventoryDataBase<TEntry> : TeldaRel.Transaction.MutableDaoBase<TEntry> where TEntry : TeldaRel.Transaction.DaoEntry
	{
		private bool changed;

		protected InventoryDataBase(IList list) : base(list) {}

		protected InventoryDataBase(IDictionary dict) : base(dict) {}

		/// <summary> True once after each change of the entries: reading it clears it. </summary>
		public bool IsChanged
		{
			get
			{
				bool wasChanged = changed;
				changed = false;
				return wasChanged;
			}
		}

		/// <summary>
		/// A row made on the device (ID 0: the server has given it none) takes the next free ID, so
		/// a new kind is kept beside the held ones instead of in place of the row keyed 0.
		/// </summary>
		public override void InsertEntry(TeldaRel.Transaction.DaoEntry entry)
		{
			if (entry.ID == 0)
			{
				entry.ID = NextID();
			}
			base.InsertEntry(entry);
		}

		protected override void OnChanged()
		{
			base.OnChanged();
			changed = true;
		}
	}
}
