using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class QuestMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public QuestMasterEntry() {}

		public QuestMasterEntry(IDictionary dict) : base(dict) {}

		public string APIKeyAndroid { get; private set; }

		public string APIKeyIOS { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			APIKeyAndroid = dict["api_key_android"].ToString();
			APIKeyIOS = dict["api_key_ios"].ToString();
		}
	}
}
