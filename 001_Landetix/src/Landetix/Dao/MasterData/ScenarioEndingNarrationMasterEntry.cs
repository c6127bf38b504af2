using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioEndingNarrationMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ScenarioEndingNarrationMasterEntry() {}

		public ScenarioEndingNarrationMasterEntry(IDictionary dict) : base(dict) {}

		public string BankName { get; private set; }

		public float EndTime { get; private set; }

		public string EventName { get; private set; }

		public float StartTime { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BankName = dict["bank_name"].ToString();
			EndTime = Convert.ToSingle(dict["end_time"]);
			EventName = dict["event_name"].ToString();
			StartTime = Convert.ToSingle(dict["start_time"]);
		}
	}
}
