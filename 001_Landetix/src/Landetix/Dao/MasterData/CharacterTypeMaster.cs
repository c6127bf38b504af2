/*
 * Queries the character types. FindByCategory returns every type whose Category equals the given
 * enum value, and FindByIDs returns every type whose ID is in ids. Both return an IList built by
 * the inherited all-matches query.
 */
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

		public IList<CharacterTypeMasterEntry> FindByCategory(CharacterTypeMasterEntry.CharacterTypeCategory category)
		{
			return GetAllMatchedEntry<CharacterTypeMasterEntry>(e => e.Category == category);
		}

		public IList<CharacterTypeMasterEntry> FindByIDs(IList<uint> ids)
		{
			return GetAllMatchedEntry<CharacterTypeMasterEntry>(e => ids.Contains(e.ID));
		}

	}
}
