/*
 * Holds the special action rows as BattleSpecialActionMasterEntry items, built from a list or a
 * dictionary passed straight to ImmutableDaoBase, with no extra lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleSpecialActionMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleSpecialActionMasterEntry>
	{
		public BattleSpecialActionMaster(IList list) : base(list) {}
		public BattleSpecialActionMaster(IDictionary dict) : base(dict) {}

	}
}
