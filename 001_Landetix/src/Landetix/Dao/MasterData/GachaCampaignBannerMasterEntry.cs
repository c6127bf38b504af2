/*
 * Reads one gacha campaign banner row from the server's dictionary into read-only properties: its
 * class, whether its period is valid, and the three texts its dialog, buttons and information bar
 * show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaCampaignBannerMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaCampaignBannerMasterEntry() {}

		public GachaCampaignBannerMasterEntry(IDictionary dict) : base(dict) {}

		public uint Class { get; private set; }

		public bool IsValidPeriod { get; private set; }

		/// <summary> The campaign's texts: its dialog's title and body, and the line its buttons and the information bar show. </summary>
		public string TitleText { get; private set; }

		public string BodyText { get; private set; }

		public string LinkText { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Class = Convert.ToUInt32(dict["class"]);
			// The flag is taken as the server sends it; nothing here checks the period against the
			// device clock.
			IsValidPeriod = Convert.ToBoolean(dict["is_valid_period"]);
			TitleText = Convert.ToString(dict["title_text"]);
			BodyText = Convert.ToString(dict["body_text"]);
			LinkText = Convert.ToString(dict["link_text"]);
		}
	}
}
