/*
 * One featured gacha content row: the character and texture shown, two appeal messages, sound bank
 * and event names, two sets of screen offsets, an effect type, and a time window with flags. Init
 * copies each one from its snake_case key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FeaturedGachaContentMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FeaturedGachaContentMasterEntry() {}

		public FeaturedGachaContentMasterEntry(IDictionary dict) : base(dict) {}

		public string AppealMessageA { get; private set; }

		public string AppealMessageB { get; private set; }

		public string BgmBankName { get; private set; }

		public string BgmEventName { get; private set; }

		public uint CharacterID { get; private set; }

		public FeaturedGachaContentFxType EffectType { get; private set; }

		public int EndTime { get; private set; }

		public int EvolutionOffsetPosX { get; private set; }

		public int EvolutionOffsetPosY { get; private set; }

		public bool HasTitle { get; private set; }

		public bool IsAutoPlay { get; private set; }

		public bool IsDebut { get; private set; }

		public bool IsValidPeriod { get; private set; }

		public int OffsetPosX { get; private set; }

		public int OffsetPosY { get; private set; }

		public int StartTime { get; private set; }

		public uint TextureID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			AppealMessageA = Convert.ToString(dict["appeal_message_a"]);
			AppealMessageB = Convert.ToString(dict["appeal_message_b"]);
			BgmBankName = Convert.ToString(dict["bgm_bank_name"]);
			BgmEventName = Convert.ToString(dict["bgm_event_name"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			// The number is read as a uint and cast to FeaturedGachaContentFxType without checking
			// that the enum defines it; a negative value throws in Convert.ToUInt32.
			EffectType = (FeaturedGachaContentFxType)Convert.ToUInt32(dict["effect_type"]);
			// EndTime and StartTime are 32-bit ints here, and IsValidPeriod is read from the data
			// rather than worked out from them.
			EndTime = Convert.ToInt32(dict["end_time"]);
			// The offsets are signed ints, so negative shifts load as given.
			EvolutionOffsetPosX = Convert.ToInt32(dict["evolution_offset_pos_x"]);
			EvolutionOffsetPosY = Convert.ToInt32(dict["evolution_offset_pos_y"]);
			HasTitle = Convert.ToBoolean(dict["has_title"]);
			IsAutoPlay = Convert.ToBoolean(dict["is_auto_play"]);
			IsDebut = Convert.ToBoolean(dict["is_debut"]);
			IsValidPeriod = Convert.ToBoolean(dict["is_valid_period"]);
			OffsetPosX = Convert.ToInt32(dict["offset_pos_x"]);
			OffsetPosY = Convert.ToInt32(dict["offset_pos_y"]);
			StartTime = Convert.ToInt32(dict["start_time"]);
			TextureID = Convert.ToUInt32(dict["texture_id"]);
		}
	}
}
