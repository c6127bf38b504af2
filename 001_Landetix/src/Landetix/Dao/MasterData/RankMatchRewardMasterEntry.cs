/*
 * Holds the rewards for one grade of a rank match event: a trophy ID and two lists of IDs, one for
 * the grade bonus and one for the login bonus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public RankMatchRewardMasterEntry() {}

		public RankMatchRewardMasterEntry(IDictionary dict) : base(dict) {}

		public int EventID { get; private set; }

		public uint Grade { get; private set; }

		/// <summary> The gift IDs given on reaching the grade. </summary>
		public List<uint> GradeBonus { get; private set; }

		/// <summary>
		/// Filled from the login_bonus column by the same IDs helper that fills GradeBonus.
		/// </summary>
		public List<uint> LoginBonus { get; private set; }

		public uint Trophy { get; private set; }

		/// <summary>
		/// Both list columns go to IDs unconverted, so their accepted format is whatever that
		/// helper handles. The scalar columns go through Convert, which turns null into 0.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			GradeBonus = IDs(dict["grade_bonus"]);
			LoginBonus = IDs(dict["login_bonus"]);
			Trophy = Convert.ToUInt32(dict["trophy"]);
		}
	}
}
