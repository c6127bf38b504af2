/*
 * Reads one row that maps a term and a grade to a reward set id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcTermRewardDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcTermRewardDataEntry() {}

		public RmcTermRewardDataEntry(IDictionary dict) : base(dict) {}

		public int RewardSetID { get; private set; }

		public uint Grade { get; private set; }

		public int TermID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			TermID = Convert.ToInt32(dict["term_id"]);
			// reward_set_id is read as a signed int, the same type RmcRewardSetsDataEntry uses, so
			// the two ids compare without casts.
			RewardSetID = Convert.ToInt32(dict["reward_set_id"]);
		}
	}
}
