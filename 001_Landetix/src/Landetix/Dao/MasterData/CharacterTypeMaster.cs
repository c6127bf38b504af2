using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterTypeMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterTypeMasterEntry>
	{
		public CharacterTypeMaster(IList list) : base(list) {}
		public CharacterTypeMaster(IDictionary dict) : base(dict) {}

		public IList<CharacterTypeMasterEntry> FindByCategory(CharacterTypeMasterEntry.CharacterTypeCategory arg0)
		{
			return GetAllMatchedEntry<CharacterTypeMasterEntry>(e => e.Category == arg0);
		}

		public IList<CharacterTypeMasterEntry> FindByIDs(IList<uint> arg0)
		{
			return GetAllMatchedEntry<CharacterTypeMasterEntry>(e => arg0.Contains(e.ID));
		}

	}
}
