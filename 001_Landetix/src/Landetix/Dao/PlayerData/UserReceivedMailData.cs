using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	/// <summary> The player's history of received presents, saved with the player data. </summary>
	public class UserReceivedMailData : TeldaRel.Transaction.MutableDaoBase<UserPresentBoxEntry>
	{
		public UserReceivedMailData(IList list) : base(list) {}
		public UserReceivedMailData(IDictionary dict) : base(dict) {}

		public UserReceivedMailData(List<UserPresentBoxEntry> entries)
		{
			AddEntries(entries.ConvertAll(e => (TeldaRel.Transaction.DaoEntry)e));
		}
	}
}
