/*
 * One evolution material row with its text, rarity and sale price, which Init copies from
 * dictionary keys of the same names in snake_case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EvolutionMaterialMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public EvolutionMaterialMasterEntry() {}

		public EvolutionMaterialMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public string Name { get; private set; }

		public uint Rarity { get; private set; }

		public int SalesPrice { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			// SalesPrice is a signed int while Rarity is unsigned, so a negative "rarity" throws
			// but a negative "sales_price" loads.
			SalesPrice = Convert.ToInt32(dict["sales_price"]);
		}
	}
}
