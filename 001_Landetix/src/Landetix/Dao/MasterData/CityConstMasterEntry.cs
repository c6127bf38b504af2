/*
 * Maps one key/value constant row. Both Key and Value are read with Convert.ToString, so a numeric
 * value column arrives as text and must be parsed by whoever reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityConstMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CityConstMasterEntry() {}

		public CityConstMasterEntry(IDictionary dict) : base(dict) {}

		public string Key { get; private set; }

		public string Value { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Value = Convert.ToString(dict["value"]);
			Key = Convert.ToString(dict["key"]);
		}
	}
}
