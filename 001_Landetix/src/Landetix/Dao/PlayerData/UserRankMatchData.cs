/*
 * Holds the player's rank match records as a MutableDaoBase of UserRankMatchDataEntry, with only
 * its two constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchData : TeldaRel.Transaction.MutableDaoBase<UserRankMatchDataEntry>
	{
		public UserRankMatchData(IList list) : base(list) {}
		public UserRankMatchData(IDictionary dict) : base(dict) {}

	}
}
