/*
 * Buys the next carpenter product offered by the CityModel and marks the carpenter as employed on
 * that model. The purchase goes through HeapManager behind a half-second-delayed communicating
 * dialog, and the coroutine waits for the request to report success before closing it.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;

using Landetix;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Shop;
using Landetix.Model.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.TransactionObject;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.Shop {

/// <summary>
/// ショップの買い物デリゲートに対するトランザクション
/// </summary>
public class ShopPurchaseTakumi : ShopTransaction {
	protected override IEnumerator Transaction() {
		#region Found Product

		IShopProduct takumiProduct = null;

		CityModel cityModel = Landetix.Model.ModelFacade.Get<CityModel>();
		if ( cityModel != null ) {
			IShopProduct product = cityModel.GetNextCarpenterProduct();
			if ( product == null ) {
				Debug.LogWarning( "Can't get takumi product. Do nothing." );
				yield break;
			}

			takumiProduct = product;
		}

		// EmployCarpenter runs on the local model before the purchase request is issued.
		cityModel.EmployCarpenter();

		#endregion

		#region Show Comminicatin Dialog

		OpenCommicationDialog( 0.5f );

		#endregion

		#region Request Process

		// Runs only when the request succeeds: it reads the returned balances and sends the
		// purchase and item-use logs for the captured product.
		SakashoSystemCallback.OnSuccess OnSuccess = delegate( string json ) {
			SakashoPurchaseUtility.DeserializeBalances( json );

			PurchaseLog.SendOnEmployCarpenter( takumiProduct );
			UseItemLog.SendOnEmployCarpenter( takumiProduct );
		};
		// apon failed case, not do any failed process.
		SakashoSystemCallback.OnError OnFailed = null;

		ITransactionRequest request = HeapManager.UpdateDirtyDaoAndPurchase( ( int )takumiProduct.ProductID, 1, 100, OnSuccess, OnFailed );
		while ( !request.IsSuccess ) {
			yield return null;
		}

		#endregion

		#region Disable Comminicatin Dialog

		CloseCommicationDialog();

		#endregion

		yield break;
	}
}

}
