/*
 * Holds one record of featured content the player has viewed, with its content ID, type and start
 * and end times, filled by Init from a server dictionary under snake case keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFeaturedContentViewHistoryDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserFeaturedContentViewHistoryDataEntry() {}

		public UserFeaturedContentViewHistoryDataEntry(IDictionary dict) : base(dict) {}

		public uint ContentID { get; set; }

		public Landetix.Dao.PlayerData.FeaturedContentType ContentType { get; set; }

		public int EndTime { get; set; }

		public int StartTime { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ContentID = Convert.ToUInt32(dict["content_id"]);
			// The number is cast straight to the enum, so a value with no named
			// FeaturedContentType member still loads, as an unnamed value, without error.
			ContentType = (Landetix.Dao.PlayerData.FeaturedContentType)Convert.ToUInt32(dict["content_type"]);
			EndTime = Convert.ToInt32(dict["end_time"]);
			StartTime = Convert.ToInt32(dict["start_time"]);
		}
	}
}
