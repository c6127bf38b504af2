/*
 * A ranking score entry whose fields all come from UserRankingScoreDataEntryBase.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserRankingScoreDataEntry : UserRankingScoreDataEntryBase
	{
		public UserRankingScoreDataEntry() {}

		public UserRankingScoreDataEntry(IDictionary dict) : base(dict) {}
	}
}
