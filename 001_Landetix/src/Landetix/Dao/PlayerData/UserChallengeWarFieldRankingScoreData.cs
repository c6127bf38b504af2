/*
 * Collection of challenge war field ranking score entries, filled by the base container from a
 * list or a dictionary; it adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldRankingScoreData : TeldaRel.Transaction.MutableDaoBase<UserChallengeWarFieldRankingScoreDataEntry>
	{
		public UserChallengeWarFieldRankingScoreData(IList list) : base(list) {}
		public UserChallengeWarFieldRankingScoreData(IDictionary dict) : base(dict) {}

	}
}
