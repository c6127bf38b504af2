/*
 * Buys a product for a given quantity and currency, then applies and logs what the server granted.
 * The constructor records its arguments and the current scaled game time. Deserialize parses the
 * response once into three things: the granted items, the changed currency balances and the
 * inventory IDs. That parsing also updates the local inventory and the purchased character
 * capacity. OnSuccess builds the purchase, gain and use logs from those lists and reports the
 * inventory IDs as dirty DAOs. JudgeTimeout replaces the timeout rule for in-app purchases: they
 * are timed from construction rather than from the start of the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Shop;
using Landetix.Model.Inventory;
using Landetix.HadoopLogs;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// 商品購入
	/// </summary>
	public class SakashoPurchase : SakashoTransactionObject
	{
		int productID = 0;
        int quantity = 0;
        CurrencyID currencyID = CurrencyID.Unknown;
        IDictionary purchaseResultJson = null;
        List<SakashoPurchaseUtility.GivenItems> inventories = null;
        List<SakashoPurchaseUtility.ChangedBalances> balances = null;
        List<int> inventoryIDs = null;
        /// <summary>
        /// Captured with Time.time, which follows Time.timeScale. The in-app timeout clock
        /// therefore does not advance while game time is paused.
        /// </summary>
        private float TransactionStartProcessTime;

		public SakashoPurchase(int productID, int quantity, CurrencyID currencyID)
		{
            this.productID = productID;
            this.quantity = quantity;
            this.currencyID = currencyID;
            this.purchaseResultJson = null;
            TransactionStartProcessTime = UnityEngine.Time.time;
		}

		protected override void SendSakashoRequest()
		{
            SakashoPayment.Purchase(productID, quantity, (int)currencyID, SakashoSuccessCallback, SakashoErrorCallback);			
		}
        protected override void Deserialize(string json)
        {
            base.Deserialize(json);

            this.purchaseResultJson = MiniJSON.Json.Deserialize(json) as IDictionary;
            this.inventories = SakashoPurchaseUtility.DeserializeGivenInventory(this.purchaseResultJson);
            this.balances = SakashoPurchaseUtility.DeserializeBalances(this.purchaseResultJson);
            this.inventoryIDs = SakashoPurchaseUtility.GetInventoryIDList(this.purchaseResultJson);
            SakashoPurchaseUtility.DeserializeCharacterCapacityPurchaseCount(this.purchaseResultJson);
        }
        /// <summary>
        /// Reads the lists built in Deserialize, so Deserialize must run first; inventoryIDs is
        /// null until it does.
        /// </summary>
        protected override void OnSuccess()
        {
            //SakashoAPIのログ
            SendHadoopLog();

            //更新が必要なDaoを報告
            HeapManager.UpdateDirtyDao(false, inventoryIDs.ToArray(), true);
        }

		protected override void SetSakashoError(SakashoError error)
		{
            ErrorObj = new TransactionError(SakashoApiCode.SAKASHO_SEND_PURCHASE, error);
		}
        
        /// <summary>
        /// SakashoAPIのログ
        /// </summary>
        protected void SendHadoopLog()
        {
            // 商品購入ログ.
            PurchaseLog.Send((uint)productID, (uint)quantity);

            // アイテム入手・消費には通常時にゲーム内に増えたアイテム（ガチャや商品購入で入手したアイテム等）と
            // 課金購入した際の増えたアイテムで取り扱いを分ける必要がある。
            foreach (SakashoPurchaseUtility.GivenItems item in this.inventories)
            {
                // Each granted inventory item is logged as a gain in the purchase currency, using
                // the count the server reported.
                GetItemLog.SendOnPurchase(item.ItemType, item.ElementID, item.Count, this.currencyID);
            }
            foreach (SakashoPurchaseUtility.ChangedBalances balance in this.balances)
            {
                // Only increases are logged. With a previous count of 10 and a post count of 25,
                // the logged gain is 15. A drop, such as gems being spent, logs nothing here.
                // Equal counts never reach this list, because DeserializeBalances leaves them out.
                if (balance.PostCount > balance.PrevCount)
                {
                    GetItemLog.SendOnPurchase(balance.ItemType, balance.ElementID, balance.PostCount - balance.PrevCount, this.currencyID);
                }
            }

            // 課金購入の時は打たなくていい
            if (this.currencyID != CurrencyID.In_App)
            {
                UseItemLog.SendOnPurchase(this.productID);
            }
        }

        /// <summary>
        /// Acts only while the transaction is waiting for the server; in any other status, no
        /// timeout is raised.
        /// </summary>
        public override void JudgeTimeout()
        {
            if (Status == TransactionStatus.WAITING_SERVER_RESPONSE)
            {
                // 課金の場合はトランザクション生成時刻から時間チェック
                if (this.currencyID == CurrencyID.In_App)
                {
                    // Example with a 30-second TransactionSetting.Timeout: a transaction built at
                    // game time 100 fails once game time reaches 130, however late the request
                    // itself was sent.
                    if (UnityEngine.Time.time - TransactionStartProcessTime >= TransactionSetting.Timeout)
                    {
                        //この例はタイムアウト
                        ErrorObj = new TransactionError(TransactionError.ErrorType.TIMEOUT, "Timeout", ReturnToTitleType.WITH_RETRY, ErrorHandleStrategy.RETRY_AND_RETURN_TO_TITLE);
                        Status = TransactionStatus.FAILED;
                    }
                }
                else // 課金アイテムじゃない場合は通常時間チェック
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
}
