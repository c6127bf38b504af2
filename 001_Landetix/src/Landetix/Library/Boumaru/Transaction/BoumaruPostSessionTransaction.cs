using System.Collections;
using System.Collections.Generic;

using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	/// <summary>
	/// Opens a session on the event server with the player's game server token; the answer is the
	/// session, sent back as cookies with every later call.
	/// </summary>
	public class BoumaruPostSessionTransaction : BoumaruApiTransactionBase
	{
		public IDictionary SessionDictionary { get; private set; }

		public BoumaruPostSessionTransaction(string token, TransactionCallback callback = null) : base(callback)
		{
			IDictionary postDictionary = new Dictionary<string, string>() { { "token", token } };
			BoumaruApiPostRequestJob job = new BoumaruApiPostRequestJob("/sessions", postDictionary);
			// Opening the session must not itself wait for a session.
			job.PostSessionIfUnauthorized = false;
			this.BoumaruApiRquestJob = job;
		}

		protected override void ProcessDeserializedData(IDictionary dict)
		{
			this.SessionDictionary = dict;
		}
	}
}
