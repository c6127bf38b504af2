/*
 * Holds one killer row: unsigned attack, defence and wisdom bonuses, a target job and a target
 * group, and the name, description and battle message texts. Init reads the row, and IsValid is
 * the inverse of the is_invalid flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class KillerMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public KillerMasterEntry() {}

		public KillerMasterEntry(IDictionary dict) : base(dict) {}

		public uint AtkUp { get; private set; }

		public string BattleMessage { get; private set; }

		public uint DefUp { get; private set; }

		public string Description { get; private set; }

		public string Name { get; private set; }

		public uint TargetBelongingTo { get; private set; }

		public uint TargetJobID { get; private set; }

		public uint WisUp { get; private set; }

		/// <summary>
		/// Derived each time from IsInvalid, so the two can never disagree.
		/// </summary>
		public bool IsValid()
		{
			return !IsInvalid;
		}

		public bool IsInvalid { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// A null is_invalid converts to false, which leaves the row valid, and
			// KillerMaster.GetInvalidDataEntry skips such a row.
			IsInvalid = Convert.ToBoolean(dict["is_invalid"]);
			// The three bonuses are unsigned, so a negative value in the data throws
			// OverflowException.
			AtkUp = Convert.ToUInt32(dict["atk_up"]);
			BattleMessage = Convert.ToString(dict["battle_message"]);
			DefUp = Convert.ToUInt32(dict["def_up"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			TargetBelongingTo = Convert.ToUInt32(dict["target_belonging_to"]);
			TargetJobID = Convert.ToUInt32(dict["target_job_id"]);
			WisUp = Convert.ToUInt32(dict["wis_up"]);
		}
	}
}
