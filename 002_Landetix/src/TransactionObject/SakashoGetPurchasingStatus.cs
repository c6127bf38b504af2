/*
 * Asks the payment service whether an aborted purchase exists and which products can be recovered
 * from it. Deserialize reads the raw JSON into IsTransactionExist and ProductIds. The caller reads
 * these off this object, for example inside the optional success callback run by OnSuccess.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;
using System.Collections.Generic;
namespace Landetix.TransactionObject
{
	/// <summary>
	/// `未完了決済の確認` のトランザクションオブジェクト
	/// 
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoGetPurchasingStatus : SakashoTransactionObject
	{
		private bool isTransactionExist = false;
		public bool IsTransactionExist { get { return isTransactionExist; } }

		//取得した商品を取得
		private List<int> productIds = new List<int>();
		/// <summary>
		/// Deserialize appends to this list, and the getter returns the same list instance, so
		/// callers see what was added.
		/// </summary>
		public List<int> ProductIds { get { return productIds; } }

		private Action onSuccessCallBack = () => {};
		private Action onErrorCallBack = () => {};

		public SakashoGetPurchasingStatus(Action onSuccessCallBack = null, Action onErrorCallBack = null)
		{
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPayment.GetPurchasingStatus(SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.GET_PURCHASING_STSTUS_ERROR, error);
		}
		
		protected override void Deserialize(string json)
		{
			UnityEngine.Debug.Log("--------------- confirm purchasing status: " + json);

			/*
			 * サーバーから返ってくる形式
{
"aborted_transaction_exists":true, ＜未完了の決済が存在するならばtrue
"recoverable_products":　＜未完了の決済での商品
　　[{"product_id":"123","quantity":2}],
}
			 * */
			IDictionary json_dict = MiniJSON.Json.Deserialize(json) as IDictionary;

			// A JSON true read as a bool turns into "True" through ToString, and Boolean.Parse
			// accepts that in any letter case.
			isTransactionExist = Boolean.Parse(json_dict["aborted_transaction_exists"].ToString()) ? true : false;

			IList productList = json_dict["recoverable_products"] as IList;

			foreach (IDictionary product in productList)
			{
				// product_id arrives as a string such as "123" and is converted with Int32.Parse;
				// quantity is not read.
				string productId = product["product_id"].ToString();

				productIds.Add(Int32.Parse(productId));
			}
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}
		}
		
		protected override void OnError()
		{
			if (onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}
	}
}
