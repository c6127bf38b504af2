/*
 * A typed, read-only table of ParameterFluctuationMasterEntry rows. Both constructors forward to
 * ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ParameterFluctuationMaster : TeldaRel.Transaction.ImmutableDaoBase<ParameterFluctuationMasterEntry>
	{
		public ParameterFluctuationMaster(IList list) : base(list) {}
		public ParameterFluctuationMaster(IDictionary dict) : base(dict) {}

	}
}
