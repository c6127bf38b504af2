/*
 * A typed, read-only table of GachaTicketMasterEntry rows. It has no extra lookups, and both
 * constructors hand their input to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaTicketMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaTicketMasterEntry>
	{
		public GachaTicketMaster(IList list) : base(list) {}
		public GachaTicketMaster(IDictionary dict) : base(dict) {}

	}
}
