using System.Collections;

using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	/// <summary>
	/// A transaction with the event server: SendBoumaruRequest sends it.
	/// </summary>
	public abstract class BoumaruTransactionObject : TeldaRel.Transaction.TransactionObject
	{
		/// <summary> Its request posts the session first when there is none (BoumaruApiRequestFunction). </summary>
		protected internal override bool SendsOthersFirst
		{
			get { return true; }
		}

		/// <summary>
		/// Reads a JSON text into a dictionary, off the main thread, in the MiniJSON plug-in's forms
		/// (Dictionary&lt;string, object&gt;, List&lt;object&gt;) that the event transactions read.
		/// </summary>
		public class AsyncJsonParser : IAsyncProcess
		{
			private readonly string json;

			public AsyncJsonParser(string json)
			{
				this.json = json;
			}

			public IDictionary ResudltDict { get; private set; }

			public void Process()
			{
				this.ResudltDict = global::MiniJSON.Json.Deserialize(this.json) as IDictionary;
			}
		}

		protected sealed override void SendRequest()
		{
			this.SendBoumaruRequest();
		}

		protected abstract void SendBoumaruRequest();
	}
}
