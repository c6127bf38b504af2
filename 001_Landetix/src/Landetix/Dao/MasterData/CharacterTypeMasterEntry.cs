/*
 * Maps one character type row, including its category, an optional upper type and its matured
 * effects. Init converts the numeric category to CharacterTypeCategory and keeps a null upper type
 * as null. It builds MaturedEffects from either a list or JSON text.
 */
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
			// The cast is unchecked and follows declaration order: 0 is Special, 3 is Normal and 5
			// is Upper. A number outside 0 to 5 is stored as an unnamed enum value instead of
			// failing.
			Category = (CharacterTypeCategory)Convert.ToInt32(dict["category"]);
			UpperCharacterTypeID = dict["upper_character_type_id"] == null ? (uint?)null : Convert.ToUInt32(dict["upper_character_type_id"]);
			BasicEffectIDs = IDs(dict["basic_effect_ids"]);
			MaturedEffects = new List<MaturedEffect>();
			// matured_effects may arrive as a list that is already parsed or as JSON text. If
			// neither gives a list, the loop runs over an empty array. Each element must be a
			// dictionary that has type_id and value.
			foreach (IDictionary effect in (dict["matured_effects"] as IList ?? MiniJSON.Json.Deserialize(Convert.ToString(dict["matured_effects"])) as IList) ?? new object[0])
			{
				MaturedEffects.Add(new MaturedEffect { TypeID = Convert.ToUInt32(effect["type_id"]), Value = Convert.ToUInt32(effect["value"]) });
			}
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
