/*
 * Reads one character dictionary row: an unsigned character ID and dictionary number, a
 * collaboration flag, and an opening time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterDictionaryMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterDictionaryMasterEntry() {}

		public CharacterDictionaryMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public uint DictNo { get; private set; }

		public bool IsCollaboration { get; private set; }

		/// <summary>
		/// Read as uint, unlike the long times in the other masters here, so a value above
		/// uint.MaxValue or below 0 throws an OverflowException.
		/// </summary>
		public uint OpenedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			DictNo = Convert.ToUInt32(dict["dict_no"]);
			IsCollaboration = Convert.ToBoolean(dict["is_collaboration"]);
			OpenedAt = Convert.ToUInt32(dict["opened_at"]);
		}
	}
}
