/*
 * Holds one quest row: API key strings for Android and iOS, plus the opened and closed times that
 * FindAllValidQuests compares with the current time.
 */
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

		public long OpenedAt { get; private set; }

		public long ClosedAt { get; private set; }

		/// <summary>
		/// Both times are read as 64-bit values. A null closed_at becomes 0, and such a quest is
		/// never valid for a current time that is not negative.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			APIKeyAndroid = Convert.ToString(dict["api_key_android"]);
			APIKeyIOS = Convert.ToString(dict["api_key_ios"]);
		}
	}
}
