using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix.Dao.ImmutableDao;

namespace Landetix.Library.Boumaru.Transaction
{
	/// <summary>
	/// Sends the result of one event battle to the event server; the answer is the player's new
	/// rating with the opponent's, read as the rating GET reads it. The field names are chosen.
	/// </summary>
	public class BoumaruPostEventBattleRatingTransaction : BoumaruApiTransactionBase
	{
		public PvpRatingDaoEntry PvpRating {get; private set;}

		public BoumaruPostEventBattleRatingTransaction (int eventID, int ownerInternalRatingAtListing, int opponentInternalRating, uint opponentUserID, bool didUserWin, int consumedBattlePower, int battleCount, TransactionCallback callback = null) : base(callback)
		{
			this.PvpRating = null;
			IDictionary postDictionary = new Dictionary<string, string>() {
				{ "owner_internal_rating_at_listing", ownerInternalRatingAtListing.ToString() },
				{ "opponent_internal_rating", opponentInternalRating.ToString() },
				{ "opponent_user_id", opponentUserID.ToString() },
				{ "is_win", didUserWin ? "true" : "false" },
				{ "consumed_battle_power", consumedBattlePower.ToString() },
				{ "battle_count", battleCount.ToString() },
			};
			this.BoumaruApiRquestJob = new BoumaruApiPostRequestJob(string.Format("/event/{0}/battle/rating", eventID), postDictionary);
		}

		protected override void ProcessDeserializedData (IDictionary dict)
		{
			if(dict != null && dict.Count > 0)
			{
				PvpRatingDao dao = new PvpRatingDao(new List<IDictionary>() { dict });
				daoList.Add(dao);
				this.PvpRating = dao.GetFirstMatchedEntry<PvpRatingDaoEntry>(e => true);
			}
		}
	}
}
