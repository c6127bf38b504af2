/*
 * Holds one character's master row. Init copies each column of the row dictionary into a read-only
 * property: mostly uint, with the names, texts and messages as strings and can_mature as bool. The
 * two list columns, trait_ids and resists_table, fall back to empty when absent, while every
 * scalar column must convert cleanly. CharacterMaster filters these entries by ID and by JobID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Besides the DAO base, the class implements ITraitHolderDataEntry and
	/// IResistanceHolderDataEntry; TraitIDs and ResistsTable are the two list columns it carries.
	/// </summary>
	public class CharacterMasterEntry : TeldaRel.Transaction.DaoEntry, ITraitHolderDataEntry, IResistanceHolderDataEntry
	{
		public CharacterMasterEntry() {}

		public CharacterMasterEntry(IDictionary dict) : base(dict) {}

		public uint AttackPMin { get; private set; }

		public uint AttributeID { get; private set; }

		public uint BattleSkillGaugeMax { get; private set; }

		public uint BelongingTo { get; private set; }

		public bool CanMature { get; private set; }

		public uint CharacterTypeID { get; private set; }

		public uint Cost { get; private set; }

		public uint DefensePMin { get; private set; }

		/// <summary>
		/// Like every string column here, this is an empty string rather than null when the column
		/// is null.
		/// </summary>
		public string Description { get; private set; }

		public uint EnhancementActiveSkillLevelMax { get; private set; }

		public uint EnhancementActiveSkillLevelMin { get; private set; }

		public uint EnhancementAttackPMax { get; private set; }

		public uint EnhancementDefensePMax { get; private set; }

		public uint EnhancementExpBase { get; private set; }

		public uint EnhancementLevelMax { get; private set; }

		/// <summary>
		/// Min and max pairs, such as this one and EnhancementLevelMax, are copied as stored;
		/// nothing checks that the min is at most the max.
		/// </summary>
		public uint EnhancementLevelMin { get; private set; }

		public uint EnhancementLifePMax { get; private set; }

		public uint EnhancementMaturity { get; private set; }

		public uint EnhancementType { get; private set; }

		public uint EnhancementWisdomPMax { get; private set; }

		public uint ExpByLevelMax { get; private set; }

		public uint ExpByLevelMin { get; private set; }

		public uint ExpByLevelType { get; private set; }

		/// <summary>
		/// The value that CharacterMaster.FindByJobID compares against.
		/// </summary>
		public uint JobID { get; private set; }

		public string Kana { get; private set; }

		public uint LifePMin { get; private set; }

		public uint LuckMax { get; private set; }

		public string MessageEvolution { get; private set; }

		public string MessageNew { get; private set; }

		public string Name { get; private set; }

		public string Nickname { get; private set; }

		public uint Rarity { get; private set; }

		public uint SellPriceMax { get; private set; }

		public uint SellPriceMin { get; private set; }

		public uint SkillID { get; private set; }

		public uint SuperSkillID { get; private set; }

		/// <summary>
		/// Pivot coordinates are unsigned, so a negative pivot in the row throws while the row
		/// loads.
		/// </summary>
		public uint TextureFacePivotX { get; private set; }

		public uint TextureFacePivotY { get; private set; }

		public uint WisdomPMin { get; private set; }

		public List<uint> TraitIDs { get; private set; }

		public uint[] ResistsTable { get; private set; }

		public override void Init(IDictionary dict)
		{
			// A null or non-list trait_ids value makes the as cast yield null, so the result is an
			// empty list instead of an exception. Each element still goes through
			// Convert.ToUInt32, so a negative or non-numeric element throws.
			TraitIDs = ((dict["trait_ids"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToList();
			// Uses the same empty fallback as TraitIDs but builds an array; elements keep the
			// order they have in resists_table.
			ResistsTable = ((dict["resists_table"] as IList) ?? new object[0]).Cast<object>().Select(Convert.ToUInt32).ToArray();
			// Unlike the two list columns, each scalar column below is converted directly. A null
			// becomes 0, false or an empty string, and a negative number in a uint column throws
			// OverflowException.
			ID = Convert.ToUInt32(dict["id"]);
			AttackPMin = Convert.ToUInt32(dict["attack_p_min"]);
			AttributeID = Convert.ToUInt32(dict["attribute_id"]);
			BattleSkillGaugeMax = Convert.ToUInt32(dict["battle_skill_gauge_max"]);
			BelongingTo = Convert.ToUInt32(dict["belonging_to"]);
			// Convert.ToBoolean accepts a bool, a number (any non-zero value is true) or the text
			// "True" or "False"; any other string throws FormatException.
			CanMature = Convert.ToBoolean(dict["can_mature"]);
			CharacterTypeID = Convert.ToUInt32(dict["character_type_id"]);
			Cost = Convert.ToUInt32(dict["cost"]);
			DefensePMin = Convert.ToUInt32(dict["defense_p_min"]);
			Description = Convert.ToString(dict["description"]);
			EnhancementActiveSkillLevelMax = Convert.ToUInt32(dict["enhancement_active_skill_level_max"]);
			EnhancementActiveSkillLevelMin = Convert.ToUInt32(dict["enhancement_active_skill_level_min"]);
			EnhancementAttackPMax = Convert.ToUInt32(dict["enhancement_attack_p_max"]);
			EnhancementDefensePMax = Convert.ToUInt32(dict["enhancement_defense_p_max"]);
			EnhancementExpBase = Convert.ToUInt32(dict["enhancement_exp_base"]);
			EnhancementLevelMax = Convert.ToUInt32(dict["enhancement_level_max"]);
			EnhancementLevelMin = Convert.ToUInt32(dict["enhancement_level_min"]);
			EnhancementLifePMax = Convert.ToUInt32(dict["enhancement_life_p_max"]);
			EnhancementMaturity = Convert.ToUInt32(dict["enhancement_maturity"]);
			EnhancementType = Convert.ToUInt32(dict["enhancement_type"]);
			EnhancementWisdomPMax = Convert.ToUInt32(dict["enhancement_wisdom_p_max"]);
			ExpByLevelMax = Convert.ToUInt32(dict["exp_by_level_max"]);
			ExpByLevelMin = Convert.ToUInt32(dict["exp_by_level_min"]);
			ExpByLevelType = Convert.ToUInt32(dict["exp_by_level_type"]);
			JobID = Convert.ToUInt32(dict["job_id"]);
			Kana = Convert.ToString(dict["kana"]);
			LifePMin = Convert.ToUInt32(dict["life_p_min"]);
			LuckMax = Convert.ToUInt32(dict["luck_max"]);
			MessageEvolution = Convert.ToString(dict["message_evolution"]);
			MessageNew = Convert.ToString(dict["message_new"]);
			Name = Convert.ToString(dict["name"]);
			Nickname = Convert.ToString(dict["nickname"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			SellPriceMax = Convert.ToUInt32(dict["sell_price_max"]);
			SellPriceMin = Convert.ToUInt32(dict["sell_price_min"]);
			SkillID = Convert.ToUInt32(dict["skill_id"]);
			SuperSkillID = Convert.ToUInt32(dict["super_skill_id"]);
			TextureFacePivotX = Convert.ToUInt32(dict["texture_face_pivot_x"]);
			TextureFacePivotY = Convert.ToUInt32(dict["texture_face_pivot_y"]);
			WisdomPMin = Convert.ToUInt32(dict["wisdom_p_min"]);
		}
	}
}
