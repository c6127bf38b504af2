using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleLocationSkillMaster : TeldaRel.Transaction.ImmutableDaoBase<BattleLocationSkillMasterEntry>
	{
		public BattleLocationSkillMaster(IList list) : base(list) {}
		public BattleLocationSkillMaster(IDictionary dict) : base(dict) {}

		public BattleLocationSkillMasterEntry FindByAreaType(uint arg0)
		{
			throw new NotImplementedException();
		}

		public BattleLocationSkillMasterEntry GetInvalidDataEntry()
		{
			throw new NotImplementedException();
		}

	}
}
