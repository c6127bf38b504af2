/*
 * Holds the player's challenge war field state entries, one UserChallengeWarFieldDataEntry each,
 * loaded by the base class from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldData : TeldaRel.Transaction.MutableDaoBase<UserChallengeWarFieldDataEntry>
	{
		public UserChallengeWarFieldData(IList list) : base(list) {}
		public UserChallengeWarFieldData(IDictionary dict) : base(dict) {}

	}
}
