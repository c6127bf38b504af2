using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public RankingMasterEntry() {}

		public RankingMasterEntry(IDictionary dict) : base(dict) {}

		public string Key { get; private set; }

		public int Mode { get; private set; }

		public int EventID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			Key = Convert.ToString(dict["key"]);
			Mode = Convert.ToInt32(dict["mode"]);
		}
	}
}
