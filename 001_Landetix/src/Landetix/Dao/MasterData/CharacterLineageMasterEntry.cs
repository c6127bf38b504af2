/*
 * Maps one row that links a character to a lineage. Init reads id, character_id and lineage_id
 * with Convert.ToUInt32, which turns null into 0 and throws on negatives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterLineageMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterLineageMasterEntry() {}

		public CharacterLineageMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public uint LineageID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			LineageID = Convert.ToUInt32(dict["lineage_id"]);
		}
	}
}
