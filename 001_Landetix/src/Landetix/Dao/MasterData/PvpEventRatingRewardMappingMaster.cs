/*
 * Collects the rating reward rows of one PvP event; each row maps a rating grade to money and
 * point amounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventRatingRewardMappingMaster : TeldaRel.Transaction.ImmutableDaoBase<PvpEventRatingRewardMappingMasterEntry>
	{
		public PvpEventRatingRewardMappingMaster(IList list) : base(list) {}
		public PvpEventRatingRewardMappingMaster(IDictionary dict) : base(dict) {}

		/// <summary>
		/// Returns every grade row of the event in base scan order, with no ordering by grade or
		/// point applied here.
		/// </summary>
		public List<PvpEventRatingRewardMappingMasterEntry> FindAllByEventID(int eventID)
		{
			return GetAllMatchedEntry<PvpEventRatingRewardMappingMasterEntry>(e => e.EventID == eventID);
		}

	}
}
