/*
 * Maps one row that ties a character to a special feature within an event. Only EventID is read
 * with Convert.ToInt32, so it alone may be negative; the other three IDs are uint and throw
 * OverflowException on negatives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterSpecialFeatureMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterSpecialFeatureMasterEntry() {}

		public CharacterSpecialFeatureMasterEntry(IDictionary dict) : base(dict) {}

		public uint SpecialFeatureID { get; private set; }

		public int EventID { get; private set; }

		public uint CharacterID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			SpecialFeatureID = Convert.ToUInt32(dict["special_feature_id"]);
		}
	}
}
