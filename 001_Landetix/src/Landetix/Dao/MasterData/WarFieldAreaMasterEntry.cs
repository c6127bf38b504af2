/*
 * Reads one war field area row: the war field it belongs to, a route node id, numbers for area,
 * stage and weather type, and a title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldAreaMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldAreaMasterEntry() {}

		public WarFieldAreaMasterEntry(IDictionary dict) : base(dict) {}

		public uint AreaType { get; private set; }

		public uint RouteNodeID { get; private set; }

		public uint StageType { get; private set; }

		public string Title { get; private set; }

		public uint WeatherType { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// WarFieldID is the value FindAllByWarFieldID filters on. The type columns stay raw
			// uints with no enum mapping, and a negative value in any of them throws
			// OverflowException.
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			AreaType = Convert.ToUInt32(dict["area_type"]);
			RouteNodeID = Convert.ToUInt32(dict["route_node_id"]);
			StageType = Convert.ToUInt32(dict["stage_type"]);
			Title = Convert.ToString(dict["title"]);
			WeatherType = Convert.ToUInt32(dict["weather_type"]);
		}
	}
}
