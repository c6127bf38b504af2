/*
 * Reads one league row: its day, its grade, its league id and the ids of the players in it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.ImmutableDao
{
	public class RmcLeagueMemberDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public RmcLeagueMemberDataEntry() {}

		public RmcLeagueMemberDataEntry(IDictionary dict) : base(dict) {}

		public uint Grade { get; private set; }

		public int LeagueID { get; private set; }

		public List<int> PlayerIDs { get; private set; }

		public int Day { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Day = Convert.ToInt32(dict["day"]);
			Grade = Convert.ToUInt32(dict["grade"]);
			LeagueID = Convert.ToInt32(dict["league_id"]);
			PlayerIDs = new List<int>();
			// A missing or non-list player_ids falls back to an empty array, so PlayerIDs is
			// always a list, possibly empty. Each element is converted on its own, so 12.0 becomes
			// 12.
			foreach (object playerID in (dict["player_ids"] as IList) ?? new object[0])
			{
				PlayerIDs.Add(Convert.ToInt32(playerID));
			}
		}
	}
}
