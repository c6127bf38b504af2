/*
 * Holds the passive skill rows and adds GetInvalidDataEntry, which returns the first row the base
 * search finds with IsInvalid set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattlePassiveSkillMaster : TeldaRel.Transaction.ImmutableDaoBase<BattlePassiveSkillMasterEntry>
	{
		public BattlePassiveSkillMaster(IList list) : base(list) {}
		public BattlePassiveSkillMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Uses the same predicate as BattleActiveSkillMaster.GetInvalidEntry under a different
		/// name.
		/// </summary>
		public BattlePassiveSkillMasterEntry GetInvalidDataEntry()
		{
			return GetFirstMatchedEntry<BattlePassiveSkillMasterEntry>(e => e.IsInvalid);
		}

	}
}
