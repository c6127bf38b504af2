/*
 * Collection of the player's challenge war field session entries, filled by the base container
 * from either a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldSessionData : TeldaRel.Transaction.MutableDaoBase<UserChallengeWarFieldSessionDataEntry>
	{
		public UserChallengeWarFieldSessionData(IList list) : base(list) {}
		public UserChallengeWarFieldSessionData(IDictionary dict) : base(dict) {}

	}
}
