/*
 * Buys the complete-construction shop product with gems as a coroutine transaction. It takes the
 * first product of that type from ShopModel, clears the city model's unpurchased-gem count, then
 * sends one combined DAO-update-and-purchase request that charges GemCount gems. The success
 * callback refreshes balances from the response JSON and sends purchase and item-use logs. The
 * coroutine ends only once the request reports success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using Landetix.HadoopLogs;
using SakashoSystemCallback = global::SakashoSystemCallback;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Shop
{
	public class ShopCompleteConstruction : ShopTransaction
	{
		/// <summary>
		/// Gem amount charged for the purchase; set it before the transaction runs, because it is
		/// read when the request is built.
		/// </summary>
		private uint gemCount;
		
		public uint GemCount
		{
			get
			{
				return this.gemCount;
			}
			
			set
			{
				this.gemCount = value;
			}
		}
		
		protected override IEnumerator Transaction()
		{
			List<IShopProduct> products = ShopModel.GetProducts(ShopProductType.CompleteConstruction);
			
			// An empty list, or a first product of another type, ends the coroutine with a warning
			// and sends no request.
			if (products.Count <= 0)
			{
				Debug.LogWarning("Can't get complete construction product list. Do nothing.");
				yield break;
			}
			
			ShopProductCompleteConstruction completeConstructionProduct = products[0] as ShopProductCompleteConstruction;
			
			if (completeConstructionProduct == null)
			{
				Debug.LogWarning("the type of the product isn't complete construction product type. Do nothing.");
				yield break;
			}
			
			var cityModel = ModelFacade.Get<CityModel>();
			cityModel.SetUnpurchasedGemForCompleteConstruction(0);

			ITransactionRequest request = HeapManager.UpdateDirtyDaoAndPurchase((int)completeConstructionProduct.ProductID,
				                                                               (int)this.gemCount,
				                                                               (int)CurrencyID.Gem,
				                                                               (string json) =>
			{
				SakashoPurchaseUtility.DeserializeBalances(json);
							
				PurchaseLog.SendOnCompleteConstruction(completeConstructionProduct);
				UseItemLog.SendOnCompleteConstruction(completeConstructionProduct);
			},
				                                                               null);
			                                                       
			                         
			while (!request.IsSuccess)
			{
				yield return null;
			}
		}
	}
}
