/*
 * Holds one quest condition: the quest it belongs to, a condition type code, a target ID and a
 * target value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class QuestConditionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public QuestConditionMasterEntry() {}

		public QuestConditionMasterEntry(IDictionary dict) : base(dict) {}

		public uint ConditionType { get; private set; }

		public uint TargetID { get; private set; }

		public uint TargetValue { get; private set; }

		public uint QuestID { get; private set; }

		/// <summary>
		/// All four fields are unsigned, so a negative number in any column makes Convert.ToUInt32
		/// throw OverflowException out of Init. A null column becomes 0.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			QuestID = Convert.ToUInt32(dict["quest_id"]);
			ConditionType = Convert.ToUInt32(dict["condition_type"]);
			TargetID = Convert.ToUInt32(dict["target_id"]);
			TargetValue = Convert.ToUInt32(dict["target_value"]);
		}
	}
}
