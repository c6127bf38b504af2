/*
 * Holds the player's rank-match session entries of type UserRankMatchSessionDataEntry, built from
 * a list or a dictionary through MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchSessionData : TeldaRel.Transaction.MutableDaoBase<UserRankMatchSessionDataEntry>
	{
		public UserRankMatchSessionData(IList list) : base(list) {}
		public UserRankMatchSessionData(IDictionary dict) : base(dict) {}

	}
}
