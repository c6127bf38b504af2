/*
 * Holds the player's trophy entries of type UserTrophyDataEntry, built from a list or a dictionary
 * through MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTrophyData : TeldaRel.Transaction.MutableDaoBase<UserTrophyDataEntry>
	{
		public UserTrophyData(IList list) : base(list) {}
		public UserTrophyData(IDictionary dict) : base(dict) {}

	}
}
