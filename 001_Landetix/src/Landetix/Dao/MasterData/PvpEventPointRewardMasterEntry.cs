/*
 * Holds one point reward row of a PvP event: a point value and the gift ID it grants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventPointRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventPointRewardMasterEntry() {}

		public PvpEventPointRewardMasterEntry(IDictionary dict) : base(dict) {}

		public uint GiftID { get; private set; }

		public int EventID { get; private set; }

		public int Point { get; private set; }

		/// <summary>
		/// Point is a single int, not a range. A null column becomes 0 through Convert, and a
		/// negative gift_id makes Convert.ToUInt32 throw OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Point = Convert.ToInt32(dict["point"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
		}
	}
}
