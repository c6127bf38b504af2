/*
 * Holds the enemy trend rows for the challenge war field as ChallengeWarFieldEnemyTrendMasterEntry
 * items, with no lookups beyond the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldEnemyTrendMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldEnemyTrendMasterEntry>
	{
		public ChallengeWarFieldEnemyTrendMaster(IList list) : base(list) {}
		public ChallengeWarFieldEnemyTrendMaster(IDictionary dict) : base(dict) {}

	}
}
