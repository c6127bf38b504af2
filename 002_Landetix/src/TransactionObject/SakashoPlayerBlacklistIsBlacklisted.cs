/*
 * Checks with the server whether one player is blacklisted. Deserialize passes the answer to an
 * optional callback, separate from the success and error callbacks that run in OnSuccess and
 * OnError.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// `ブラックリストの登録チェック` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoPlayerBlacklistIsBlacklisted : SakashoTransactionObject
	{
		private int playerID;
		private System.Action onSuccessCallBack = () => {};
		private System.Action onErrorCallBack = () => {};
		/// <summary>
		/// Receives the blacklisted flag; the other two callbacks take no result.
		/// </summary>
		private System.Action<bool> onDeserializeCallBack = (isBlacklisted) => {};
		
		public SakashoPlayerBlacklistIsBlacklisted
		(
			int playerID,
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null,
			System.Action<bool> onDeserializeCallBack = null
		)
		{
			this.playerID = playerID;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
			// A null argument replaces the empty default lambdas, so each call site checks for
			// null.
			this.onDeserializeCallBack = onDeserializeCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoPlayerBlacklist.IsBlacklisted(playerID, SakashoSuccessCallback, SakashoErrorCallback);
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
			ErrorObj = new TransactionError(SakashoApiCode.CHECK_BLACK_LIST_ERROR, error);
		}
		
		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			
			if(onDeserializeCallBack != null)
			{
				// The flag is parsed from its string form, so a JSON true becomes "True" and
				// parses to true; nothing is stored on the object.
				onDeserializeCallBack(Boolean.Parse(dict["blacklisted"].ToString()));
			}
		}
	}
}
