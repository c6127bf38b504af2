/*
 * Buys entry to the challenge war field with gems as a coroutine transaction. It takes the first
 * product of that type from ShopModel, opens the communication dialog and sends one combined
 * DAO-update-and-purchase request for a quantity of one. It closes the dialog once the request
 * reports success. The success callback refreshes balances from the response JSON and sends
 * purchase and item-use logs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SakashoSystemCallback = global::SakashoSystemCallback;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using Landetix.HadoopLogs;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Shop
{
	public class ShopPurchaseEnterChallengeWarField : ShopTransaction
	{
		protected override IEnumerator Transaction()
		{
			List<IShopProduct> products = ShopModel.GetProducts(ShopProductType.EnterChallengeWarField);
			
			// With no product, or a first product of another type, the coroutine ends with a
			// warning before any dialog opens, so there is nothing to close.
			if (products.Count <= 0)
			{
				Debug.LogWarning("Can't get enter challenge war field product list. Do nothing.");
				yield break;
			}
			
			ShopProductEnterChallengeWarField enterChallengeWarFieldProduct = products[0] as ShopProductEnterChallengeWarField;

			if (enterChallengeWarFieldProduct == null)
			{
				Debug.LogWarning("the type of the product isn't enter challenge war field product type. Do nothing.");
				yield break;
			}
			
			OpenCommicationDialog(0.5f);

			ITransactionRequest request = HeapManager.UpdateDirtyDaoAndPurchase((int)enterChallengeWarFieldProduct.ProductID,
			                                     1,
			                                     (int)CurrencyID.Gem,
			                                     (string json) =>
			{
				SakashoPurchaseUtility.DeserializeBalances(json);
		
				PurchaseLog.SendOnEnterChallengeWarField(enterChallengeWarFieldProduct);
				UseItemLog.SendOnEnterChallengeWarField(enterChallengeWarFieldProduct);
			},
			                                     null);

			while (!request.IsSuccess)
			{
				yield return null;
			}

			CloseCommicationDialog();
		}
	}
}
