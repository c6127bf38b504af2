/*
 * Holds one battle-log row for display: the result, the opponent's identity and main character,
 * the grade, an optional rating change and the time created. All values are set once in the
 * constructor, and ToString lists them for logging.
 */
using Landetix.Model.Character;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpListBattleLog : IPvpListBattleLog
	{
		/// <summary>
		/// ratingDiff may be null, and the value is kept as-is, with no default substituted.
		/// </summary>
		public PvpListBattleLog (PvpBattleResultType resultType, int opponentPlayerID, string opponentPlayerName, UserCharacterModel mainCharacter, string grade, int? ratingDiff, bool exceededDispMaximumRating, long createdAt)
		{
			this.ResultType = resultType;
			this.OpponentPlayerID = opponentPlayerID; 
			this.OpponentPlayerName = opponentPlayerName;
			this.MainCharacter = mainCharacter;
			this.Grade = grade;
			this.RatingDiff = ratingDiff;
			this.ExceededDispMaximumRating = exceededDispMaximumRating;
			this.CreatedAt = createdAt;
		}

		#region IPvpListBattleLog implementation

		public PvpBattleResultType ResultType
		{
			get;
			private set;
		}

		public int OpponentPlayerID
		{
			get;
			private set;
		}

		public string OpponentPlayerName
		{
			get;
			private set;
		}

		public UserCharacterModel MainCharacter
		{
			get;
			private set;
		}

		public string Grade
		{
			get;
			private set;
		}

		public int? RatingDiff
		{
			get;
			private set;
		}

		public bool ExceededDispMaximumRating
		{
			get;
			private set;
		}

		/// <summary>
		/// Stored exactly as passed; this class does no time conversion.
		/// </summary>
		public long CreatedAt
		{
			get;
			private set;
		}
		
		#endregion
		
		/// <summary>
		/// Every property is included in order, and a null RatingDiff is formatted as an empty
		/// string.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[PvpListBattleLog: ResultType={0}, OpponentPlayerID={1}, OpponentPlayerName={2}, MainCharacter={3}, Grade={4}, RatingDiff={5}, ExceededDispMaximumRating={6}, CreatedAt={7}]", ResultType, OpponentPlayerID, OpponentPlayerName, MainCharacter, Grade, RatingDiff, ExceededDispMaximumRating, CreatedAt);
		}
	}
}
