using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class UserAchievementPrizeDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserAchievementPrizeDaoEntry() {}

		public UserAchievementPrizeDaoEntry(IDictionary dict) : base(dict) {}

		public bool IsReceived { get; private set; }

		public int Items { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsReceived = Convert.ToBoolean(dict["is_received"]);
			Items = Convert.ToInt32(dict["items"]);
		}
	}
}
