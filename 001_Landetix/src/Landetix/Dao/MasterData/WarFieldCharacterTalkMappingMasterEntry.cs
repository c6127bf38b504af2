/*
 * Reads one row linking a CharacterID to a TalkID, together with a TargetSide value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCharacterTalkMappingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldCharacterTalkMappingMasterEntry() {}

		public WarFieldCharacterTalkMappingMasterEntry(IDictionary dict) : base(dict) {}

		public uint CharacterID { get; private set; }

		public uint TalkID { get; private set; }

		public uint TargetSide { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			TalkID = Convert.ToUInt32(dict["talk_id"]);
			// target_side is read as uint, the same type as Side in WarFieldEnemyUnitMasterEntry,
			// so a negative value throws OverflowException.
			TargetSide = Convert.ToUInt32(dict["target_side"]);
		}
	}
}
