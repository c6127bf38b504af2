/*
 * Maps one consumption item row: a name, a description and two integer values. Only value0 and
 * value2 are read, each through Convert.ToInt32, so a null becomes 0 and a value beyond the Int32
 * range throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ConsumptionItemMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ConsumptionItemMasterEntry() {}

		public ConsumptionItemMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public string Name { get; private set; }

		public int Value0 { get; private set; }

		public int Value2 { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			Value0 = Convert.ToInt32(dict["value0"]);
			Value2 = Convert.ToInt32(dict["value2"]);
		}
	}
}
