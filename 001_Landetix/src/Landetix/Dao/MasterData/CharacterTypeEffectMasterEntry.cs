/*
 * Maps one effect row: a display Name, a BattleMessage, a TypeID and a ConditionID. ConditionID
 * goes through Convert.ToByte, so a condition_id outside 0 to 255 throws OverflowException while
 * the row loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterTypeEffectMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public CharacterTypeEffectMasterEntry() {}

		public CharacterTypeEffectMasterEntry(IDictionary dict) : base(dict) {}

		public string BattleMessage { get; private set; }

		public byte ConditionID { get; private set; }

		public uint TypeID { get; private set; }

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleMessage = Convert.ToString(dict["battle_message"]);
			ConditionID = Convert.ToByte(dict["condition_id"]);
			TypeID = Convert.ToUInt32(dict["type_id"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
