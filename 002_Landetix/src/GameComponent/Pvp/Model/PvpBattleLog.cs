/*
 * Holds one PvP result as an immutable record. It can be built from explicit values, a stored
 * player-data entry, or a message-queue entry.
 */
namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpBattleLog : IPvpBattleLog
	{
		public PvpBattleLog(int opponentPlayerID, int? ratingDiff, PvpBattleResultType resultType, bool exceededDispMaximumRating, long createdAt)
		{
			OpponentPlayerID = opponentPlayerID;
			RatingDiff = ratingDiff;
			Result = resultType;
			ExceededDispMaximumRating = exceededDispMaximumRating;
			CreatedAt = createdAt;
		}

		public PvpBattleLog(Landetix.Dao.PlayerData.UserPvpBattleLogDataEntry entry)
		{
			OpponentPlayerID = entry.OpponentPlayerID;
			RatingDiff = entry.RatingDiff;
			Result = (PvpBattleResultType)entry.Result;
			ExceededDispMaximumRating = entry.ExceededDispMaximumRating;
			CreatedAt = entry.CreatedAt;
		}

		public PvpBattleLog(Landetix.Dao.ImmutableDao.MessageQueueDaoEntry entry)
		{
			OpponentPlayerID = (int)entry.FromPlayerId;
			// "rd" and "edmr" are optional, defaulting to null and false, while "rs" is read
			// unconditionally. Values are parsed from their ToString text, e.g. {"rs": 2} gives
			// Result (PvpBattleResultType)2 with null RatingDiff.
			RatingDiff = entry.Message.Contains("rd") ? (int?)int.Parse(entry.Message["rd"].ToString()) : null;
			Result = (PvpBattleResultType)int.Parse(entry.Message["rs"].ToString());
			ExceededDispMaximumRating = entry.Message.Contains("edmr") ? bool.Parse(entry.Message["edmr"].ToString()) : false;
			CreatedAt = entry.CreatedAt;
		}

		public int OpponentPlayerID   { get; private set; }
		public int? RatingDiff        { get; private set; }
		public PvpBattleResultType Result { get; private set; }
		public bool ExceededDispMaximumRating { get; private set; }
		public long CreatedAt         { get; private set; }

		public override string ToString ()
		{
			return string.Format ("[PvpBattleLog: OpponentPlayerID={0}, RatingDiff={1}, Result={2}, ExceededDispMaximumRating={3}, CreatedAt={4}]", OpponentPlayerID, RatingDiff, Result, ExceededDispMaximumRating, CreatedAt);
		}
	}
}
