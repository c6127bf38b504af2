/*
 * Queries the character rows. FindByIDs keeps each entry whose ID is in ids: IDs with no row are
 * skipped, and a duplicate ID still matches its entry once. FindByJobID collects every character
 * of one job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterMasterEntry>
	{
		public CharacterMaster(IList list) : base(list) {}
		public CharacterMaster(IDictionary dict) : base(dict) {}

		public List<CharacterMasterEntry> FindByIDs(IList<uint> ids)
		{
			return GetAllMatchedEntry<CharacterMasterEntry>(e => ids.Contains(e.ID));
		}

		public List<CharacterMasterEntry> FindByJobID(uint jobID)
		{
			return GetAllMatchedEntry<CharacterMasterEntry>(e => e.JobID == jobID);
		}

	}
}
