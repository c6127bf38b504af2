/*
 * Typed collection of SakashoRankingRankDaoEntry rank rows, built by handing a row list or one
 * dictionary to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class SakashoRankingRankDao : TeldaRel.Transaction.ImmutableDaoBase<SakashoRankingRankDaoEntry>
	{
		public SakashoRankingRankDao(IList list) : base(list) {}
		public SakashoRankingRankDao(IDictionary dict) : base(dict) {}

	}
}
