/*
 * Reads one war field BGM row: a war field id, a bank name, a sound event name, and optional
 * StartAt and EndAt values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldBGMMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldBGMMasterEntry() {}

		public WarFieldBGMMasterEntry(IDictionary dict) : base(dict) {}

		public string BankName { get; private set; }

		public uint? EndAt { get; private set; }

		public string SoundEventName { get; private set; }

		public uint? StartAt { get; private set; }

		public uint WarFieldID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// Null is checked first, so an absent bound stays null rather than 0. For example,
			// start_at null and end_at 300 give StartAt null and EndAt 300. Nothing here checks
			// that StartAt comes before EndAt.
			StartAt = dict["start_at"] == null ? (uint?)null : Convert.ToUInt32(dict["start_at"]);
			EndAt = dict["end_at"] == null ? (uint?)null : Convert.ToUInt32(dict["end_at"]);
			BankName = Convert.ToString(dict["bank_name"]);
			SoundEventName = Convert.ToString(dict["sound_event_name"]);
			WarFieldID = Convert.ToUInt32(dict["war_field_id"]);
		}
	}
}
