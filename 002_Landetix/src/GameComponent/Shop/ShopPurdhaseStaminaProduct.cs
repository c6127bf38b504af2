/*
 * Buys the stamina recovery product with a queued purchase transaction rather than a HeapManager
 * update. It requires the first StaminaRecovery product and buys it in that product's own
 * currency, waiting for success behind a delayed communicating dialog. If no error was recorded,
 * it then shows a purchase-complete OK dialog.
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

namespace Landetix.GameComponent.Shop {

/// <summary>
/// ショップの買い物デリゲートに対するトランザクション
/// </summary>
public class ShopPurdhaseStaminaProduct : ShopTransaction {
	/// <summary>
	/// get transaction from popup panel adapter of product stamina recoverry.
	/// </summary>
	protected override IEnumerator Transaction() {
		#region Found Product

		List<IShopProduct> products = ShopModel.GetProducts( ShopProductType.StaminaRecovery );
		// Unlike ShopPurchaseStaminaRecovery, a missing or mistyped product throws here instead of
		// ending quietly with a warning.
		if ( products.Count == 0 ) throw new System.Exception( "failed to find shop products for stamina recovery." );

		ShopProductStaminaRecovery staminaRecoveryProduct = products[0] as ShopProductStaminaRecovery;
		if ( staminaRecoveryProduct == null ) throw new System.Exception( "this transaction can't handle product type other than stamina recovery." );

		#endregion

		#region Show Comminicatin Dialog

		OpenCommicationDialog( 0.5f );

		#endregion

		#region Request Process

		SakashoTransactionObject purchaseTransaction = new SakashoPurchase( ( int )staminaRecoveryProduct.ProductID, 1, staminaRecoveryProduct.Currency );
		ITransactionRequest requestHandle = TransactionManager.EnqueueAndExec( purchaseTransaction );

		yield return null;

		while ( !requestHandle.IsSuccess ) {
			yield return null;
		}

		#endregion

		#region Disable Comminicatin Dialog and Open Purchase Complete Dialog

		CloseCommicationDialog();

		// The coroutine keeps waiting until the OK dialog closes. Through ShopTransaction,
		// IsFinish and the completion callbacks therefore fire only after the player dismisses it.
		if ( purchaseTransaction.ErrorObj == null ) {
			UIPanel parent = UIMisc.GetParentPanel( this.gameObject );
			AlertDialog successDialog = null;
			successDialog = AlertDialog.OpenOk( parent.gameObject.transform, string.Empty, "購入しました" );

			while ( successDialog.IsOpen ) {
				yield return null;
			}
		}

		#endregion
	}
}

}
