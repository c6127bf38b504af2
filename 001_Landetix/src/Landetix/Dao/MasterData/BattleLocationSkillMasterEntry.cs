/*
 * Reads one location skill row: attack, defence and wisdom coefficients, an invalid flag, display
 * text, and the area type that FindByAreaType matches on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleLocationSkillMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public BattleLocationSkillMasterEntry() {}

		public BattleLocationSkillMasterEntry(IDictionary dict) : base(dict) {}

		public int AtkCoeff { get; private set; }

		public int DefCoeff { get; private set; }

		public bool IsInvalid { get; private set; }

		public string Name { get; private set; }

		public string Summary { get; private set; }

		public int WisCoeff { get; private set; }

		/// <summary>
		/// Stored as uint and compared with == in BattleLocationSkillMaster.FindByAreaType. A
		/// negative area_type therefore throws an OverflowException during Init rather than just
		/// never matching.
		/// </summary>
		public uint AreaType { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			AreaType = Convert.ToUInt32(dict["area_type"]);
			AtkCoeff = Convert.ToInt32(dict["atk_coeff"]);
			DefCoeff = Convert.ToInt32(dict["def_coeff"]);
			IsInvalid = Convert.ToBoolean(dict["is_invalid"]);
			Name = Convert.ToString(dict["name"]);
			Summary = Convert.ToString(dict["summary"]);
			WisCoeff = Convert.ToInt32(dict["wis_coeff"]);
		}
	}
}
