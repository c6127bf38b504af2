/*
 * Requests purchase recovery from the server and applies every recovered purchase result.
 * Deserialize walks the response's success list. For each entry it keeps the inner result, runs it
 * back through the base parsing as JSON text, and adds its granted items and changed balances to
 * shared lists; it also updates the purchased capacity count. It then records each entry of the
 * error list as a product ID with an error code. OnSuccess gathers the inventory IDs from all kept
 * results and reports them as dirty DAOs in a single call. Three public properties expose the
 * accumulated lists to the caller.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using UnityEngine;
using System.Collections;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.HadoopLogs;
using Landetix.Model.Inventory;

namespace Landetix.TransactionObject
{
	public class SakashoPurchaseRecovery : SakashoTransactionObject
	{
        /// <summary>
        /// Raw inner results, kept so that OnSuccess can build the inventory ID list after every
        /// result has been parsed.
        /// </summary>
        private List<IDictionary> recoveredItems = new List<IDictionary>();
        private List<SakashoPurchaseUtility.GivenItems> recoveredInventories = new List<SakashoPurchaseUtility.GivenItems>();
        private List<SakashoPurchaseUtility.ChangedBalances> recoveredBalances = new List<SakashoPurchaseUtility.ChangedBalances>();
        private List<RecoveryFailedProductInfo> recoveryFailedProducts = new List<RecoveryFailedProductInfo>();

        public SakashoPurchaseRecovery()
		{
            recoveredItems.Clear();
            recoveryFailedProducts.Clear();
		}

        /// <summary>
        /// These return the live lists rather than copies, so callers see later additions and can
        /// also modify them.
        /// </summary>
        public List<SakashoPurchaseUtility.GivenItems> RecoveredInventories { get { return this.recoveredInventories; } }
        public List<SakashoPurchaseUtility.ChangedBalances> RecoveredBalances { get { return this.recoveredBalances; } }
        public List<RecoveryFailedProductInfo> RecoveryFailedProducts { get { return this.recoveryFailedProducts; } }

		protected override void SendSakashoRequest()
		{
            SakashoPayment.Recover(SakashoSuccessCallback, SakashoErrorCallback);			
		}

		protected override void SetSakashoError( SakashoError error )
		{
            ErrorObj = new TransactionError(SakashoApiCode.SAKASHO_RECOVER_PURCHASE, error);
		}

        protected override void Deserialize(string json)
        {
            Debug.Log("--------------- recovery: " + json);
            IDictionary response = MiniJSON.Json.Deserialize(json) as IDictionary;

            // Both the success and error keys are expected to hold lists; a missing key or a
            // non-list value gives null here, and the loop then throws.
            IList success = response["success"] as IList;
            foreach ( IDictionary successJSON in success )
            {
                IDictionary purchaseResultJson = successJSON["response"] as IDictionary;
                this.recoveredItems.Add(purchaseResultJson);
                // Each inner result is serialized back to text because the base parser takes a
                // JSON string.
                base.Deserialize(MiniJSON.Json.Serialize(purchaseResultJson));

                // Results accumulate across entries. Two recovered purchases with one and two
                // inventory entries leave three GivenItems here.
                this.recoveredInventories.AddRange(SakashoPurchaseUtility.DeserializeGivenInventory(purchaseResultJson));
                this.recoveredBalances.AddRange(SakashoPurchaseUtility.DeserializeBalances(purchaseResultJson));
                SakashoPurchaseUtility.DeserializeCharacterCapacityPurchaseCount(purchaseResultJson);
            }

            #region Error
            IList error = response["error"] as IList;
            foreach (IDictionary errorJSON in error)
            {
                // Both values are kept as text through ToString, so numeric IDs and codes are
                // never parsed.
                string productID = errorJSON["product_id"].ToString();
                string errorCode = errorJSON["recovery_error_code"].ToString();
                this.recoveryFailedProducts.Add(new RecoveryFailedProductInfo(productID, errorCode));
            }
            #endregion
        }

        protected override void OnSuccess()
        {
            // 各deserialize の後に処理を実行すると expired item が処理される前に上書きされてしまうため
            // 全て deserialize 終わってから処理する
            #region Update DirtyDao
            List<int> inventoryIDs = new List<int>();
            foreach ( IDictionary recoveredItem in this.recoveredItems )
            {
                List<int> thisInventoryIDs = SakashoPurchaseUtility.GetInventoryIDList(recoveredItem);
                inventoryIDs.AddRange(thisInventoryIDs);
            }
            // An empty recovery skips the dirty-DAO update altogether.
            if (inventoryIDs.Count > 0)
            {
                Debug.Log("-------- update dirty dao: inventoryIDs count =" + inventoryIDs.Count);
                // SakashoPurchase passes true as the last argument, whereas this call passes
                // false.
                HeapManager.UpdateDirtyDao(false, inventoryIDs.ToArray(), false);
            }
            #endregion
        }

        /// <summary>
        /// Read-only pair of product ID and error code for a purchase the server reported as not
        /// recovered.
        /// </summary>
        public class RecoveryFailedProductInfo
        {
            private string productID = string.Empty;
            public string ProductID { get { return this.productID; } }
            private string errorCode = string.Empty;
            public string ErrorCode { get { return this.errorCode; } }

            public RecoveryFailedProductInfo(string inProductID, string inErrorCode)
            {
                this.productID = inProductID;
                this.errorCode = inErrorCode;
            }
        }
    }
}
