/*
 * Typed collection of RmcSearchedOpponentDataEntry rows. Both constructors forward a row list or
 * one dictionary to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcSearchedOpponentData : TeldaRel.Transaction.ImmutableDaoBase<RmcSearchedOpponentDataEntry>
	{
		public RmcSearchedOpponentData(IList list) : base(list) {}
		public RmcSearchedOpponentData(IDictionary dict) : base(dict) {}

	}
}
