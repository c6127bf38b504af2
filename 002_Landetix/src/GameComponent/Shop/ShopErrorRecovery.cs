/*
 * Asks the server to recover interrupted purchases while a communication dialog is shown, and
 * waits for the request to succeed. If any inventories or balances came back, it shows an OK
 * dialog on the parent panel and waits until the player closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using Object = UnityEngine.Object;
using System;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Shop
{
	public class ShopErrorRecovery : ShopTransaction
	{
		protected override IEnumerator Transaction()
		{
			OpenCommicationDialog(1f);

			SakashoPurchaseRecovery recoveryTransaction = new SakashoPurchaseRecovery();
			
			ITransactionRequest request = TransactionManager.EnqueueAndExec(recoveryTransaction);			

			yield return null;
			
			while (!request.IsSuccess)
			{
				yield return null;
			}
			
			CloseCommicationDialog();
			
			// Either list being non-empty is enough to tell the player that something was
			// recovered.
			if (recoveryTransaction.RecoveredInventories.Count > 0 ||
			    recoveryTransaction.RecoveredBalances.Count > 0)
			{
				var parentPanel = UIMisc.GetParentPanel(this.gameObject);

				AlertDialog dlg = AlertDialog.OpenOk(
					parentPanel.transform,
					Text.Get("shop.purchase_recovery_title"),
					Text.Get("shop.purchase_recovery")
				);

				while (dlg.IsOpen)
				{
					yield return null;
				}
			}
		}
	}
}
