/*
 * Turns one row dictionary into a read-only record holding an ID, a prefab name and two integer
 * columns, each set once in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleActiveSkillDirectionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public BattleActiveSkillDirectionMasterEntry() {}

		public BattleActiveSkillDirectionMasterEntry(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Kept as the raw int from is_super_skill_use rather than a bool, so values other than 0
		/// and 1 pass through unchanged.
		/// </summary>
		public int IsSuperSkillUse { get; private set; }

		public string PrefabName { get; private set; }

		public int RecommendAttributeID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsSuperSkillUse = Convert.ToInt32(dict["is_super_skill_use"]);
			PrefabName = Convert.ToString(dict["prefab_name"]);
			RecommendAttributeID = Convert.ToInt32(dict["recommend_attribute_id"]);
		}
	}
}
