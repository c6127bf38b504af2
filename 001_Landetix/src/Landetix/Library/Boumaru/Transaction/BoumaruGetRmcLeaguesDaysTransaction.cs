/*
 * Fetches league data for an event over several days with a GET to /event/{id}/leagues/{days},
 * days joined by commas. The parsed response dictionary is kept unchanged in DeserializedDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruGetRmcLeaguesDaysTransaction : BoumaruApiTransactionBase
	{
		public IDictionary DeserializedDict {get; private set;}
		
		public BoumaruGetRmcLeaguesDaysTransaction (int eventID, int[] days, TransactionCallback callback = null) : base(callback)
		{
			// Null or empty input throws instead of building a path without days.
			if (days == null || days.Length == 0) {
				throw new System.Exception("the days is null or empty array.");
			}

			// For example, event 4 with days [1, 2, 3] gives "/event/4/leagues/1,2,3".
			string daysString = string.Empty;
			foreach (int day in days) {
				daysString = daysString + day.ToString() + ",";
			}
			daysString = daysString.TrimEnd (new char[] {','});

			this.BoumaruApiRquestJob = new BoumaruApiGetRequestJob(string.Format("/event/{0}/leagues/{1}", eventID, daysString));
		}
		
		protected override void ProcessDeserializedData (IDictionary dict)
		{
			this.DeserializedDict = dict;
		}
	}
}
