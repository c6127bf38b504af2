/*
 * Typed collection of SakashoRankingDaoEntry rows. Its constructors pass a row list or one
 * dictionary straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class SakashoRankingDao : TeldaRel.Transaction.ImmutableDaoBase<SakashoRankingDaoEntry>
	{
		public SakashoRankingDao(IList list) : base(list) {}
		public SakashoRankingDao(IDictionary dict) : base(dict) {}

	}
}
