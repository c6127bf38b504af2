/*
 * Describes one purchase and sends it as a log record, mirroring each property into LogEntry under
 * its key. The two enum properties are written by name, not by number. Four wrapper methods route
 * to SendOnPurchaseGemProduct with an amount of 1, which logs a gem item purchase. Send looks up a
 * product ID first among shop products and then among gacha product entries, and picks a purchase
 * type from the currency. It logs a warning without sending when neither lookup succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;

using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Shop;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// 購入ログ
	/// </summary>
    public class PurchaseLog : ComboLogBase
    {
        /// <summary>
        /// The numeric values match the codes in the property comment below, but the record stores
        /// the text from Enum.GetName, such as "Gem", not the number.
        /// </summary>
        public enum PurchaseType
        {
            Money = 0,
            Gem = 1,
            Gold = 2,
            Free = 3,
        }
        public enum PurchaseItemType
        {
            ITEM   = 0,
            GACHA  = 1
        }

        private PurchaseType purchaseTypeID;
        /// <summary>
        /// 購入タイプ
        /// 0:現金
        /// 1:ジェム
        /// 2:ゴールド
        /// 3:無料
        /// </summary>
        public PurchaseType PurchaseTypeID {
            get { return purchaseTypeID; }
            set {
                purchaseTypeID = value;
                // Enum.GetName returns null for a value outside the enum, so a cast number such as
                // 7 would be written as null.
                LogEntry["purchase_type"] = Enum.GetName(typeof(PurchaseType), value);
            }
        }

        private uint transferSet;
        /// <summary>
        /// 移動セット数
        /// </summary>
        public uint TransferSet {
            get { return transferSet; }
            set {
                transferSet = value;
                // Send puts the price here for every type except Money, where this becomes 0.
                LogEntry["transfer_set"] = transferSet;
            }
        }

        private uint useAmount;
        /// <summary>
        /// 使用数
        /// </summary>
        public uint UseAmount {
            get { return useAmount; }
            set {
                useAmount = value;
                // Holds the price only for Money purchases; SendOnPurchaseGemProduct always writes
                // 0.
                LogEntry["use_amount"] = useAmount;
            }
        }

        private uint getAmount;
        /// <summary>
        /// 取得数
        /// </summary>
        public uint GetAmount {
            get { return getAmount; }
            set {
                getAmount = value;
                LogEntry["get_amount"] = getAmount;
            }
        }

        private PurchaseItemType purchaseItemTypeID;
        /// <summary>
        /// 購入アイテムタイプ
        /// 0:アイテム
        /// 1:ガシャ
        /// </summary>
        public PurchaseItemType PurchaseItemTypeID {
            get { return purchaseItemTypeID; }
            set {
                purchaseItemTypeID = value;
                // Written by name in the same way as purchase_type, e.g. GACHA becomes "GACHA".
                LogEntry["purchase_item_type"] = Enum.GetName(typeof(PurchaseItemType), purchaseItemTypeID);
            }
        } 
        
        private string purchaseItemLabel;
        /// <summary>
        /// 購入アイテム名
        /// </summary>
        public string PurchaseItemLabel {
            get { return purchaseItemLabel; }
            set {
                purchaseItemLabel = value;
                LogEntry["purchase_item_label"] = purchaseItemLabel;
            }
        }

        private string purchaseItemID;
        /// <summary>
        /// 購入アイテムID
        /// </summary>
        public string PurchaseItemID {
            get { return purchaseItemID; }
            set {
                purchaseItemID = value;
                LogEntry["purchase_item_id"] = purchaseItemID;
            }
        }

        private string purchaseItemName;
        /// <summary>
        /// 購入アイテム名
        /// </summary>
        public string PurchaseItemName {
            get { return purchaseItemName; }
            set {
                purchaseItemName = value;
                LogEntry["purchase_item_name"] = purchaseItemName;
            }
        } 
        #region Log

        /// <summary>
        /// 基本最初に届ける
        /// </summary>        
        public override bool NeedCheck
        {
            get { return true; }
        }
        
        public override string SakashoLogLabel
        {
            get { return "PURCHASE"; }
        }
        
        private string logId = "900201";
        public override string LogId
        {
            get { return logId; }
        }

        private List<string> logFields = new List<string>() {
            "purchase_type", "transfer_set", "use_amount", "merchandise_id", "get_amount", "purchase_item_type",
            "purchase_item_label", "purchase_item_id", "purchase_item_name"
        };
        public override List<string> LogFields
        {
            get { return logFields; }
        }

        #endregion Log

        /// <summary>
        /// 購入情報のセット
        /// </summary>
        /// <param name="inPurchaseTypeID">購入タイプ</param>
        /// <param name="inTransferSet">移動セット数</param>
        /// <param name="inUseAmount">使用数</param>
        /// <param name="iuGetAmount">取得数</param>
        /// <param name="inPurchaseItemType">購入アイテムタイプ</param>
        /// <param name="inPurchaseItemLabel">購入アイテム名</param>
        /// <param name="inPurchaseItemID">購入アイテムID</param>
        /// <param name="inPurchaseItemName">購入アイテム名</param>
        public PurchaseLog(PurchaseType inPurchaseTypeID, uint inTransferSet,
            uint inUseAmount, uint iuGetAmount, PurchaseItemType inPurchaseItemType,
            string inPurchaseItemLabel, string inPurchaseItemID, string inPurchaseItemName)
        {
            // Assigns through the properties so each value is also written into LogEntry.
            PurchaseTypeID = inPurchaseTypeID;
            TransferSet = inTransferSet;
            UseAmount = inUseAmount;
            GetAmount = iuGetAmount;
            PurchaseItemTypeID = inPurchaseItemType;
            PurchaseItemLabel = inPurchaseItemLabel;
            PurchaseItemID = inPurchaseItemID;
            PurchaseItemName = inPurchaseItemName;
        }

        public PurchaseLog()
        {
        }

        public PurchaseLog(Dictionary<string, object> logDict)
        {
            InitializeByDict(logDict);
        }

        public PurchaseLog(Hashtable logHash)
        {
            InitializeByHash(logHash);
        }

        /// <summary>
        /// Like the next three wrappers, this logs one unit of the given product as a gem purchase
        /// and discards the returned log.
        /// </summary>
        public static void SendOnEmployCarpenter(IShopProduct carpenterProduct)
        {
            SendOnPurchaseGemProduct(carpenterProduct);
        }

        public static void SendOnCompleteConstruction(IShopProduct completeConstructionProduct)
        {
            SendOnPurchaseGemProduct(completeConstructionProduct);
        }
        
        public static void SendOnRecoverStamina(IShopProduct recoverStaminaProduct)
        {
            SendOnPurchaseGemProduct(recoverStaminaProduct);
        }

        public static void SendOnEnterChallengeWarField(IShopProduct enterChallengeWarFieldProduct)
        {
            SendOnPurchaseGemProduct(enterChallengeWarFieldProduct);
        }

        public static PurchaseLog SendOnPurchaseGemProduct(IShopProduct shopProduct)
        {
            return SendOnPurchaseGemProduct(shopProduct, 1);
        }
        
        /// <summary>
        /// With a product priced 50 and an amount of 1, this writes purchase_type "Gem",
        /// transfer_set 50, use_amount 0 and get_amount 1. It returns the sent log so the caller
        /// can read it.
        /// </summary>
        public static PurchaseLog SendOnPurchaseGemProduct(IShopProduct shopProduct, uint amount)
        {
            PurchaseLog purchaseLog = new PurchaseLog();
            purchaseLog.PurchaseTypeID = PurchaseType.Gem;
            purchaseLog.TransferSet = shopProduct.Price;
            purchaseLog.UseAmount = 0;
            purchaseLog.GetAmount = amount;
            purchaseLog.PurchaseItemTypeID = PurchaseItemType.ITEM;
            // The label is the product's item type converted with ToString.
            purchaseLog.PurchaseItemLabel = shopProduct.ItemType.ToString();
            purchaseLog.PurchaseItemID = shopProduct.ProductID.ToString();
            purchaseLog.PurchaseItemName = shopProduct.ItemName;
            purchaseLog.Send();
            return purchaseLog;
        }

        public static void Send(uint shopProductID, uint count)
        {
            // Shop products are tried first; the gacha lookup below runs only when this returns
            // null.
            IShopProduct product = ShopModel.GetProduct(shopProductID);
            if (product != null)
            {
                PurchaseLog log = new PurchaseLog();
                
                PurchaseType type;
                // Gem, gold and in-app (money) purchases map to their purchase types; any other
                // currency is logged as Free.
                switch (product.Currency)
                {
                    case TransactionObject.CurrencyID.Gem:
                        type = PurchaseType.Gem;
                        break;
                    
                    case TransactionObject.CurrencyID.Gold:
                        type = PurchaseType.Gold;
                        break;
                    
                    case TransactionObject.CurrencyID.In_App:
                        type = PurchaseType.Money;
                        break;
                    
                    default:
                        type = PurchaseType.Free;
                        break;
                }
                
                log.PurchaseTypeID = type;
                // Money purchases move the price into use_amount instead. An In_App product priced
                // 120 gives transfer_set 0 and use_amount 120, while a Gold product priced 300
                // gives transfer_set 300 and use_amount 0.
                log.TransferSet = (type == PurchaseType.Money) ? 0 : product.Price;
                log.UseAmount = (type == PurchaseType.Money) ? product.Price : 0;
                log.GetAmount = count;
                log.PurchaseItemTypeID = PurchaseItemType.ITEM;
                log.PurchaseItemLabel = product.ItemType.ToString();
                log.PurchaseItemID = product.ProductID.ToString();
                log.PurchaseItemName = product.ItemName;
                
                global::Debug.Log("Send purchase log as normal product. ID=" + shopProductID);
                log.Send();
                // Returning here keeps a successful send from reaching the failure warning at the
                // end.
                return;
            }
            else
            {
                // Reached only when the ID is not a shop product; a missing DAO falls through to
                // the warning.
                GachaProductDao gachaProductDao = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
                if (gachaProductDao != null)
                {
                    // Takes the first entry whose ProductID equals the requested ID.
                    GachaProductDaoEntry gachaProductEntry = gachaProductDao.GetFirstMatchedEntry((GachaProductDaoEntry entry) => entry.ProductID == shopProductID);
                    if (gachaProductEntry != null)
                    {
                        PurchaseLog log = new PurchaseLog();
                        
                        PurchaseType type;
                        // The gacha's currency is resolved from the entry's product label rather
                        // than stored on the entry.
                        CurrencyType? currencyType = ModelFacade.Get<GachaModel>().GetCurrencyTypeBySakashoProductLabel(gachaProductEntry.SakashoProductLabel);
                        // A null currency type takes the else branch and is logged as Free.
                        if(currencyType != null) {
                            switch (currencyType)
                           {
                               case CurrencyType.Gem:
                                type = PurchaseType.Gem;
                                break;
                               
                               case CurrencyType.Gold:
                                type = PurchaseType.Gold;
                                break;
                               
                               default:
                                type = PurchaseType.Free;
                                break;
                           }
                        }
                        else {
                            type = PurchaseType.Free;
                        }
                        
                        log.PurchaseTypeID = type;
                        // The switch above yields only Gem, Gold or Free, so in this branch
                        // transfer_set always receives the price and use_amount is always 0.
                        log.TransferSet = (type == PurchaseType.Money) ? 0 : gachaProductEntry.Price;
                        log.UseAmount = (type == PurchaseType.Money) ? gachaProductEntry.Price : 0;
                        log.GetAmount = count;
                        // Marks the record as a gacha purchase, unlike every other path in this
                        // class, which uses ITEM.
                        log.PurchaseItemTypeID = PurchaseItemType.GACHA;
                        log.PurchaseItemLabel = gachaProductEntry.SakashoProductLabel.ToString();
                        log.PurchaseItemID = gachaProductEntry.ProductID.ToString();
                        log.PurchaseItemName = gachaProductEntry.Name;
                        
                        global::Debug.Log("Send purchase log as Gacha product. ID=" + shopProductID);

                        log.Send();
                        return;
                    }
                }
            }
            
            // Reached when the ID matches neither a shop product nor a gacha entry, or when the
            // gacha DAO is unavailable; nothing is sent in that case.
            global::Debug.LogWarning("Failed to send PurchaseLog. shopProductID:" + shopProductID);
        }
    }
}
