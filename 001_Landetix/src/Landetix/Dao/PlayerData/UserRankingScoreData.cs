/*
 * Holds ranking score entries, built from a list or a dictionary through MutableDaoBase.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserRankingScoreData : TeldaRel.Transaction.MutableDaoBase<UserRankingScoreDataEntry>
	{
		public UserRankingScoreData(IList list) : base(list) {}
		public UserRankingScoreData(IDictionary dict) : base(dict) {}
	}
}
