using TeldaRel.Transaction;

namespace Landetix
{
	/// <summary>
	/// The game's way to its loaded Daos (master and player data), kept in HeapManager.
	/// </summary>
	public static class DaoFacade
	{
		/// <summary> The loaded Dao of type T, or null when none is loaded. </summary>
		public static T GetDao<T>() where T : TeldaRel.Transaction.Dao
		{
			return TeldaRel.Transaction.Dao.GetInstance<T>();
		}
	}
}
