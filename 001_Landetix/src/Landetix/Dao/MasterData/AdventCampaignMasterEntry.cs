/*
 * Reads one advent campaign row: its campaign id, name, help and notice texts, a cut scene id, and
 * three 64-bit values for open, notice and close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AdventCampaignMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AdventCampaignMasterEntry() {}

		public AdventCampaignMasterEntry(IDictionary dict) : base(dict) {}

		public uint CampaignID { get; private set; }

		public long ClosedAt { get; private set; }

		public uint CutSceneID { get; private set; }

		public string HelpText { get; private set; }

		public string HelpTitle { get; private set; }

		public string Name { get; private set; }

		public long NoticeOpenedAt { get; private set; }

		public string NoticeText { get; private set; }

		public long OpenedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// CampaignID comes from its own key, separate from the row's id.
			CampaignID = Convert.ToUInt32(dict["campaign_id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			CutSceneID = Convert.ToUInt32(dict["cut_scene_id"]);
			// Texts use Convert.ToString, so a number in the data becomes its text form, for
			// example 5 gives "5".
			HelpText = Convert.ToString(dict["help_text"]);
			HelpTitle = Convert.ToString(dict["help_title"]);
			Name = Convert.ToString(dict["name"]);
			// NoticeOpenedAt is read independently of OpenedAt and ClosedAt. Init does not order
			// or compare the three.
			NoticeOpenedAt = Convert.ToInt64(dict["notice_opened_at"]);
			NoticeText = Convert.ToString(dict["notice_text"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
		}
	}
}
