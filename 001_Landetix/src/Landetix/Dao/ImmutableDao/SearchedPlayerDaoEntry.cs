/*
 * Turns one player-search result into a friend flag, an update time and a SearchedPlayerInfomation
 * built from the saved user data.
 */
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

		public Model.Friend.SearchedPlayerInfomation SearchedPlayerInfo { get; private set; }

		public long UpdatedAt { get; private set; }

		/// <summary> A player the search found: player_id, updated_at and the saved UserData in player_data, as IDSearchedPlayerDao reads them. </summary>
		public override void Init(IDictionary dict)
		{
			// The row's identity comes from player_id; no id key is read.
			ID = Convert.ToUInt32(dict["player_id"]);
			IsFriend = Convert.ToBoolean(dict["is_friend"]);
			UpdatedAt = Convert.ToInt64(dict["updated_at"]);
			IDictionary playerData = dict["player_data"] as IDictionary;
			// A missing player_data, one that is not a dictionary, or a null UserData all take the
			// CreateDummy branch instead of CreateByDict.
			SearchedPlayerInfo = playerData == null || playerData["UserData"] == null
				? Model.Friend.SearchedPlayerInfomation.CreateDummy() : Model.Friend.SearchedPlayerInfomation.CreateByDict(playerData["UserData"]);
		}
	}
}
