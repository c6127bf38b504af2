/*
 * Reads one abnormal-state row: its name, its description, its linked battle special action, a
 * recover rate table and an is_invalid flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AbnormalStateMasterEntry() {}

		public AbnormalStateMasterEntry(IDictionary dict) : base(dict) {}

		public uint BattleSpecialActionID { get; private set; }

		public string Description { get; private set; }

		public string Name { get; private set; }

		public uint[] RecoverRateTable { get; private set; }

		/// <summary>
		/// IsValid is the negation of IsInvalid, so each row is exactly one of valid or invalid.
		/// </summary>
		public bool IsValid()
		{
			return !IsInvalid;
		}

		public bool IsInvalid { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsInvalid = Convert.ToBoolean(dict["is_invalid"]);
			BattleSpecialActionID = Convert.ToUInt32(dict["battle_special_action_id"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			// The recover_rate_table value goes through IDs and then ToArray, which gives a uint
			// array.
			RecoverRateTable = IDs(dict["recover_rate_table"]).ToArray();
		}
	}
}
