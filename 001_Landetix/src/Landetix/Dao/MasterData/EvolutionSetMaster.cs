/*
 * Holds the evolution rows and finds every row that starts from a given character.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EvolutionSetMaster : TeldaRel.Transaction.ImmutableDaoBase<EvolutionSetMasterEntry>
	{
		public EvolutionSetMaster(IList list) : base(list) {}
		public EvolutionSetMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns a list, not one entry, because one character may appear as FromCharacter in
		/// several rows.
		/// </summary>
		public List<EvolutionSetMasterEntry> FindByFromCharacterID(uint characterID)
		{
			return GetAllMatchedEntry<EvolutionSetMasterEntry>(e => e.FromCharacter == characterID);
		}
	}
}
