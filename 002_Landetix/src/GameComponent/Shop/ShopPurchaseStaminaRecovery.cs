/*
 * Buys the stamina recovery product as one shop transaction step. It takes the first
 * StaminaRecovery product from ShopModel and shows the communicating dialog after half a second.
 * It then sends the purchase through HeapManager together with any dirty data, and waits for the
 * request to report success before closing the dialog. Balances and logs are updated only inside
 * the success callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;

using Landetix;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Shop;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.TransactionObject;
using Landetix.HadoopLogs;

namespace Landetix.GameComponent.Shop {

/// <summary>
/// ショップの買い物デリゲートに対するトランザクション
/// </summary>
public class ShopPurchaseStaminaRecovery : ShopTransaction {
	/// <summary>
	/// get transaction from popup panel adapter of product stamina recoverry.
	/// </summary>
	protected override IEnumerator Transaction() {
		#region Found Product

		List<IShopProduct> products = ShopModel.GetProducts( ShopProductType.StaminaRecovery );
		// Both early exits happen before OpenCommicationDialog, so no touch guard or dialog is
		// left to release. The base class still runs PostTransaction and the completion events
		// after them.
		if ( products.Count <= 0 ) {
			Debug.LogWarning( "Can't get stamina recovery product list. Do nothing." );
			yield break;
		}

		ShopProductStaminaRecovery staminaRecoveryProduct = products[0] as ShopProductStaminaRecovery;
		if ( staminaRecoveryProduct == null ) {
			Debug.LogWarning( "the type of the product isn't stamina recovery product type. Do nothing." );
			yield break;
		}

		#endregion

		#region Show Comminicatin Dialog

		OpenCommicationDialog( 0.5f );

		#endregion

		#region Request Process

		SakashoSystemCallback.OnSuccess OnSuccess = delegate( string json ) {
			SakashoPurchaseUtility.DeserializeBalances( json );

			PurchaseLog.SendOnRecoverStamina( staminaRecoveryProduct );
			UseItemLog.SendOnRecoverStamina( staminaRecoveryProduct );
		};
		// apon failed case, not do any failed process.
		SakashoSystemCallback.OnError OnFailed = null;

		ITransactionRequest request = HeapManager.UpdateDirtyDaoAndPurchase( ( int )staminaRecoveryProduct.ProductID, 1, 100, OnSuccess, OnFailed );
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
