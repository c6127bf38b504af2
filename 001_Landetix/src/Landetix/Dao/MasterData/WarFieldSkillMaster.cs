/*
 * Holds the war field skill master as a set of WarFieldSkillMasterEntry rows and adds no lookups
 * of its own to its base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldSkillMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldSkillMasterEntry>
	{
		public WarFieldSkillMaster(IList list) : base(list) {}
		public WarFieldSkillMaster(IDictionary dict) : base(dict) {}

	}
}
