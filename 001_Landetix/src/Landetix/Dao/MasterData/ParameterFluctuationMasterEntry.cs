/*
 * Holds one row made of a type ID, a signed operator type and a float value, all read by Init from
 * a raw dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ParameterFluctuationMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ParameterFluctuationMasterEntry() {}

		public ParameterFluctuationMasterEntry(IDictionary dict) : base(dict) {}

		public int OperatorType { get; private set; }

		public uint TypeID { get; private set; }

		public float Value { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			OperatorType = Convert.ToInt32(dict["operator_type"]);
			TypeID = Convert.ToUInt32(dict["type_id"]);
			// Convert.ToSingle narrows a double from the data to float, so a value such as 0.1 is
			// stored only approximately.
			Value = Convert.ToSingle(dict["value"]);
		}
	}
}
