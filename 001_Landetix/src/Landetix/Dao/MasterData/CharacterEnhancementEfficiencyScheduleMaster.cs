using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterEnhancementEfficiencyScheduleMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterEnhancementEfficiencyScheduleMasterEntry>
	{
		public CharacterEnhancementEfficiencyScheduleMaster(IList list) : base(list) {}
		public CharacterEnhancementEfficiencyScheduleMaster(IDictionary dict) : base(dict) {}

	

		public bool FindByTimestamp(long arg0)
		{
			throw new NotImplementedException();
		}
}
}
