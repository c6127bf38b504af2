/*
 * Holds the player's rank match scores as a MutableDaoBase of UserRankMatchScoreDataEntry, with
 * only its two constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchScoreData : TeldaRel.Transaction.MutableDaoBase<UserRankMatchScoreDataEntry>
	{
		public UserRankMatchScoreData(IList list) : base(list) {}
		public UserRankMatchScoreData(IDictionary dict) : base(dict) {}

	}
}
