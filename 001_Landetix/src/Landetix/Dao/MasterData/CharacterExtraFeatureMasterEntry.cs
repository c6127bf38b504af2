/*
 * Builds one character's extra-feature row from a dictionary keyed by snake_case column names.
 * Init converts id and character_id to uint, then passes each list column through IDs to fill its
 * List<uint> property.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// A character's extra features: the kinds (gender, killer, hair, role, battle field, battled
	/// place, era) it has, each column a list of kind IDs.
	/// </summary>
	public class CharacterExtraFeatureMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterExtraFeatureMasterEntry() {}

		public CharacterExtraFeatureMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public List<uint> GenderList { get; private set; }

		public List<uint> CharacterKillerTypeList { get; private set; }

		public List<uint> CharacterHairTypeList { get; private set; }

		public List<uint> RoleTypeList { get; private set; }

		public List<uint> BattleFieldTypeList { get; private set; }

		public List<uint> BattledPlaceTypeList { get; private set; }

		public List<uint> EraTypeList { get; private set; }

		/// <summary>
		/// Filled from extra_feature_list, a column beyond the kinds named in the summary.
		/// </summary>
		public List<uint> ExtraFeatureList { get; private set; }

		/// <summary>
		/// Every column is read through the indexer with no fallback. Convert.ToUInt32 turns null
		/// into 0 and throws on negative or non-numeric values.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			GenderList = IDs(dict["gender_list"]);
			CharacterKillerTypeList = IDs(dict["character_killer_type_list"]);
			CharacterHairTypeList = IDs(dict["character_hair_type_list"]);
			RoleTypeList = IDs(dict["role_type_list"]);
			BattleFieldTypeList = IDs(dict["battle_field_type_list"]);
			BattledPlaceTypeList = IDs(dict["battled_place_type_list"]);
			EraTypeList = IDs(dict["era_type_list"]);
			ExtraFeatureList = IDs(dict["extra_feature_list"]);
		}
	}
}
