/*
 * A typed, read-only table of GachaResultMovieLotteryMasterEntry rows. It adds no lookups of its
 * own, and both constructors pass the raw list or dictionary straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaResultMovieLotteryMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaResultMovieLotteryMasterEntry>
	{
		public GachaResultMovieLotteryMaster(IList list) : base(list) {}
		public GachaResultMovieLotteryMaster(IDictionary dict) : base(dict) {}

	}
}
