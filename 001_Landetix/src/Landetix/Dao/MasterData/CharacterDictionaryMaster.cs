using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterDictionaryMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterDictionaryMasterEntry>
	{
		public CharacterDictionaryMaster(IList list) : base(list) {}
		public CharacterDictionaryMaster(IDictionary dict) : base(dict) {}

	

		public bool FindByCharacterID(uint arg0)
		{
			throw new NotImplementedException();
		}

		public bool FindByDictNo(uint arg0)
		{
			throw new NotImplementedException();
		}
}
}
