/*
 * Collection of the player's favorite trophy slots, each a UserFavoriteTrophyDataEntry, loaded by
 * the base class from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFavoriteTrophyData : TeldaRel.Transaction.MutableDaoBase<UserFavoriteTrophyDataEntry>
	{
		public UserFavoriteTrophyData(IList list) : base(list) {}
		public UserFavoriteTrophyData(IDictionary dict) : base(dict) {}

	}
}
