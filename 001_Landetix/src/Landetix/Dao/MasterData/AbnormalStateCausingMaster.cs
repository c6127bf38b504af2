/*
 * Typed collection of AbnormalStateCausingMasterEntry rows, built from a row list or one
 * dictionary by ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateCausingMaster : TeldaRel.Transaction.ImmutableDaoBase<AbnormalStateCausingMasterEntry>
	{
		public AbnormalStateCausingMaster(IList list) : base(list) {}
		public AbnormalStateCausingMaster(IDictionary dict) : base(dict) {}

	}
}
