/*
 * Records one PvP battle log line: the opponent, the rating change, the result, a display flag and
 * the creation time. An entry is built by UserPvpBattleLogData.Insert with all of these given, or
 * loaded by Init from server data. Every property is read-only from outside once set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserPvpBattleLogDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserPvpBattleLogDataEntry() {}

		public UserPvpBattleLogDataEntry(IDictionary dict) : base(dict) {}

		public UserPvpBattleLogDataEntry(uint id, int opponentPlayerID, int? ratingDiff, int result, bool exceededDispMaximumRating, long createdAt)
		{
			ID = id;
			OpponentPlayerID = opponentPlayerID;
			RatingDiff = ratingDiff;
			Result = result;
			ExceededDispMaximumRating = exceededDispMaximumRating;
			CreatedAt = createdAt;
		}

		public long CreatedAt { get; private set; }

		public bool ExceededDispMaximumRating { get; private set; }

		public int OpponentPlayerID { get; private set; }

		/// <summary>
		/// Null means no rating change was recorded, which is not the same as a change of 0.
		/// </summary>
		public int? RatingDiff { get; private set; }

		public int Result { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CreatedAt = Convert.ToInt64(dict["created_at"]);
			ExceededDispMaximumRating = Convert.ToBoolean(dict["exceeded_disp_maximum_rating"]);
			OpponentPlayerID = Convert.ToInt32(dict["opponent_player_id"]);
			// The null check comes first because Convert.ToInt32 would turn null into 0 and lose
			// that difference.
			RatingDiff = dict["rating_diff"] == null ? (int?)null : Convert.ToInt32(dict["rating_diff"]);
			Result = Convert.ToInt32(dict["result"]);
		}
	}
}
