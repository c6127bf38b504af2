/*
 * Refreshes the shop lineup behind a half-second-delayed communicating dialog. It fetches products
 * for currencies 2, 100 and 101, and each request must succeed before the next one is queued. It
 * then closes the dialog and has ShopModel rebuild its product list.
 */
using UnityEngine;
using System.Collections;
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
public class ShopUpdateProductLineup : ShopTransaction {
	protected override IEnumerator Transaction() {
		#region Show Comminicatin Dialog

		OpenCommicationDialog( 0.5f );

		#endregion

		#region Request Process

		{
			var transaction = new SakashoGetProducts() {
				Currency = 2
			};
			var request = TransactionManager.EnqueueAndExec( transaction as TeldaRel.Transaction.TransactionObject );

			while ( !request.IsSuccess ) {
				yield return null;
			}
		}

		{
			var transaction = new SakashoGetProducts() {
				Currency = 100
			};
			var request = TransactionManager.EnqueueAndExec( transaction as TeldaRel.Transaction.TransactionObject );

			while ( !request.IsSuccess ) {
				yield return null;
			}
		}

		{
			var transaction = new SakashoGetProducts() {
				Currency = 101
			};
			var request = TransactionManager.EnqueueAndExec( transaction as TeldaRel.Transaction.TransactionObject );

			while ( !request.IsSuccess ) {
				yield return null;
			}
		}

		#endregion

		#region Disable Comminicatin Dialog

		CloseCommicationDialog();

		#endregion

		// Runs only after all three fetches have succeeded and after the dialog and touch guard
		// have been released.
		ShopModel.UpdateProductList();
	}
}

}
