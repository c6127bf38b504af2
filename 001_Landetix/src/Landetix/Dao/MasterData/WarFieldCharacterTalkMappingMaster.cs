/*
 * Holds rows mapping characters to talks and finds every row whose CharacterID is in a given set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCharacterTalkMappingMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldCharacterTalkMappingMasterEntry>
	{
		public WarFieldCharacterTalkMappingMaster(IList list) : base(list) {}
		public WarFieldCharacterTalkMappingMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// The HashSet gives a constant-time membership test for each entry, and an empty set
		/// matches no rows.
		/// </summary>
		public List<WarFieldCharacterTalkMappingMasterEntry> FindAllByCharacterIDSet(HashSet<uint> characterIDs)
		{
			return GetAllMatchedEntry<WarFieldCharacterTalkMappingMasterEntry>(e => characterIDs.Contains(e.CharacterID));
		}

	}
}
