/*
 * Holds the character dictionary rows and adds two lookups: one entry for a character ID, and all
 * entries that share a dictionary number.
 */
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

	

		/// <summary>
		/// Returns only the first row for the ID from GetFirstMatchedEntry; a second row for the
		/// same character is never reached here.
		/// </summary>
		public CharacterDictionaryMasterEntry FindByCharacterID(uint characterID)
		{
			return GetFirstMatchedEntry<CharacterDictionaryMasterEntry>(e => e.CharacterID == characterID);
		}

		public List<CharacterDictionaryMasterEntry> FindByDictNo(uint dictNo)
		{
			return GetAllMatchedEntry<CharacterDictionaryMasterEntry>(e => e.DictNo == dictNo);
		}
}
}
