/*
 * Fetches one page of the player's blacklist and hands both the list and the response's count to
 * BbsModel. Each fetched page goes through CacheBlacklistData on its own. The optional callbacks
 * run from OnSuccess and OnError.
 */
using System;
using System.Collections;
using Landetix.Model;
using Landetix.Model.Bbs;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `ブラックリストの一覧取得(全件)` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoPlayerBlacklistGetBlacklist : SakashoTransactionObject
	{
		private int page;
		private Action onSuccessCallBack = () => {};
		private Action onErrorCallBack = () => {};
		
		public SakashoPlayerBlacklistGetBlacklist
		(
			int page, 
			Action onSuccessCallBack = null,
			Action onErrorCallBack = null
		)
		{
			this.page = page;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			// Each page holds 30 players, the same page size used for lot products.
			SakashoPlayerBlacklist.GetBlacklist(page, 30, SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		
		//ステートを遷移したい場合のみ
		protected override void OnSuccess()
		{
			if(onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}
		}
		
		protected override void OnError()
		{
			if(onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.GET_BLACK_LIST_ERROR, error);
		}

		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		/// <param name="json">Json.</param>
		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			
			IList blacklist = dict["player_blacklist"] as IList;

			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			bbsModel.CacheBlacklistData(blacklist);
			// The count comes from the response's count field, not from the length of this page's
			// list.
			bbsModel.UpdateBlacklistCount(Int32.Parse(dict["count"].ToString()));
		}
	}
}
