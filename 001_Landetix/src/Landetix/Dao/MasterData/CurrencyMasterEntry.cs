/*
 * Maps one currency row. MaxCount comes from Convert.ToUInt32, so a negative max_count throws
 * OverflowException and a null becomes 0. Name and Description fall back to empty strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CurrencyMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CurrencyMasterEntry() {}

		public CurrencyMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public uint MaxCount { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			MaxCount = Convert.ToUInt32(dict["max_count"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
