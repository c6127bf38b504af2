/*
 * Holds the clan rows, each an ID and a name, with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ClanMaster : TeldaRel.Transaction.ImmutableDaoBase<ClanMasterEntry>
	{
		public ClanMaster(IList list) : base(list) {}
		public ClanMaster(IDictionary dict) : base(dict) {}

	}
}
