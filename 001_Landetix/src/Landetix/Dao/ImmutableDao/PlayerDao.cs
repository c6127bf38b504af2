/*
 * Typed collection of PlayerDaoEntry rows, built by passing a list of rows or one dictionary
 * directly to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class PlayerDao : TeldaRel.Transaction.ImmutableDaoBase<PlayerDaoEntry>
	{
		public PlayerDao(IList list) : base(list) {}
		public PlayerDao(IDictionary dict) : base(dict) {}

	}
}
