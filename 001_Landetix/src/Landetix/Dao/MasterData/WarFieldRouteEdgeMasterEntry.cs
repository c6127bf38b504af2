/*
 * Holds one edge of a war field's route graph, linking node StartNodeID to EndNodeID, with an
 * optional control point for a curved edge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldRouteEdgeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldRouteEdgeMasterEntry() {}

		public WarFieldRouteEdgeMasterEntry(IDictionary dict) : base(dict) {}

		public WarFieldRouteEdgeMasterEntry.ControlPointData ControlPoint { get; private set; }

		public uint EndNodeID { get; private set; }

		public uint StartNodeID { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			EndNodeID = Convert.ToUInt32(dict["end_node_id"]);
			StartNodeID = Convert.ToUInt32(dict["start_node_id"]);
			// A straight edge has no control point; a curved one has {"x", "z"}.
			IDictionary controlPoint = dict["control_point"] as IDictionary;
			// ControlPoint stays null for a straight edge. x and z go through Convert.ToInt32, so
			// a fractional coordinate such as 2.5 rounds to the even 2, and negative coordinates
			// are allowed.
			ControlPoint = controlPoint == null ? null : new ControlPointData { X = Convert.ToInt32(controlPoint["x"]), Z = Convert.ToInt32(controlPoint["z"]) };
		}
	
		public class ControlPointData
		{
			public int X { get; set; }
			public int Z { get; set; }
		}
	}
}
