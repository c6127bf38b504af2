/*
 * Fetches master data for an event by name with a GET to /event/{id}/masters/{names}, names joined
 * by commas. The parsed response dictionary is kept unchanged in DeserializedDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruGetRmcMasterTransaction : BoumaruApiTransactionBase
	{
		public IDictionary DeserializedDict {get; private set;}
		
		public BoumaruGetRmcMasterTransaction (int eventID, string[] names, TransactionCallback callback = null) : base(callback)
		{
			if (names == null || names.Length == 0) {
				throw new System.Exception("the namespaces array is null or empty.");
			}

			// Names go into the path unescaped: event 4 with {"a", "b"} gives
			// "/event/4/masters/a,b".
			string namesString = string.Empty;
			foreach (string name in names) {
				namesString = namesString + name + ",";
			}
			// TrimEnd removes every trailing comma, including any that belong to the last name.
			namesString = namesString.TrimEnd (new char[] {','});

			
			string path = string.Format("/event/{0}/masters/{1}", eventID, namesString);
			this.BoumaruApiRquestJob = new BoumaruApiGetRequestJob(path);
		}
		
		protected override void ProcessDeserializedData (IDictionary dict)
		{
			this.DeserializedDict = dict;
		}
	}
}
