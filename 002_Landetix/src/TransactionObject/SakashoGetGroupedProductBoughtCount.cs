/*
 * Sends the given group keys to SakashoPayment.GetGroupedProductBoughtCount and labels failures
 * with the product_group_get_group_products_bought_for_player API code. It takes no callbacks.
 * Storing the response is left to subclasses such as SakashoGetGroupedLotProductBoughtCount, which
 * overrides Deserialize.
 */
using UnityEngine;
using Json = System.Collections;

using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Gacha;

namespace Landetix.TransactionObject
{
    /// <summary>
    /// A class to send sakasho-request : リストキー指定で購入数をプレイヤーごとに取得
    /// </summary>
	public class SakashoGetGroupedProductBoughtCount : SakashoTransactionObject
	{
		/// <summary>
		/// Kept by reference and sent to the SDK as given at send time.
		/// </summary>
		int[] groupKeys;
		
		public SakashoGetGroupedProductBoughtCount(int[] groupKeys)
		{
			this.groupKeys = groupKeys;
        }

		protected override void SendSakashoRequest()
		{
			SakashoPayment.GetGroupedProductBoughtCount (groupKeys,
					new SakashoSystemCallback.OnSuccess (SakashoSuccessCallback),
					new SakashoSystemCallback.OnError (SakashoErrorCallback));
			return;
        }

        protected override void SetSakashoError(SakashoError error)
        {
            ErrorObj = new TransactionError(SakashoApiCode.product_group_get_group_products_bought_for_player, error);
            return;
        }
        
	}
}
