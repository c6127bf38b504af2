using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterTypeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterTypeMasterEntry() {}

		public CharacterTypeMasterEntry(IDictionary dict) : base(dict) {}

		public List<uint> BasicEffectIDs { get; private set; }

		public CharacterTypeMasterEntry.CharacterTypeCategory Category { get; private set; }

		public string Explanation { get; private set; }

		public List<CharacterTypeMasterEntry.MaturedEffect> MaturedEffects { get; private set; }

		public uint MaturityMax { get; private set; }

		public string Name { get; private set; }

		public uint? UpperCharacterTypeID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Explanation = Convert.ToString(dict["explanation"]);
			MaturityMax = Convert.ToUInt32(dict["maturity_max"]);
			Name = Convert.ToString(dict["name"]);
		}
	
		public enum CharacterTypeCategory
		{
			Special,
			Ability,
			Command,
			Normal,
			Potential,
			Upper
		}
	
		public class MaturedEffect
		{
			public uint TypeID { get; set; }
			public uint Value { get; set; }
		}
	}
}
