/*
 * Reads one score reward set row for IEvaluationRewardData: an unsigned set ID that FindAllBySetID
 * matches on, and an unsigned gift ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldScoreRewardSetMasterEntry : TeldaRel.Transaction.DaoEntry, IEvaluationRewardData
	{
		public ChallengeWarFieldScoreRewardSetMasterEntry() {}

		public ChallengeWarFieldScoreRewardSetMasterEntry(IDictionary dict) : base(dict) {}

		public uint SetID { get; private set; }

		/// <summary>
		/// A null gift_id becomes 0, and a negative one throws an OverflowException.
		/// </summary>
		public uint GiftID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SetID = Convert.ToUInt32(dict["set_id"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
		}
	}
}
