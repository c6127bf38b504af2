/*
 * Holds the master lot box rows as MasterLotBoxDaoEntry items, with no lookups beyond its base
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class MasterLotBoxDao : TeldaRel.Transaction.ImmutableDaoBase<MasterLotBoxDaoEntry>
	{
		public MasterLotBoxDao(IList list) : base(list) {}
		public MasterLotBoxDao(IDictionary dict) : base(dict) {}


	}
}
