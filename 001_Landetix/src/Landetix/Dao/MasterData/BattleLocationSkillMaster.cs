/*
 * Holds the location skill rows with two lookups: one by area type and one for the row flagged
 * invalid. Both are built on the base class's first-match search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleLocationSkillMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleLocationSkillMasterEntry>
	{
		public BattleLocationSkillMaster(IList list) : base(list) {}
		public BattleLocationSkillMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// With duplicate area types, only the first matching row the base search meets is
		/// returned.
		/// </summary>
		public BattleLocationSkillMasterEntry FindByAreaType(uint areaType)
		{
			return GetFirstMatchedEntry<BattleLocationSkillMasterEntry>(e => e.AreaType == areaType);
		}

		public BattleLocationSkillMasterEntry GetInvalidDataEntry()
		{
			return GetFirstMatchedEntry<BattleLocationSkillMasterEntry>(e => e.IsInvalid);
		}

	}
}
