using System.Collections;

using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	/// <summary>
	/// Enters the player in the rank match league of a day ("/event/4/leagues/2/players" for event 4,
	/// day 2); the answer is read as the leagues GET's is, its "LeagueMember" the player's league.
	/// </summary>
	public class BoumaruPostRmcLeaguesDayPlayers : BoumaruApiTransactionBase
	{
		public IDictionary DeserializedDict {get; private set;}

		public BoumaruPostRmcLeaguesDayPlayers (int eventID, int day, TransactionCallback callback = null) : base(callback)
		{
			this.BoumaruApiRquestJob = new BoumaruApiPostRequestJob(string.Format("/event/{0}/leagues/{1}/players", eventID, day), (IDictionary)null);
		}

		protected override void ProcessDeserializedData (IDictionary dict)
		{
			this.DeserializedDict = dict;
		}
	}
}
