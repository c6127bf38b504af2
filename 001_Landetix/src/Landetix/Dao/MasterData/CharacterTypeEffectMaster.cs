/*
 * Holds the character type effect rows. FindByIDs returns each entry whose ID is in ids and skips
 * IDs that have no row. Every entry is tested against the whole list, so the cost grows with
 * entries times IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterTypeEffectMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterTypeEffectMasterEntry>
	{
		public CharacterTypeEffectMaster(IList list) : base(list) {}
		public CharacterTypeEffectMaster(IDictionary dict) : base(dict) {}

		public List<CharacterTypeEffectMasterEntry> FindByIDs(IList<uint> ids)
		{
			return GetAllMatchedEntry<CharacterTypeEffectMasterEntry>(e => ids.Contains(e.ID));
		}
	}
}
