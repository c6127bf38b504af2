/*
 * One session in a challenge war field: which field it is, whether this is the current session,
 * and when it was entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserChallengeWarFieldSessionDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserChallengeWarFieldSessionDataEntry() {}

		public UserChallengeWarFieldSessionDataEntry(IDictionary dict) : base(dict) {}

		public uint ChallengeWarFieldID { get; set; }

		public bool Current { get; set; }

		public long EnteredAt { get; set; }

		/// <summary>
		/// Convert.ToBoolean accepts a bool, a number (nonzero means true) or the strings "true"
		/// and "false"; any other string throws FormatException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ChallengeWarFieldID = Convert.ToUInt32(dict["challenge_war_field_id"]);
			Current = Convert.ToBoolean(dict["current"]);
			EnteredAt = Convert.ToInt64(dict["entered_at"]);
		}
	}
}
