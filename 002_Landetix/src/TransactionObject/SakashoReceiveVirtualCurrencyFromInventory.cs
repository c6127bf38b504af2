/*
 * Asks the inventory service to receive virtual currency for the given ids, routing its replies
 * through base-class success and error callbacks. On success, balances from the response are
 * deserialized and the caller's success action runs. On a swallowed error, the caller's handler
 * gets the recorded error id.
 */
using TeldaRel.Transaction;
using System;
using System.Collections;
namespace Landetix.TransactionObject
{
	public class SakashoReceiveVirtualCurrencyFromInventory : SakashoTransactionObject
	{
		private int[] ids;

		private Action onSuccessCallBack = delegate
		{
		};

		private Action<SakashoErrorId> onSwallowCallBack = delegate
		{
		};

		public SakashoReceiveVirtualCurrencyFromInventory(int[] ids, Action onSuccessCallBack = null, Action<SakashoErrorId> onSwallowCallBack = null)
		{
			this.ids = ids;
			// Omitted callbacks arrive as null and overwrite the empty-delegate defaults, hence
			// the null checks below.
			this.onSuccessCallBack = onSuccessCallBack;
			this.onSwallowCallBack = onSwallowCallBack;
		}

		protected override void SendSakashoRequest()
		{
			SakashoInventory.ReceiveVirtualCurrencyFromInventory(ids, new SakashoSystemCallback.OnSuccess(base.SakashoSuccessCallback), new SakashoSystemCallback.OnError(base.SakashoErrorCallback));
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}
		}

		protected override void OnSwallow()
		{
			if (onSwallowCallBack != null)
			{
				// With no recorded error, the handler still runs and receives the default error
				// id.
				if (ErrorObj == null)
				{
					onSwallowCallBack(default(SakashoErrorId));
				}
				else
				{
					onSwallowCallBack(ErrorObj.ErrorId);
				}
			}
		}

		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.API_CODE_RECEIVE_VIRTUAL_CURRENCY_FROM_INVENTORY, error);
		}

		protected override void Deserialize(string json)
		{
			IDictionary response = ParseSakashoResponseCommon(json);
			SakashoPurchaseUtility.DeserializeBalances(response);
		}
	}
}
