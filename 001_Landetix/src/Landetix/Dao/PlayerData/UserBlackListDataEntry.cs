using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserBlackListDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserBlackListDataEntry() {}

		public UserBlackListDataEntry(IDictionary dict) : base(dict) {}

		public void ResetStatus(long updatedAt, int sendStatus)
		{
			UpdatedAt = updatedAt;
			SendStatus = sendStatus;
		}

		public long UpdatedAt { get; private set; }

		public int SendStatus { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			SendStatus = Convert.ToInt32(dict["send_status"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
		}
	}
}
