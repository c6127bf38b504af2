/*
 * Holds the player's trophy status entries, built from a list or a dictionary through
 * MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTrophyStatusData : TeldaRel.Transaction.MutableDaoBase<UserTrophyStatusDataEntry>
	{
		public UserTrophyStatusData(IList list) : base(list) {}
		public UserTrophyStatusData(IDictionary dict) : base(dict) {}

	}
}
