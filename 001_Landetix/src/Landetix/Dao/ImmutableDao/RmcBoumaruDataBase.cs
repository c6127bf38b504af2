using System;
using System.Collections;

namespace Landetix.Dao.ImmutableDao
{
	/// <summary>
	/// A rank match table that the game server sends by name: Deserialize puts the rows under the
	/// name in place of the entries held, ClearEntry empties it. Made from "{}", it holds nothing.
	/// </summary>
	public abstract class RmcBoumaruDataBase<TEntry> : TeldaRel.Transaction.ImmutableDaoBase<TEntry>, RmcBoumaruDataInterface where TEntry : TeldaRel.Transaction.DaoEntry
	{
		protected RmcBoumaruDataBase(IList list) : base(list) {}

		protected RmcBoumaruDataBase(IDictionary dict)
		{
			Deserialize(dict, "data");
		}

		/// <summary> The rows are a list, or an object holding them by their keys. </summary>
		public void Deserialize(IDictionary jsonDict, string dataKey)
		{
			ClearEntry();
			object rows = jsonDict == null ? null : jsonDict[dataKey];
			IEnumerable list = rows is IDictionary ? ((IDictionary)rows).Values : rows as IList;
			foreach (object row in list ?? new object[0])
			{
				InsertEntry((TEntry)Activator.CreateInstance(typeof(TEntry), (IDictionary)row));
			}
		}

		public void ClearEntry()
		{
			RemoveAllEntries<TEntry>();
		}
	}
}
