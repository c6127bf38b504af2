/*
 * Holds the active skill rows and adds one lookup, GetInvalidEntry, that picks out an entry
 * flagged as invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleActiveSkillMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleActiveSkillMasterEntry>
	{
		public BattleActiveSkillMaster(IList list) : base(list) {}
		public BattleActiveSkillMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Passes an IsInvalid test to the base class's GetFirstMatchedEntry, so when several rows
		/// are flagged only the first one it meets is returned.
		/// </summary>
		public BattleActiveSkillMasterEntry GetInvalidEntry()
		{
			return GetFirstMatchedEntry<BattleActiveSkillMasterEntry>(e => e.IsInvalid);
		}

	}
}
