/*
 * One player's challenge war field record: the challenge power left, the time that power is
 * counted from, and the last visit time, all read from a saved dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserChallengeWarFieldDataEntry() {}

		public UserChallengeWarFieldDataEntry(IDictionary dict) : base(dict) {}

		public long ChallengePowerReferencePointTime { get; set; }

		public long LastVistedAt { get; set; }

		public uint RemainChallengePower { get; set; }

		/// <summary>
		/// Each value must be in a form Convert accepts; a value out of range for uint, such as a
		/// negative power, throws OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ChallengePowerReferencePointTime = Convert.ToInt64(dict["challenge_power_reference_point_time"]);
			LastVistedAt = Convert.ToInt64(dict["last_visted_at"]);
			RemainChallengePower = Convert.ToUInt32(dict["remain_challenge_power"]);
		}
	}
}
