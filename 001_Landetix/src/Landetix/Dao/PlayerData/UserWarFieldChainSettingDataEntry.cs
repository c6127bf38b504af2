/*
 * Holds the settings of one war-field chain run: attribute, clan, help-item, abnormal-state and
 * special-effect IDs, parameter boosts, round counts, a bonus loot count, an expiry time and a
 * result scene name. Init reads the list and nullable columns through Read and the flat numbers
 * through Convert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldChainSettingDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserWarFieldChainSettingDataEntry() {}

		public UserWarFieldChainSettingDataEntry(IDictionary dict) : base(dict) {}

		public List<int> AbnormalStateIDs { get; set; }

		public List<byte> AttributeIDs { get; set; }

		public int BonusLootCount { get; set; }

		public uint ChainConfigID { get; set; }

		public List<uint> ClanIDs { get; set; }

		public byte DeckID { get; set; }

		public long ExpiresAt { get; set; }

		public uint ExtendRoundCount { get; set; }

		public List<uint> HelpItemIDs { get; set; }

		public uint? InitialCutSceneID { get; set; }

		public uint InitialMaxRound { get; set; }

		public float LifeRecoverRate { get; set; }

		public List<UserWarFieldParameterBoostSettingData> ParameterBoostSettings { get; set; }

		public string ResultScene { get; set; }

		public List<uint> SpecialEffectIDs { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			AbnormalStateIDs = Read<List<int>>(dict["abnormal_state_ids"]);
			AttributeIDs = Read<List<byte>>(dict["attribute_ids"]);
			ClanIDs = Read<List<uint>>(dict["clan_ids"]);
			HelpItemIDs = Read<List<uint>>(dict["help_item_ids"]);
			// Convert.ToUInt32 would turn a null column into 0, so this nullable field is read
			// with Read instead.
			InitialCutSceneID = Read<uint?>(dict["initial_cut_scene_id"]);
			ParameterBoostSettings = Read<List<UserWarFieldParameterBoostSettingData>>(dict["parameter_boost_settings"]);
			SpecialEffectIDs = Read<List<uint>>(dict["special_effect_ids"]);
			BonusLootCount = Convert.ToInt32(dict["bonus_loot_count"]);
			ChainConfigID = Convert.ToUInt32(dict["chain_config_id"]);
			DeckID = Convert.ToByte(dict["deck_id"]);
			// ExpiresAt is a long like the other times in these records, and Init copies it
			// unchanged without comparing it to any current time.
			ExpiresAt = Convert.ToInt64(dict["expires_at"]);
			ExtendRoundCount = Convert.ToUInt32(dict["extend_round_count"]);
			InitialMaxRound = Convert.ToUInt32(dict["initial_max_round"]);
			// LifeRecoverRate is copied as a float, and a null column reads as 0.
			LifeRecoverRate = Convert.ToSingle(dict["life_recover_rate"]);
			ResultScene = Convert.ToString(dict["result_scene"]);
		}
	}
}
