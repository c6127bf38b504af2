/*
 * One evolution row: the character it starts from, the character it becomes and the items it
 * needs, all built by Init from a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class EvolutionSetMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public EvolutionSetMasterEntry() {}

		public EvolutionSetMasterEntry(IDictionary dict) : base(dict) {}

		public uint FromCharacter { get; private set; }

		public IList<RequiredItem> RequiredItems { get; private set; }

		public uint ToCharacter { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FromCharacter = Convert.ToUInt32(dict["from_character"]);
			ToCharacter = Convert.ToUInt32(dict["to_character"]);
			// A null or non-list "required_items" value falls back to an empty array, so after
			// Init RequiredItems is a list, possibly empty, and never null.
			RequiredItems = new List<RequiredItem>();
			foreach (object item in (dict["required_items"] as IList) ?? new object[0])
			{
				// Each element must be a dictionary; any other element fails the cast and stops
				// Init.
				RequiredItems.Add(new RequiredItem((IDictionary)item));
			}
		}
	}
}
