using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserAdventCalendarDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserAdventCalendarDataEntry() {}

		public UserAdventCalendarDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> A new area of a campaign (area 0: the campaign itself); its ID is made of both, a campaign holding under 1000 areas. </summary>
		public UserAdventCalendarDataEntry(uint campaignID, uint areaID)
		{
			ID = campaignID * 1000 + areaID;
			CampaignID = campaignID;
			AreaID = areaID;
		}

		public uint AreaID { get; private set; }

		public uint CampaignID { get; private set; }

		public bool IsOpened { get; set; }

		public bool IsPlayedCutScene { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			AreaID = Convert.ToUInt32(dict["area_id"]);
			CampaignID = Convert.ToUInt32(dict["campaign_id"]);
			IsOpened = Convert.ToBoolean(dict["is_opened"]);
			IsPlayedCutScene = Convert.ToBoolean(dict["is_played_cut_scene"]);
		}
	}
}
