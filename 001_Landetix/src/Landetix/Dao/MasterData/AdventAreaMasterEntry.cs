/*
 * Reads one advent area row: the ids of the area, campaign, character, background, cut scene, gift
 * and item box; the event texts, type and URL; open and close values; and a map position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AdventAreaMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public AdventAreaMasterEntry() {}

		public AdventAreaMasterEntry(IDictionary dict) : base(dict) {}

		public uint AreaID { get; private set; }

		public uint BackgroundImageID { get; private set; }

		public uint CampaignID { get; private set; }

		public uint CharacterID { get; private set; }

		public long ClosedAt { get; private set; }

		public uint CutSceneID { get; private set; }

		public uint EventGiftID { get; private set; }

		public string EventText { get; private set; }

		public string EventTitle { get; private set; }

		public int EventType { get; private set; }

		public string EventURL { get; private set; }

		public uint ItemBoxID { get; private set; }

		public long OpenedAt { get; private set; }

		public float PositionX { get; private set; }

		public float PositionY { get; private set; }

		public string Title { get; private set; }

		public override void Init(IDictionary dict)
		{
			// ID and AreaID are read from separate keys and need not match.
			ID = Convert.ToUInt32(dict["id"]);
			AreaID = Convert.ToUInt32(dict["area_id"]);
			BackgroundImageID = Convert.ToUInt32(dict["background_image_id"]);
			CampaignID = Convert.ToUInt32(dict["campaign_id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			// ClosedAt and OpenedAt are 64-bit. Init keeps them as read and does not check their
			// order.
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			CutSceneID = Convert.ToUInt32(dict["cut_scene_id"]);
			EventGiftID = Convert.ToUInt32(dict["event_gift_id"]);
			EventText = Convert.ToString(dict["event_text"]);
			EventTitle = Convert.ToString(dict["event_title"]);
			// EventType is a signed int converted directly, so a decoded 2.5 becomes 2 by
			// round-to-even.
			EventType = Convert.ToInt32(dict["event_type"]);
			EventURL = Convert.ToString(dict["event_url"]);
			ItemBoxID = Convert.ToUInt32(dict["item_box_id"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			// Position values are narrowed to float, so a decoded 0.1 becomes the nearest float,
			// about 0.100000001.
			PositionX = Convert.ToSingle(dict["position_x"]);
			PositionY = Convert.ToSingle(dict["position_y"]);
			Title = Convert.ToString(dict["title"]);
		}
	}
}
