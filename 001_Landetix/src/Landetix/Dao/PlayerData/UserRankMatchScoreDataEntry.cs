/*
 * Records a player's score in one rank match event: point totals by day and by term, first battle
 * times by day, and the last win times. Each Get method gives 0 for a day or term that was never
 * set, and each Set method overwrites. Clone gives a copy whose maps can change independently of
 * this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserRankMatchScoreDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserRankMatchScoreDataEntry() {}

		public UserRankMatchScoreDataEntry(IDictionary dict) : base(dict) {}

		public int EventID { get; set; }

		public long LastBattleWinTime { get; set; }

		public long LastRoundWinTime { get; set; }

		public uint GetDayTotalPoint(int day)
		{
			uint point;
			// A day with no entry gives 0, the same as a recorded total of 0.
			return DayTotalPoints.TryGetValue(day, out point) ? point : 0;
		}

		public long GetFirstBattleTime(int day)
		{
			long time;
			return FirstBattleTimes.TryGetValue(day, out time) ? time : 0;
		}

		public uint GetTermTotalPoint(int termID)
		{
			uint point;
			return TermTotalPoints.TryGetValue(termID, out point) ? point : 0;
		}

		public void SetDayTotalPoint(int day, uint point)
		{
			DayTotalPoints[day] = point;
		}

		public void SetFirstBattleTime(int day, long time)
		{
			FirstBattleTimes[day] = time;
		}

		public void SetTermTotalPoint(int termID, uint point)
		{
			TermTotalPoints[termID] = point;
		}

		public UserRankMatchScoreDataEntry Clone()
		{
			// MemberwiseClone would share the three dictionaries, so each one is replaced below by
			// a new copy. Their values are numbers, so the copies are fully separate.
			UserRankMatchScoreDataEntry clone = (UserRankMatchScoreDataEntry)MemberwiseClone();
			clone.DayTotalPoints = new Dictionary<int, uint>(DayTotalPoints);
			clone.TermTotalPoints = new Dictionary<int, uint>(TermTotalPoints);
			clone.FirstBattleTimes = new Dictionary<int, long>(FirstBattleTimes);
			return clone;
		}

		public Dictionary<int, uint> DayTotalPoints { get; private set; } = new Dictionary<int, uint>();

		public Dictionary<int, uint> TermTotalPoints { get; private set; } = new Dictionary<int, uint>();

		public Dictionary<int, long> FirstBattleTimes { get; private set; } = new Dictionary<int, long>();

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			// A null value is swapped for an empty Hashtable, so Read always gets a dictionary
			// even when the server sends none.
			DayTotalPoints = Read<Dictionary<int, uint>>(dict["day_total_points"] ?? new Hashtable());
			TermTotalPoints = Read<Dictionary<int, uint>>(dict["term_total_points"] ?? new Hashtable());
			FirstBattleTimes = Read<Dictionary<int, long>>(dict["first_battle_times"] ?? new Hashtable());
			LastBattleWinTime = Convert.ToInt64(dict["last_battle_win_time"]);
			LastRoundWinTime = Convert.ToInt64(dict["last_round_win_time"]);
		}
	}
}
