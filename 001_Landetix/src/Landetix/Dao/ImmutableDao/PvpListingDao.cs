/*
 * Typed collection of PvpListingDaoEntry rows. Its two constructors forward a row list or one
 * dictionary unchanged to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PvpListingDao : TeldaRel.Transaction.ImmutableDaoBase<PvpListingDaoEntry>
	{
		public PvpListingDao(IList list) : base(list) {}
		public PvpListingDao(IDictionary dict) : base(dict) {}

	}
}
