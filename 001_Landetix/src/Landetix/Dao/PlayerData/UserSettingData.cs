/*
 * Holds the player's settings entries of type UserSettingDataEntry, built from a list or a
 * dictionary through MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserSettingData : TeldaRel.Transaction.MutableDaoBase<UserSettingDataEntry>
	{
		public UserSettingData(IList list) : base(list) {}
		public UserSettingData(IDictionary dict) : base(dict) {}

	}
}
