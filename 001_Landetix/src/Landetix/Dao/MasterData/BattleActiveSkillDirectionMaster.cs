/*
 * Holds the rows of one master table as BattleActiveSkillDirectionMasterEntry items, built from a
 * list or a dictionary that is handed straight to ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleActiveSkillDirectionMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleActiveSkillDirectionMasterEntry>
	{
		public BattleActiveSkillDirectionMaster(IList list) : base(list) {}
		public BattleActiveSkillDirectionMaster(IDictionary dict) : base(dict) {}

	}
}
