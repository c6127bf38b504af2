/*
 * Typed collection of PvpRatingDaoEntry rows, created from a row list or a single dictionary
 * through ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PvpRatingDao : TeldaRel.Transaction.ImmutableDaoBase<PvpRatingDaoEntry>
	{
		public PvpRatingDao(IList list) : base(list) {}
		public PvpRatingDao(IDictionary dict) : base(dict) {}

	}
}
