/*
 * Typed collection of SearchedPlayerDaoEntry rows. Both constructors forward their argument
 * unchanged to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class SearchedPlayerDao : TeldaRel.Transaction.ImmutableDaoBase<SearchedPlayerDaoEntry>
	{
		public SearchedPlayerDao(IList list) : base(list) {}
		public SearchedPlayerDao(IDictionary dict) : base(dict) {}

	}
}
