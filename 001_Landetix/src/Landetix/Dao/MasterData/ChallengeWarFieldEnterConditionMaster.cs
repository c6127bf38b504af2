/*
 * Holds the entry condition rows for the challenge war field as
 * ChallengeWarFieldEnterConditionMasterEntry items, with no lookups beyond the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldEnterConditionMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldEnterConditionMasterEntry>
	{
		public ChallengeWarFieldEnterConditionMaster(IList list) : base(list) {}
		public ChallengeWarFieldEnterConditionMaster(IDictionary dict) : base(dict) {}

	}
}
