/*
 * Typed collection of RmcIDSearchedOpponentDataEntry rows. It sits on ImmutableDaoBase rather than
 * RmcBoumaruDataBase, and both constructors only forward their argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcIDSearchedOpponentData : TeldaRel.Transaction.ImmutableDaoBase<RmcIDSearchedOpponentDataEntry>
	{
		public RmcIDSearchedOpponentData(IList list) : base(list) {}
		public RmcIDSearchedOpponentData(IDictionary dict) : base(dict) {}

	}
}
