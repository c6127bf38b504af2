using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class SearchedPlayerDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public SearchedPlayerDaoEntry() {}

		public SearchedPlayerDaoEntry(IDictionary dict) : base(dict) {}

		public bool IsFriend { get; private set; }

		public int SearchedPlayerInfo { get; private set; }

		public long UpdatedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsFriend = Convert.ToBoolean(dict["is_friend"]);
			SearchedPlayerInfo = Convert.ToInt32(dict["searched_player_info"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
		}
	}
}
