/*
 * Holds the gacha product fluctuation rows from a list or a dictionary and adds no query beyond
 * its base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaProductFluctuationsMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaProductFluctuationsMasterEntry>
	{
		public GachaProductFluctuationsMaster(IList list) : base(list) {}
		public GachaProductFluctuationsMaster(IDictionary dict) : base(dict) {}

	}
}
