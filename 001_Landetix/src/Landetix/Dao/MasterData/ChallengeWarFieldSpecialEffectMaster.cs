/*
 * Holds the special effect rows for the challenge war field as
 * ChallengeWarFieldSpecialEffectMasterEntry items, with no lookups beyond the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldSpecialEffectMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldSpecialEffectMasterEntry>
	{
		public ChallengeWarFieldSpecialEffectMaster(IList list) : base(list) {}
		public ChallengeWarFieldSpecialEffectMaster(IDictionary dict) : base(dict) {}

	}
}
