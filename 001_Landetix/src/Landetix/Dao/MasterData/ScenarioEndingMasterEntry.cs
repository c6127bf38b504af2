/*
 * Fills one ending row's read-only properties from the row dictionary in Init. Every setter is
 * private, so nothing outside the class can change them afterwards.
 */
using System;
using System.Collections;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// The ending a scenario plays when its war field is won: the map it scrolls over, its music and the world it announces next.
	/// </summary>
	public class ScenarioEndingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioEndingMasterEntry() {}

		public ScenarioEndingMasterEntry(IDictionary dict) : base(dict) {}

		public uint WarFieldID { get; private set; }

		public uint WorldID { get; private set; }

		public string Description { get; private set; }

		public string BGMBankName { get; private set; }

		public string BGMEventName { get; private set; }

		public float ScrollSpeed { get; private set; }

		/// <summary>
		/// MapStartX and MapStartY pair with MapEndX and MapEndY as two points. ScrollSpeed sits
		/// alongside them as a plain float, and no values are derived from these here.
		/// </summary>
		public float MapStartX { get; private set; }

		public float MapStartY { get; private set; }

		public float MapEndX { get; private set; }

		public float MapEndY { get; private set; }

		/// <summary>
		/// MapAreaX, MapAreaY, MapAreaWidth and MapAreaHeight are read as a position plus a size,
		/// and no check keeps the width or height positive.
		/// </summary>
		public float MapAreaX { get; private set; }

		public float MapAreaY { get; private set; }

		public float MapAreaWidth { get; private set; }

		public float MapAreaHeight { get; private set; }

		public uint NoticeWorldID { get; private set; }

		/// <summary>
		/// NoticeColor is kept as a raw unsigned number with no decoding here.
		/// </summary>
		public uint NoticeColor { get; private set; }

		/// <summary>
		/// Every column is read on each call. A null float column becomes 0 through
		/// Convert.ToSingle, and a negative value in an unsigned ID or color column throws
		/// OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			WorldID = Convert.ToUInt32(dict["world_id"]);
			Description = Convert.ToString(dict["description"]);
			BGMBankName = Convert.ToString(dict["bgm_bank_name"]);
			BGMEventName = Convert.ToString(dict["bgm_event_name"]);
			ScrollSpeed = Convert.ToSingle(dict["scroll_speed"]);
			MapStartX = Convert.ToSingle(dict["map_start_x"]);
			MapStartY = Convert.ToSingle(dict["map_start_y"]);
			MapEndX = Convert.ToSingle(dict["map_end_x"]);
			MapEndY = Convert.ToSingle(dict["map_end_y"]);
			MapAreaX = Convert.ToSingle(dict["map_area_x"]);
			MapAreaY = Convert.ToSingle(dict["map_area_y"]);
			MapAreaWidth = Convert.ToSingle(dict["map_area_width"]);
			MapAreaHeight = Convert.ToSingle(dict["map_area_height"]);
			NoticeWorldID = Convert.ToUInt32(dict["notice_world_id"]);
			NoticeColor = Convert.ToUInt32(dict["notice_color"]);
		}
	}
}
