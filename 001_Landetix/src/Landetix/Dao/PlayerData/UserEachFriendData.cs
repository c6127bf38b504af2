/*
 * Collection of per-friend entries, one UserEachFriendDataEntry per friend, loaded by the base
 * container from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserEachFriendData : TeldaRel.Transaction.MutableDaoBase<UserEachFriendDataEntry>
	{
		public UserEachFriendData(IList list) : base(list) {}
		public UserEachFriendData(IDictionary dict) : base(dict) {}

	}
}
