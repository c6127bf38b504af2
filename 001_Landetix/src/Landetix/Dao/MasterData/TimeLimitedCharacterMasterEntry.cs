/*
 * Reads one time-limited character row: a character id and an IsValidPeriod flag. The flag is
 * stored from the row, not computed from any clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TimeLimitedCharacterMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public TimeLimitedCharacterMasterEntry() {}

		public TimeLimitedCharacterMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public bool IsValidPeriod { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			// A null is_valid_period converts to false.
			IsValidPeriod = Convert.ToBoolean(dict["is_valid_period"]);
		}
	}
}
