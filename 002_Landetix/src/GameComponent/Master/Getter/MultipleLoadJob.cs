using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao;
using Landetix.Model;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Master.Getter {
	/// <summary>
	/// Runs one page per pass and re-runs itself until the server reports no next page or a page fails.
	/// </summary>
	public abstract class MultipleLoadJob {
		protected int pageNo = 1;
		protected SerializeJob serializeJob;
		/// <summary>
		/// A page number of 0 from the server callback means there are no more pages.
		/// </summary>
		readonly int NoNextPage = 0;

		protected virtual void CreateJob () {
			
		}

		public System.Collections.IEnumerator Do() {
			CreateJob();
			if (serializeJob == null) {
				yield break;
			}
			JobManager.Run(serializeJob);
			
			while (!serializeJob.IsDone) {
				yield return null;
			}
			// The next page number comes from the deserialize callback, which a failed page never
			// runs; so a failed page (its transaction reports the error) ends the run here.
			if (serializeJob.IsSuccess && pageNo != NoNextPage) {
				yield return Singleton<JobManager>.Instance.StartCoroutine(Do());
			}
		}
	}
	
	/// <summary>
	/// method that calls sakasyo/get_products for multiple times as Pagination
	/// </summary>
	public class GetProducts : MultipleLoadJob {
		private CurrencyID currencyID;
		private TransactionCommunication transactionComm;
		
		public GetProducts(CurrencyID currencyID, TransactionCommunication transactionComm) {
			this.currencyID = currencyID;
			this.transactionComm = transactionComm;
		}
		
		protected override void CreateJob () {
			// A fresh SerializeJob is built per page because the finished one cannot be reused.
			serializeJob = null;
			serializeJob = new SerializeJob("GetProducts::" + currencyID);
			var transactionObj = new SakashoGetProducts();
			transactionObj.Currency = (int) currencyID;
			transactionObj.Page = pageNo;
			// The lambda parameter shadows the field; the server's next page number is written
			// back into this.pageNo.
			transactionObj.OnDeserializeCallBack = delegate(int pageNo) { this.pageNo = pageNo; };
			
			serializeJob.AddJob(new TransactionJob(transactionObj, "GetProducts::Do::" + currencyID, transactionComm), false);
		}
	}
	
	/// <summary>
	/// method that calls call sakasyo/get_lot_products for multiple times as Pagination
	/// </summary>
	public class GetNormalLotProducts : MultipleLoadJob {
		private CurrencyID currencyID;

		public GetNormalLotProducts(CurrencyID currencyID) {
			this.currencyID = currencyID;
		}
		
		protected override void CreateJob () {
			serializeJob = null;
			serializeJob = new SerializeJob("GetNormalLotProducts::" + currencyID);
			serializeJob.AddJob(new TransactionJob(new SakashoGetLotProducts(currencyID, 2, pageNo, delegate(int pageNo) { this.pageNo = pageNo; }), 
			                                       "GetNormalLotProducts::Do::" + currencyID), false);
		}
	}
	
	/// <summary>
	/// method that calls call sakasyo/get_lot_products for multiple times as Pagination
	/// </summary>
	public class GetBoxLotProducts : MultipleLoadJob {
		private CurrencyID currencyID;
		
		public GetBoxLotProducts(CurrencyID currencyID) {
			this.currencyID = currencyID;
		}
		
		protected override void CreateJob () {
			serializeJob = null;
			serializeJob = new SerializeJob("GetBoxLotProducts::" + currencyID);
			serializeJob.AddJob(new TransactionJob(new SakashoGetLotProducts(currencyID, 1, pageNo, delegate(int pageNo) { this.pageNo = pageNo; }), 
			                                       "GetBoxLotProducts::Do::" + currencyID), false);
		}
	}
}
