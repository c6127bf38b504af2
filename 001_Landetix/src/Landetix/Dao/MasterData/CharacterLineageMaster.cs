/*
 * Indexes character–lineage links both ways. FindByCharacterID returns only the first link for a
 * character, so any further links for it are ignored. FindByLineageID returns every link for a
 * lineage, possibly several characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterLineageMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterLineageMasterEntry>
	{
		public CharacterLineageMaster(IList list) : base(list) {}
		public CharacterLineageMaster(IDictionary dict) : base(dict) {}

		public CharacterLineageMasterEntry FindByCharacterID(uint characterID)
		{
			return GetFirstMatchedEntry<CharacterLineageMasterEntry>(e => e.CharacterID == characterID);
		}

		public List<CharacterLineageMasterEntry> FindByLineageID(uint lineageID)
		{
			return GetAllMatchedEntry<CharacterLineageMasterEntry>(e => e.LineageID == lineageID);
		}

	}
}
