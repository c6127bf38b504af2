/*
 * Holds one world row of the master data, read by Init from a dictionary. It keeps the title and
 * its X offset, the description, a character ID, background music bank and event names, and an
 * optional first-clear reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WorldMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WorldMasterEntry() {}

		public WorldMasterEntry(IDictionary dict) : base(dict) {}

		public string BGMBankName { get; private set; }

		public string BGMEventName { get; private set; }

		public uint CharacterID { get; private set; }

		public string Description { get; private set; }

		public uint? FirstTimeClearReward { get; private set; }

		public string Title { get; private set; }

		public int TitleOffsetX { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Stays null when the row has no reward, so a reward ID of 0 is still told apart from
			// none.
			FirstTimeClearReward = dict["first_time_clear_reward"] == null ? (uint?)null : Convert.ToUInt32(dict["first_time_clear_reward"]);
			BGMBankName = Convert.ToString(dict["bgm_bank_name"]);
			BGMEventName = Convert.ToString(dict["bgm_event_name"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			Description = Convert.ToString(dict["description"]);
			Title = Convert.ToString(dict["title"]);
			TitleOffsetX = Convert.ToInt32(dict["title_offset_x"]);
		}
	}
}
