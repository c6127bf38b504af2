/*
 * Draws a normal lot for a product and quantity, then applies the result locally. The drawn items
 * are cached in GachaModel, and items already granted in the response are handed to
 * SakashoPurchaseUtility. When the lot was paid with gacha tickets or time-limited tickets, the
 * matching ticket inventory is reduced by the product price. On success it runs the caller's
 * callback, sends a gacha log and then calls HeapManager.UpdateDirtyDao.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Gacha;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using System.Collections.Generic;
namespace Landetix.TransactionObject
{
	/// <summary>
	/// `ガチャ通常` のトランザクションオブジェクト
	/// サカショから取得した情報とアプリケーションで使われれる情報を繋ぐ
	/// async_動作を考慮する必要がなくガチャ購入品と購入、獲得されたアイテム情報を取得する
	/// </summary>
	public class SakashoGetNormalLotItemsAndSave : SakashoTransactionObject
	{
		private int productID;
		private int quantity;
		private CurrencyID currencyID;
		private System.Action onSuccessCallBack = () => {};
		private System.Action onErrorCallBack = () => {};
		//限定情報を使う時だけ
		private uint timeLimitedTicketGroupID;
		/// <summary>
		/// Passed to InventoryModel.TimeLimitedGachaTicket together with the ticket rarity to find
		/// which time-limited ticket inventory to decrease.
		/// </summary>
		GachaModel gachaModel;

		public SakashoGetNormalLotItemsAndSave(int productID, int quantity, CurrencyID currencyID, System.Action onSuccessCallBack = null, Action onErrorCallBack = null,uint timeLimitedTicketGroupID = 0)
		{
			this.productID = productID;
			this.quantity = quantity;
			this.currencyID = currencyID;
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
			this.timeLimitedTicketGroupID = timeLimitedTicketGroupID;
			gachaModel = ModelFacade.Get<GachaModel>();
		}

		protected override void SendSakashoRequest()
		{
			SakashoNormalLotProduct.GetNormalLotItems(productID, quantity, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void OnError()
		{
			if (onErrorCallBack != null)
			{
				onErrorCallBack();
			}
		}
		
		protected override void SetSakashoError(SakashoError error)
		{
			ErrorObj = new TransactionError(SakashoApiCode.GET_NORMAL_LOT_ITEMS_ERROR, error);
		}

		/// <summary>
		/// サカショから取得した結果をアプリケーション側の結果に変換する
		/// </summary>
		/// <param name="json">Json.</param>
		protected override void Deserialize(string json)
		{
			IDictionary dict = ParseSakashoResponseCommon(json);
			IList itemsList = dict["items"] as IList;

			//ガチャOn画面に遷移しているのであらかじめ取っておいたガチャの結果をキャッシュとして取っておく
			//143番対応
			gachaModel.CacheGachaResult(itemsList);

			//受け取ってしまっているものを処理
			//146 ガチャチケットの処理
			//147 SPチケットの処理
			//148 限定ガチャチケットの処理
			SakashoPurchaseUtility.DeserializeGivenItem(dict);

			//購入したものをGachaInventryItemから減算
			if(currencyID == CurrencyID.Ticket)
			{
				// For any other currency, the ticket inventories are left untouched here.
				PurchaseByGachaTicket();
			}
			else if(currencyID == CurrencyID.TimeLimitedTicket)
			{
				PurchaseByTimeLimitedGachaTicket();
			}

			// The base handling of the same json runs after the local inventory changes.
			base.Deserialize(json);
		}

		private void PurchaseByGachaTicket()
		{
			GachaProductDaoEntry gachaProduct = gachaModel.GetGachaProductByProductID(productID);
			
			if(gachaProduct != null)
			{
				ProductLabel label = gachaModel.GetProductLabelBySakashoProductLabel(gachaProduct.SakashoProductLabel);
				
				InventoryItemGachaTicket gachaTicket = gachaModel.GetTicketInventoryByProductLabel(label);
				if(gachaTicket != null)
				{
					// Decreases by the product's Price, not by quantity; if the product or the
					// ticket inventory is not found, nothing is decreased.
					gachaTicket.Decrease(gachaProduct.Price);
				}
			}
		}
		
		private void PurchaseByTimeLimitedGachaTicket()
		{
			GachaProductDaoEntry gachaProduct = gachaModel.GetGachaProductByProductID(productID);
			
			if(gachaProduct != null)
			{
				ProductLabel label = gachaModel.GetProductLabelBySakashoProductLabel(gachaProduct.SakashoProductLabel);
				
				uint ticketRarity = gachaModel.GetTicketRarityByProductLabel(label);
				
				// Time-limited tickets are looked up by group ID and by the rarity that the
				// product label maps to.
				InventoryItemTimeLimitedGachaTicket gachaTicket = InventoryModel.TimeLimitedGachaTicket(timeLimitedTicketGroupID, ticketRarity);
				if(gachaTicket != null)
				{
					gachaTicket.Decrease(gachaProduct.Price);
				}
			}
		}
		
		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
			{
				onSuccessCallBack();
			}

			//ガチャログに送る
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();

			// This local GachaModel lookup shadows the field; the log gets the same productID,
			// currency and quantity that were sent in the request.
			gachaModel.SendGachaLog(productID, currencyID, quantity);

			HeapManager.UpdateDirtyDao();
		}
	}
}
