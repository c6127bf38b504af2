/*
 * Holds one node of a war field's route graph: the war field it belongs to and its grid cell as
 * Column and Row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldRouteNodeMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldRouteNodeMasterEntry() {}

		public WarFieldRouteNodeMasterEntry(IDictionary dict) : base(dict) {}

		public byte Column { get; private set; }

		public byte Row { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
			// Column and Row must lie in 0 to 255; Convert.ToByte throws on any value outside that
			// range.
			Column = Convert.ToByte(dict["column"]);
			Row = Convert.ToByte(dict["row"]);
		}
	}
}
