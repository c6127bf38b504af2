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

		protected override void OnChanged()
		{
			base.OnChanged();
			changed = true;
		}
	}
}
