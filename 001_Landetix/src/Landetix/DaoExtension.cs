using TeldaRel.Transaction;

namespace Landetix
{
	/// <summary>
	/// Reads and clears of a Dao that may not be loaded (null).
	/// </summary>
	public static class DaoExtension
	{
		/// <summary> The Dao's first T entry; null when the Dao is not loaded or holds none. </summary>
		public static T GetFirstEntry<T>(TeldaRel.Transaction.Dao dao) where T : DaoEntry
		{
			return dao == null ? null : dao.GetFirstEntry<T>();
		}

		/// <summary> The Dao's entry with the ID; null when there is none. </summary>
		public static T GetEntry<T>(this TeldaRel.Transaction.Dao dao, uint id) where T : DaoEntry
		{
			return dao == null ? null : dao.GetEntry(id.ToString()) as T;
		}

		/// <summary> Removes every T entry of the Dao. </summary>
		public static void RemoveAllEntries<T>(this TeldaRel.Transaction.Dao dao) where T : DaoEntry
		{
			dao.RemoveMatchedEntries<T>(entry => true);
		}
	}
}
