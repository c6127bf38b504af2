/*
 * Buys the empty-life recovery product with gems and turns the server response into a present box
 * for the caller. The constructor throws for a shop entry of any other product type. Deserialize
 * keeps the parsed response. OnSuccess applies the balances, adds the spent gems to the user model
 * and builds the box from the granted inventories. It then invokes the caller's callback with the
 * box and, when any item was granted, sends a gem-product purchase log and an item-gain log under
 * the recovery item. Timeouts count real time from the request start.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.TransactionObject
{
	public class SakashoPurchaseRecoverEmptyLife : SakashoTransactionObject
    {
        /// <summary> リザルト画面の「TSUZUKERU」に必要なジェム量 </summary>
        public const uint RequiredGemAmount = 3;

        /// <summary>
        /// Quantity sent to the server; it also multiplies the shop price when spent gems are
        /// recorded.
        /// </summary>
        int amount = 1;
        IDictionary purchaseResultJson = null;
        private ShopProductsDaoEntry shopProduct = null;
        private System.Action<UserPresentBox> onSuccess = null;

        /// <summary>
        /// 命あるものアイテム購入のコンストラクタ
        /// </summary>
        /// <param name="amount">消費数量(=購入数量)</param>
        /// <param name="shopProduct">設定値の格納されているDAO</param>
        /// <param name="onSuccess">返却したアイテム情報の利用コールバック</param>
		public SakashoPurchaseRecoverEmptyLife( int amount, ShopProductsDaoEntry shopProduct, System.Action<UserPresentBox> onSuccess )
		{
            if(shopProduct.ProductType != (uint)ShopProductType.RecoverEmptyLife)
            {
                throw new Exception("ShopProductsDaoEntry.ProductType must be ShopProductType.RecoverEmptyLife. Actual:" + shopProduct.ProductType.ToString());
            }
            this.purchaseResultJson = null;
            this.amount = amount;
            this.shopProduct = shopProduct;
            this.onSuccess = onSuccess;
		}

		protected override void SendSakashoRequest()
		{
            // The purchase always uses gems, and the product ID comes from the validated shop
            // entry.
            SakashoPayment.Purchase((int)this.shopProduct.ID, this.amount, (int)CurrencyID.Gem, SakashoSuccessCallback, SakashoErrorCallback);			
		}

		protected override void SetSakashoError( SakashoError error )
		{
            ErrorObj = new TransactionError(SakashoApiCode.SAKASHO_SEND_PURCHASE, error);
		}

        protected override void Deserialize(string json)
        {
            Debug.Log("result:" + json);
            base.Deserialize(json);

            this.purchaseResultJson = MiniJSON.Json.Deserialize(json) as IDictionary;
        }

        protected override void OnSuccess()
        {
            // Parsing the balances writes the server's currency totals into the inventory model.
            List<SakashoPurchaseUtility.ChangedBalances> changedBalances = SakashoPurchaseUtility.DeserializeBalances(this.purchaseResultJson);

            // 消費ジェムの計上.
            var userModel = ModelFacade.Get<UserModel>();
            // Spent gems are derived from the local shop price rather than the balance change. For
            // example, amount 1 at price 3 records 3.
            userModel.AddSpentGem(this.amount * (int)shopProduct.Price);

            // アイテムの取得.
            var inventories = this.purchaseResultJson["inventories"] as IList;
            var userPresentBox = new UserPresentBox(inventories);

            // The optional callback receives the box before any log is sent.
            if (onSuccess != null) onSuccess(userPresentBox);

            // オペレーションログの送信.
            uint itemCountSum = 0;
            string itemName = null;
			// Adds up the counts of every entry, but itemName ends up holding only the last
			// entry's name.
			userPresentBox.Entries<UserPresentBoxEntry>().ForEach( entry => {
				itemCountSum += entry.ItemCount;
				itemName = entry.ItemName;
			});
			// When the response granted nothing, neither log is sent.
			if(itemCountSum > 0) {
				var shopProduct = new ShopProductRecoverEmptyLife(this.shopProduct);
				var log1 = PurchaseLog.SendOnPurchaseGemProduct(shopProduct, itemCountSum);
				Debug.Log("HadoopLog: " + log1.ToString());

				// Logged with the recovery item's type and element IDs and the battle-continue
				// source, regardless of which entries the box held.
				var log2 = new GetItemLog((int)InventoryItemType.RecoverEmptyLife.TypeID, (int)InventoryItemType.RecoverEmptyLife.ElementID, 
				                             GetItemLog.ItemFromType.BATTLE_CONTINUE, (int)itemCountSum, itemName);
				Debug.Log("HadoopLog: " + log2.ToString());
				log2.Send();
			}
        }

        /// <summary>
        /// Times out once real time since StartTime reaches TransactionSetting.Timeout, and only
        /// while still waiting for the server.
        /// </summary>
        public override void JudgeTimeout()
        {
            if (Status == TransactionStatus.WAITING_SERVER_RESPONSE)
            {
                // 通信開始から指定時間が経っていたらタイムアウトにする
                if (UnityEngine.Time.realtimeSinceStartup - StartTime >= TransactionSetting.Timeout)
                {
                    //この例はタイムアウト
                    ErrorObj = new TransactionError(TransactionError.ErrorType.TIMEOUT, "Timeout", ReturnToTitleType.WITH_RETRY, ErrorHandleStrategy.RETRY_AND_RETURN_TO_TITLE);
                    Status = TransactionStatus.FAILED;
                }
            }
        }
    }
}
