/*
 * Holds one gift of a PvP event range: the event ID, the range number and the gift ID granted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRangeRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventPointRangeRewardMasterEntry() {}

		public PvpEventPointRangeRewardMasterEntry(IDictionary dict) : base(dict) {}

		public uint GiftID { get; private set; }

		public int EventID { get; private set; }

		public int Range { get; private set; }

		/// <summary>
		/// Range and EventID are signed ints, the same types FindAllByEventIDAndRange compares
		/// against. GiftID is unsigned, so a negative gift_id makes Convert throw
		/// OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Range = Convert.ToInt32(dict["range"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
		}
	}
}
