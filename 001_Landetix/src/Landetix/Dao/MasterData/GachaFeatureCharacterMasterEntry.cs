/*
 * One featured gacha character row: the character, its class, an image type and two flags, all
 * read by Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaFeatureCharacterMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaFeatureCharacterMasterEntry() {}

		public GachaFeatureCharacterMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public uint Class { get; private set; }

		public uint ImageTypeID { get; private set; }

		public bool IsDebut { get; private set; }

		public bool IsValidPeriod { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			// Class is unsigned like the IDs, so a negative value in the data throws
			// OverflowException instead of loading.
			Class = Convert.ToUInt32(dict["class"]);
			ImageTypeID = Convert.ToUInt32(dict["image_type_id"]);
			// Convert.ToBoolean accepts "true" and "false" strings or numbers, and any non-zero
			// number reads as true.
			IsDebut = Convert.ToBoolean(dict["is_debut"]);
			IsValidPeriod = Convert.ToBoolean(dict["is_valid_period"]);
		}
	}
}
