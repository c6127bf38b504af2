/*
 * Reads one active skill row from a dictionary into privately set properties: damage, buff and
 * repair coefficients, abnormal state settings, targeting, timing and display text. Init fills
 * every property from its snake_case key through Convert. A null value in a numeric or boolean
 * column therefore becomes 0 or false rather than failing, while a value out of range for its
 * target type throws. The row is not re-read after Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleActiveSkillMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public BattleActiveSkillMasterEntry() {}

		public BattleActiveSkillMasterEntry(IDictionary dict) : base(dict) {}

		public int AbnormalStateWorkType { get; private set; }

		/// <summary>
		/// Read with Convert.ToUInt32, so a negative add_abnormal_state_id throws an
		/// OverflowException instead of wrapping around.
		/// </summary>
		public uint AddAbnormalStateID { get; private set; }

		public int AddAbnormalStateProb { get; private set; }

		public int BufContinueTurn { get; private set; }

		public int BufGiveDamageCoeff { get; private set; }

		public int BufTakeDamageCoeff { get; private set; }

		public int DamageCoeff { get; private set; }

		public int DamageType { get; private set; }

		public string Description { get; private set; }

		public int DirectionID { get; private set; }

		public int DoNormalAttack { get; private set; }

		public int InvokeTiming { get; private set; }

		public int IsSuperSkill { get; private set; }

		public string Name { get; private set; }

		public string NameWithoutAbnormalState { get; private set; }

		public int RepairCoeff { get; private set; }

		/// <summary>
		/// The only float column; Convert.ToSingle also accepts an integer or a numeric string
		/// here.
		/// </summary>
		public float SkillGaugeUpAmount { get; private set; }

		public int TargetType { get; private set; }

		public int WisDamageCoeff { get; private set; }

		/// <summary>
		/// Only negates IsInvalid, so the two always agree after Init; before Init runs, IsInvalid
		/// keeps its default of false and IsValid returns true.
		/// </summary>
		public bool IsValid()
		{
			return !IsInvalid;
		}

		public bool IsInvalid { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Convert.ToBoolean gives true for any nonzero number, and accepts a string only when
			// it reads true or false in any case; the text "1" throws a FormatException.
			IsInvalid = Convert.ToBoolean(dict["is_invalid"]);
			AbnormalStateWorkType = Convert.ToInt32(dict["abnormal_state_work_type"]);
			AddAbnormalStateID = Convert.ToUInt32(dict["add_abnormal_state_id"]);
			AddAbnormalStateProb = Convert.ToInt32(dict["add_abnormal_state_prob"]);
			BufContinueTurn = Convert.ToInt32(dict["buf_continue_turn"]);
			BufGiveDamageCoeff = Convert.ToInt32(dict["buf_give_damage_coeff"]);
			BufTakeDamageCoeff = Convert.ToInt32(dict["buf_take_damage_coeff"]);
			DamageCoeff = Convert.ToInt32(dict["damage_coeff"]);
			DamageType = Convert.ToInt32(dict["damage_type"]);
			Description = Convert.ToString(dict["description"]);
			DirectionID = Convert.ToInt32(dict["direction_id"]);
			DoNormalAttack = Convert.ToInt32(dict["do_normal_attack"]);
			InvokeTiming = Convert.ToInt32(dict["invoke_timing"]);
			IsSuperSkill = Convert.ToInt32(dict["is_super_skill"]);
			Name = Convert.ToString(dict["name"]);
			NameWithoutAbnormalState = Convert.ToString(dict["name_without_abnormal_state"]);
			RepairCoeff = Convert.ToInt32(dict["repair_coeff"]);
			SkillGaugeUpAmount = Convert.ToSingle(dict["skill_gauge_up_amount"]);
			TargetType = Convert.ToInt32(dict["target_type"]);
			WisDamageCoeff = Convert.ToInt32(dict["wis_damage_coeff"]);
		}
	}
}
