/*
 * Reads one trait's battle settings. These are flags for the attack kinds it applies to, a
 * probability, attribute ids, two nullable ids and a list of Param target/value pairs. Init fills
 * the scalar columns first, then the attribute ids through the inherited IDs helper, then the
 * invocation type, the nullable ids and finally Params.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TraitBattleParameterMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TraitBattleParameterMasterEntry() {}

		public TraitBattleParameterMasterEntry(IDictionary dict) : base(dict) {}

		public List<uint> AttributeIDs { get; private set; }

		public string BattleMessage { get; private set; }

		public string Description { get; private set; }

		public uint DirectionID { get; private set; }

		public bool EffectiveWithNormalAttack { get; private set; }

		public bool EffectiveWithNormalSkill { get; private set; }

		public bool EffectiveWithSuperSkill { get; private set; }

		public Landetix.Dao.MasterData.TraitInvocationType InvocationType { get; private set; }

		public bool IsInheritable { get; private set; }

		public bool IsValid { get; private set; }

		public string Name { get; private set; }

		public List<TraitBattleParameterMasterEntry.Param> Params { get; private set; }

		public float Probability { get; private set; }

		public float RemainingLife { get; private set; }

		public uint? TraitBookID { get; private set; }

		public uint? TransmissionMoney { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleMessage = Convert.ToString(dict["battle_message"]);
			Description = Convert.ToString(dict["description"]);
			DirectionID = Convert.ToUInt32(dict["direction_id"]);
			EffectiveWithNormalAttack = Convert.ToBoolean(dict["effective_with_normal_attack"]);
			EffectiveWithNormalSkill = Convert.ToBoolean(dict["effective_with_normal_skill"]);
			EffectiveWithSuperSkill = Convert.ToBoolean(dict["effective_with_super_skill"]);
			IsInheritable = Convert.ToBoolean(dict["is_inheritable"]);
			IsValid = Convert.ToBoolean(dict["is_valid"]);
			Name = Convert.ToString(dict["name"]);
			Probability = Convert.ToSingle(dict["probability"]);
			RemainingLife = Convert.ToSingle(dict["remaining_life"]);
			AttributeIDs = IDs(dict["attribute_ids"]);
			// The uint is cast to the enum with no range check, so a number without a named member
			// is kept as it is.
			InvocationType = (Landetix.Dao.MasterData.TraitInvocationType)Convert.ToUInt32(dict["invocation_type"]);
			// The null test comes before conversion, so an absent value keeps TraitBookID null
			// rather than the 0 that Convert.ToUInt32(null) would give. For example, null gives
			// null and 12 gives 12.
			TraitBookID = dict["trait_book_id"] == null ? (uint?)null : Convert.ToUInt32(dict["trait_book_id"]);
			TransmissionMoney = dict["transmission_money"] == null ? (uint?)null : Convert.ToUInt32(dict["transmission_money"]);
			Params = new List<Param>();
			// params may arrive as a parsed IList or as JSON text that MiniJSON turns into one. If
			// neither gives a list, the loop runs over an empty array and Params stays empty. Each
			// element must be an IDictionary, or the foreach cast throws InvalidCastException.
			foreach (IDictionary param in (dict["params"] as IList ?? MiniJSON.Json.Deserialize(Convert.ToString(dict["params"])) as IList) ?? new object[0])
			{
				// Target is cast from int without checking the enum. Value is unsigned, so a
				// negative value throws OverflowException.
				Params.Add(new Param { Target = (BattleParameterTarget)Convert.ToInt32(param["target"]), Value = Convert.ToUInt32(param["value"]) });
			}
		}
	
		/// <summary>
		/// Unlike the entry's properties, Param has public setters, so any code holding a Params
		/// element can change it.
		/// </summary>
		public class Param
		{
			public BattleParameterTarget Target { get; set; }
			public uint Value { get; set; }
		}
	}
}
