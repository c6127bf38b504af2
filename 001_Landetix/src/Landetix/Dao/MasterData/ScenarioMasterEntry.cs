/*
 * Holds one scenario row: its world, type and lock scenario, map position, marker and camera
 * values, music names, title, year, display order and an announce flag, plus optional reward,
 * label and banner IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioMasterEntry() {}

		public ScenarioMasterEntry(IDictionary dict) : base(dict) {}

		public uint? BannerSubTextureID { get; private set; }

		public string BgmBankName { get; private set; }

		public string BgmEventName { get; private set; }

		public float CameraPosX { get; private set; }

		public float CameraPosY { get; private set; }

		public float CameraScale { get; private set; }

		public int DisplayOrder { get; private set; }

		public uint? FirstTimeClearReward { get; private set; }

		public uint? LabelType { get; private set; }

		public uint LockScenarioID { get; private set; }

		public float MarkerPosX { get; private set; }

		public float MarkerPosY { get; private set; }

		public int PosX { get; private set; }

		public int PosY { get; private set; }

		public ScenarioTypeName? ScenarioType { get; private set; }

		public string Title { get; private set; }

		public bool WillBeAnnounced { get; private set; }

		public uint WorldID { get; private set; }

		public string Year { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Each nullable column is tested for null first. Convert would turn null into 0, which
			// would look like a real ID.
			FirstTimeClearReward = dict["first_time_clear_reward"] == null ? (uint?)null : Convert.ToUInt32(dict["first_time_clear_reward"]);
			LabelType = dict["label_type"] == null ? (uint?)null : Convert.ToUInt32(dict["label_type"]);
			BannerSubTextureID = dict["banner_sub_texture_id"] == null ? (uint?)null : Convert.ToUInt32(dict["banner_sub_texture_id"]);
			BgmBankName = Convert.ToString(dict["bgm_bank_name"]);
			BgmEventName = Convert.ToString(dict["bgm_event_name"]);
			CameraPosX = Convert.ToSingle(dict["camera_pos_x"]);
			CameraPosY = Convert.ToSingle(dict["camera_pos_y"]);
			CameraScale = Convert.ToSingle(dict["camera_scale"]);
			DisplayOrder = Convert.ToInt32(dict["display_order"]);
			// LockScenarioID is not nullable, so a null lock_scenario_id becomes 0.
			LockScenarioID = Convert.ToUInt32(dict["lock_scenario_id"]);
			MarkerPosX = Convert.ToSingle(dict["marker_pos_x"]);
			MarkerPosY = Convert.ToSingle(dict["marker_pos_y"]);
			// PosX and PosY are ints while the marker and camera values are floats.
			// Convert.ToInt32 rounds a fractional value to the nearest even integer, so 2.5 gives
			// 2 and 3.5 gives 4.
			PosX = Convert.ToInt32(dict["pos_x"]);
			PosY = Convert.ToInt32(dict["pos_y"]);
			// The null test keeps a missing type as null. Otherwise the int is cast to
			// ScenarioTypeName with no check that any member has that value.
			ScenarioType = dict["scenario_type"] == null ? (ScenarioTypeName?)null : (ScenarioTypeName)Convert.ToInt32(dict["scenario_type"]);
			Title = Convert.ToString(dict["title"]);
			// Convert.ToBoolean makes any nonzero number true, and as text it accepts only True or
			// False.
			WillBeAnnounced = Convert.ToBoolean(dict["will_be_announced"]);
			WorldID = Convert.ToUInt32(dict["world_id"]);
			// Year is kept as text and is not parsed into a number.
			Year = Convert.ToString(dict["year"]);
		}
	}
}
