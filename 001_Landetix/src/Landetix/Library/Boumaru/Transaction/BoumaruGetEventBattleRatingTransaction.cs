/*
 * Fetches the battle rating for an event with a parameterless GET to /event/{id}/battle/rating. A
 * non-empty response is wrapped in a PvpRatingDao and added to daoList, and its first entry
 * becomes PvpRating; otherwise PvpRating stays null.
 */
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix.Dao.ImmutableDao;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruGetEventBattleRatingTransaction : BoumaruApiTransactionBase
	{
		public PvpRatingDaoEntry PvpRating {get; private set;}
		
		public BoumaruGetEventBattleRatingTransaction (int eventID, TransactionCallback callback = null) : base(callback)
		{
			this.PvpRating = null;
			this.BoumaruApiRquestJob = new BoumaruApiGetRequestJob(string.Format("/event/{0}/battle/rating", eventID));
		}
		
		protected override void ProcessDeserializedData (IDictionary dict)
		{
			if(dict != null && dict.Count > 0)
			{
				List<IDictionary> dictList = new List<IDictionary>();
				dictList.Add(dict);
				PvpRatingDao dao = new PvpRatingDao(dictList);
				daoList.Add(dao);
				
				// The always-true predicate picks the DAO's first entry.
				this.PvpRating = dao.GetFirstMatchedEntry<PvpRatingDaoEntry>( (PvpRatingDaoEntry e)=> {return true;} );
			}
		}
	}
}
