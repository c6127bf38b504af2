/*
 * Ranking result entry for challenge war fields. All of its fields and parsing come from
 * UserRankingResultDataEntryBase; this type only gives it its own name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingResultDataEntry : UserRankingResultDataEntryBase
	{
		public UserChallengeWarFieldRankingResultDataEntry() {}

		public UserChallengeWarFieldRankingResultDataEntry(IDictionary dict) : base(dict) {}
	}
}
