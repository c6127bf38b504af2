/*
 * Typed collection of AbnormalStateToleranceMasterEntry rows. Its constructors forward their
 * argument to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AbnormalStateToleranceMaster : TeldaRel.Transaction.ImmutableDaoBase<AbnormalStateToleranceMasterEntry>
	{
		public AbnormalStateToleranceMaster(IList list) : base(list) {}
		public AbnormalStateToleranceMaster(IDictionary dict) : base(dict) {}

	}
}
