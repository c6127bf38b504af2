/*
 * Reads one capacity row: a name, a description, an unsigned maximum capacity and an unsigned
 * purchase count limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CapacityMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CapacityMasterEntry() {}

		public CapacityMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		/// <summary>
		/// Both limits are uint: a null value becomes 0, and a negative value throws an
		/// OverflowException in Init.
		/// </summary>
		public uint MaxCapacity { get; private set; }

		public string Name { get; private set; }

		public uint PurchaseCountLimit { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			MaxCapacity = Convert.ToUInt32(dict["max_capacity"]);
			Name = Convert.ToString(dict["name"]);
			PurchaseCountLimit = Convert.ToUInt32(dict["purchase_count_limit"]);
		}
	}
}
