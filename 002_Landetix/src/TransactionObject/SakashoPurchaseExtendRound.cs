/*
 * Buys the round-extension product with gems and turns the server response into a present box for
 * the caller. The constructor throws for a shop entry of any other product type, so a wrong entry
 * fails at construction rather than at the server. Deserialize keeps the parsed response.
 * OnSuccess applies the balances, adds the spent gems to the user model and builds the present box
 * from the granted inventories. It then invokes the caller's callback with the box and, when at
 * least one item was granted, sends a gem-product purchase log and an item-gain log. Timeouts use
 * real time measured from the request start.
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
	public class SakashoPurchaseExtendRound : SakashoTransactionObject
    {
        /// <summary> リザルト画面の「TSUZUKERU」に必要なジェム量 </summary>
        public const uint RequiredGemAmount = 1;

        /// <summary>
        /// Quantity sent to the server; it also multiplies the product price when spent gems are
        /// recorded.
        /// </summary>
        int amount = 1;
        IDictionary purchaseResultJson = null;
        private ShopProductsDaoEntry shopProduct = null;
        private System.Action<UserPresentBox> onSuccess = null;

        /// <summary>
        /// 続けるアイテム購入のコンストラクタ
        /// </summary>
        /// <param name="amount">消費数量(=購入数量)</param>
        /// <param name="shopProduct">設定値の格納されているDAO</param>
        /// <param name="onSuccess">返却したアイテム情報の利用コールバック</param>
		public SakashoPurchaseExtendRound( int amount, ShopProductsDaoEntry shopProduct, System.Action<UserPresentBox> onSuccess )
		{
            if(shopProduct.ProductType != (uint)ShopProductType.ExtendRound)
            {
                throw new Exception("ShopProductsDaoEntry.ProductType must be ShopProductType.ExtendRound. Actual:" + shopProduct.ProductType.ToString());
            }
            this.purchaseResultJson = null;
            this.amount = amount;
            this.shopProduct = shopProduct;
            this.onSuccess = onSuccess;
		}

		protected override void SendSakashoRequest()
		{
            // The currency is fixed to gems, and the product ID comes from the shop entry checked
            // in the constructor.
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
            // Writes the server's currency totals into the inventory model as a side effect of
            // parsing the balances.
            List<SakashoPurchaseUtility.ChangedBalances> changedBalances = SakashoPurchaseUtility.DeserializeBalances(this.purchaseResultJson);

            // 消費ジェムの計上.
            var userModel = ModelFacade.Get<UserModel>();
            // Spent gems come from the local price rather than the balance change. For example,
            // amount 2 at price 1 records 2.
            userModel.AddSpentGem(this.amount * (int)shopProduct.Price);

            // アイテムの取得.
            var inventories = this.purchaseResultJson["inventories"] as IList;
            var userPresentBox = new UserPresentBox(inventories);

            // The callback is optional, and it receives the box before any logging happens.
            if (onSuccess != null) onSuccess(userPresentBox);

            // オペレーションログの送信.
            uint itemCountSum = 0;
            string itemName = null;
			// Sums the item counts over all entries, while itemName keeps only the last entry's
			// name. With several entries, only that last name is logged.
			userPresentBox.Entries<UserPresentBoxEntry>().ForEach( entry => {
				itemCountSum += entry.ItemCount;
				itemName = entry.ItemName;
			});
			// Nothing is logged when the response granted no items.
			if(itemCountSum > 0) {
				var shopProduct = new ShopProductExtendRound(this.shopProduct);
				var log1 = PurchaseLog.SendOnPurchaseGemProduct(shopProduct, itemCountSum);
				Debug.Log("HadoopLog: " + log1.ToString());

				// The gain is logged under the extension item's type and element IDs with the
				// battle-continue source, whatever entries the box actually held.
				var log2 = new GetItemLog((int)InventoryItemType.ExtendRound.TypeID, (int)InventoryItemType.ExtendRound.ElementID, 
				                             GetItemLog.ItemFromType.BATTLE_CONTINUE, (int)itemCountSum, itemName);
				Debug.Log("HadoopLog: " + log2.ToString());
				log2.Send();
			}
        }

        /// <summary>
        /// Always measures from StartTime with the unscaled real-time clock, unlike the in-app
        /// branch of SakashoPurchase.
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
