using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCharacterTalkContentMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldCharacterTalkContentMasterEntry>
	{
		public WarFieldCharacterTalkContentMaster(IList list) : base(list) {}
		public WarFieldCharacterTalkContentMaster(IDictionary dict) : base(dict) {}

		public Dictionary<uint, List<WarFieldCharacterTalkContentMasterEntry>> FindByTalkIDSet(HashSet<uint> arg0)
		{
			throw new NotImplementedException();
		}

	}
}
