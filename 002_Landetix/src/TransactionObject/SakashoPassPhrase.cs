/*
 * Requests a passphrase and its expiry time and hands both to the caller's
 * SakashoPassPhraseCallback. Deserialize stores passphrase and expired_at in fields that OnSuccess
 * then passes on, so the callback relies on Deserialize having run first.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// パスフレーズ発行時で使うデリゲート
	/// </summary>
	public delegate void SakashoPassPhraseCallback(string code, long expireAt);


	/// <summary>
	/// `パスフレーズ` のトランザクションオブジェクト
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// </summary>
	public class SakashoPassPhrase : SakashoTransactionObject
	{
		private SakashoPassPhraseCallback successCallback;
		private string code;
		private int expireAt;
		public SakashoPassPhrase(SakashoPassPhraseCallback successCallback)
		{
			this.successCallback = successCallback;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPassphrase.GetPassphrase(SakashoSuccessCallback, SakashoErrorCallback);
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			UnityEngine.Debug.LogError(error.ErrorCode);
			ErrorObj = new TransactionError(SakashoApiCode.FAILED_TO_GET_PASSPHRASE, error);
		}

		//ステートを遷移したい場合のみ
		protected override void OnSuccess()
		{
			// With no callback given, the fetched passphrase is not passed anywhere.
			if(successCallback != null)
			{
				successCallback(code,expireAt);
			}
		}


		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		/// <param name="json">Json.</param>
		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			code = dict["passphrase"].ToString();
			// expired_at is parsed as a 32-bit int and widened to the callback's long; Int32.Parse
			// throws on a value outside the int range.
			expireAt = Int32.Parse(dict["expired_at"].ToString());


			UnityEngine.Debug.Log(string.Format("expire at:{0}", expireAt));

		}

	}
}
