/*
 * Typed collection of BattleAIActionMasterEntry rows. Its constructors pass their argument
 * straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleAIActionMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleAIActionMasterEntry>
	{
		public BattleAIActionMaster(IList list) : base(list) {}
		public BattleAIActionMaster(IDictionary dict) : base(dict) {}

	}
}
