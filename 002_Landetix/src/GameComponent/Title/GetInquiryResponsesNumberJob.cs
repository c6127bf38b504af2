/*
 * Wraps the request for the number of inquiry responses as a resultful job. The inner function
 * starts the request in CallFunction and returns a new result at once. Later, the success or error
 * callback runs the caller's own callback first, then finalizes the base AsyncResult with the
 * outcome if one is set.
 */
using Landetix.GameComponent.Common;
using TeldaRel;
using TeldaRel.Sakasho;

namespace Landetix.GameComponent.Title
{
	public class GetInquiryResponsesNumberJob : TeldaRel.ResultfulJob<TeldaRel.Sakasho.SakashoAsyncResult>
	{
		public GetInquiryResponsesNumberJob(string searchQuery, string name = "GetInquiryResponseNumber", SakashoSystemCallback.OnSuccess ssc = null, SakashoSystemCallback.OnError sec = null)
		{
			base.Initialized(new Landetix.GameComponent.Title.GetInquiryResponsesNumberJob.GetInquiryResponsesNumberFunction(searchQuery, ssc, sec), name);
		}
		
		private class GetInquiryResponsesNumberFunction : TeldaRel.AsyncFunction<TeldaRel.Sakasho.SakashoAsyncResult>
		{
			protected SakashoSystemCallback.OnSuccess ssc;
			
			protected SakashoSystemCallback.OnError sec;
			
			public GetInquiryResponsesNumberFunction(string searchQuery, SakashoSystemCallback.OnSuccess ssc = null, SakashoSystemCallback.OnError sec = null)
			{
				this.SearchQuery = searchQuery;
				this.ssc = ssc;
				this.sec = sec;
			}
			
			public string SearchQuery { get; set; }
			
			protected override TeldaRel.Sakasho.SakashoAsyncResult CallFunction()
			{
				SakashoInquiry.GetInquiryResponsesNumber(this.SearchQuery, new SakashoSystemCallback.OnSuccess(this.SuccessCallback), new SakashoSystemCallback.OnError(this.ErrorCallback));
				// Returned at once, before either callback has run.
				return new TeldaRel.Sakasho.SakashoAsyncResult();
			}
			
			private void SuccessCallback(string jsonString)
			{
				if (this.ssc != null)
				{
					this.ssc(jsonString);
				}
				if (base.AsyncResult != null)
				{
					// Success is recorded with the JSON body, status 200 and an empty error code.
					base.AsyncResult.Finalized(true, jsonString, 200, string.Empty);
				}
			}
			
			private void ErrorCallback(SakashoError error)
			{
				if (this.sec != null)
				{
					this.sec(error);
				}
				if (base.AsyncResult != null)
				{
					// Failure carries the error's detail JSON, response code and error code.
					base.AsyncResult.Finalized(false, error.ErrorDetailJSON, error.ResponseCode, error.ErrorCode);
				}
			}
		}
	}
}
