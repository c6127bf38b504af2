/*
 * Ranking score entry for challenge war fields that takes all of its data and parsing from
 * UserRankingScoreDataEntryBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingScoreDataEntry : UserRankingScoreDataEntryBase
	{
		public UserChallengeWarFieldRankingScoreDataEntry() {}

		public UserChallengeWarFieldRankingScoreDataEntry(IDictionary dict) : base(dict) {}
	}
}
