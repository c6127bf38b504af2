/*
 * One footer balloon row: a message, its display and scene-switch types, a time window and an
 * optional scenario, all read by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FooterWarFieldBalloonMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public FooterWarFieldBalloonMasterEntry() {}

		public FooterWarFieldBalloonMasterEntry(IDictionary dict) : base(dict) {}

		public Landetix.Dao.MasterData.BalloonDisplayType BalloonDisplayType { get; private set; }

		public int EndTime { get; private set; }

		public string Message { get; private set; }

		public uint? ScenarioID { get; private set; }

		public int StartTime { get; private set; }

		public SwitchSceneType SwitchSceneType { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BalloonDisplayType = (Landetix.Dao.MasterData.BalloonDisplayType)Convert.ToUInt32(dict["balloon_display_type"]);
			EndTime = Convert.ToInt32(dict["end_time"]);
			Message = Convert.ToString(dict["message"]);
			// Tested for null first because Convert.ToUInt32 would turn null into 0, which could
			// not then be told apart from a real scenario ID of 0.
			ScenarioID = dict["scenario_id"] == null ? (uint?)null : Convert.ToUInt32(dict["scenario_id"]);
			StartTime = Convert.ToInt32(dict["start_time"]);
			// Both enum casts accept any number, whether the enum defines it or not, while a
			// negative value throws in Convert.ToUInt32.
			SwitchSceneType = (SwitchSceneType)Convert.ToUInt32(dict["switch_scene_type"]);
		}
	}
}
