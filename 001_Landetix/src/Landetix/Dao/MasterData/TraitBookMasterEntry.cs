/*
 * Reads one trait book row, which links a book to a trait through TraitID and carries its
 * category, rarity, name and description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TraitBookMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TraitBookMasterEntry() {}

		public TraitBookMasterEntry(IDictionary dict) : base(dict) {}

		public uint CategoryID { get; private set; }

		public string Description { get; private set; }

		public string Name { get; private set; }

		public uint Rarity { get; private set; }

		public uint TraitID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CategoryID = Convert.ToUInt32(dict["category_id"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			// Rarity and the ids are unsigned, so a negative value in any of them throws
			// OverflowException during Init and the row does not load.
			Rarity = Convert.ToUInt32(dict["rarity"]);
			TraitID = Convert.ToUInt32(dict["trait_id"]);
		}
	}
}
