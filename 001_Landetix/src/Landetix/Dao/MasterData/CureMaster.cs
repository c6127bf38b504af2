/*
 * Holds the cure rows, each a timing and a value, with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CureMaster : TeldaRel.Transaction.ImmutableDaoBase<CureMasterEntry>
	{
		public CureMaster(IList list) : base(list) {}
		public CureMaster(IDictionary dict) : base(dict) {}

	}
}
