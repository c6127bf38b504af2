using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class BattleAIActionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public BattleAIActionMasterEntry() {}

		public BattleAIActionMasterEntry(IDictionary dict) : base(dict) {}

		public uint ActionGroup { get; private set; }

		public uint ActionID { get; private set; }

		public uint ActionOrder { get; private set; }

		public uint BattleAIID { get; private set; }

		public bool CanStartWith { get; private set; }

		public uint MaxLifeRatio { get; private set; }

		public uint MaxLivingChara { get; private set; }

		public uint MinTurn { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ActionGroup = Convert.ToUInt32(dict["action_group"]);
			ActionID = Convert.ToUInt32(dict["action_id"]);
			ActionOrder = Convert.ToUInt32(dict["action_order"]);
			BattleAIID = Convert.ToUInt32(dict["battle_aiid"]);
			// The substitute normal attack (BattleAIActionBuilder) writes it as the text "1".
			CanStartWith = dict["can_start_with"] is string text ? text != "0" : Convert.ToBoolean(dict["can_start_with"]);
			MaxLifeRatio = Convert.ToUInt32(dict["max_life_ratio"]);
			MaxLivingChara = Convert.ToUInt32(dict["max_living_chara"]);
			MinTurn = Convert.ToUInt32(dict["min_turn"]);
		}
	}
}
