/*
 * Base for server API transactions. A subclass constructor stores a request job in
 * BoumaruApiRquestJob, and SendBoumaruRequest runs it inside a job. After the request, Status
 * moves from WAITING to DESERIALIZE and then to SUCCESS or ERROR. On success the JSON result is
 * parsed on a thread pool and handed to the subclass's ProcessDeserializedData, then response
 * headers go to ProcessResponseHeader. On failure the job's TransactionError becomes ErrorObj.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Landetix.Dao;

using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.Library.Boumaru.Transaction
{
	public abstract class BoumaruApiTransactionBase : BoumaruTransactionObject
	{
		private BoumaruApiTransactionBase () {}
		
		public BoumaruApiTransactionBase (TransactionCallback callback = null)
		{
			aas = callback;
		}

		protected BoumaruApiRequestJob BoumaruApiRquestJob {get; set;}
		/// <summary>
		/// Null until a subclass has assigned the request job.
		/// </summary>
		public BoumaruApiAsyncResult ApiAsyncResult {
			get {
				return BoumaruApiRquestJob != null ? BoumaruApiRquestJob.AsyncResult : null;
			}
		}
		
		protected override void SendBoumaruRequest()
		{
			TeldaRel.JobManager.Run(new TeldaRel.Job(SendRequestInternal(), "BoumaruApiTransaction SendRequest"));
		}
		
		private IEnumerator SendRequestInternal()
		{
			BoumaruApiRequestJob job = BoumaruApiRquestJob;
			yield return JobManager.Run(job);
			
			// If Status left WAITING while the request ran, nothing is deserialized and no outcome
			// is recorded.
			if(this.Status != TransactionStatus.WAITING) 
			{
				UnityEngine.Debug.LogWarning("Trying to call BoumaruCallback at Invalid status : " + this.Status);
				yield break;
			}
			this.Status = TransactionStatus.DESERIALIZE;
			
			if(job.IsSuccess)
			{
				// Deserialization completes before headers are processed, and SUCCESS is set only
				// after both.
				yield return JobManager.Run(new TeldaRel.Job(DeserializeInternal( job.AsyncResult.ResultData ), "BoumaruApiTransaction DeserializeInternal"));
				if(job.AsyncResult.ResponseHeader != null) {
					this.ProcessResponseHeader(job.AsyncResult.ResponseHeader);
				}
				this.Status = TransactionStatus.SUCCESS;
			}
			else
			{
				this.ErrorObj = job.AsyncResult.TransactionError;
				this.Status = TransactionStatus.ERROR;
			}
		}
		
		
		/// <summary>
		/// Parsing runs on the thread pool and is polled once per frame; ProcessDeserializedData
		/// then runs back in the coroutine.
		/// </summary>
		protected virtual IEnumerator DeserializeInternal(string json)
		{
			BoumaruTransactionObject.AsyncJsonParser jsonParser = new BoumaruTransactionObject.AsyncJsonParser(json);
			AsyncThreadPoolProcessor processor = new AsyncThreadPoolProcessor(jsonParser);
			processor.Run ();
			while (processor.IsDone == false) 
			{
				yield return null;
			}
			var dict = jsonParser.ResudltDict;
			
			UnityEngine.Debug.Log ("BoumaruApiTransactionBase.DeserializeInternal json: " + json);
			ProcessDeserializedData(dict);
			
			yield return null;
		}
		
		protected abstract void ProcessDeserializedData(IDictionary dict);
		
		/// <summary>
		/// An empty hook: subclasses override it to read response headers, and it is called only on
		/// success with non-null headers.
		/// </summary>
		protected virtual void ProcessResponseHeader(Dictionary<string, string> responseHeader)
		{	
		}
	}
}
