/*
 * Reads one special feature row, made of an id, a name and a type id, into read-only properties
 * that only Init sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class SpecialFeatureMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public SpecialFeatureMasterEntry() {}

		public SpecialFeatureMasterEntry(IDictionary dict) : base(dict) {}

		public string Name { get; private set; }

		public uint TypeID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Name = Convert.ToString(dict["name"]);
			// TypeID is unsigned, so a negative type_id throws OverflowException while Init runs.
			TypeID = Convert.ToUInt32(dict["type_id"]);
		}
	}
}
