/*
 * Records items a player gains, with the item's type, ID, count, name and how it was obtained. The
 * static Send looks up the item data to get the item's name; if the lookup fails, it logs a
 * warning and sends nothing. SendOnPurchase and SendOnPresentBox first map a shop currency or a
 * gift inventory type to an ItemFromType reason, then go through Send. SendOnGachaDone builds the
 * character entry directly and picks the reason from the gacha currency. As in the other logs,
 * each property setter mirrors its value into LogEntry under a key from logFields.
 */
using System;
using System.Collections.Generic;

using Landetix.Model.Inventory;

using UnityEngine;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// 取得アイテムを記録するログ
    /// </summary>
    public class GetItemLog : ComboLogBase
    {
        /// <summary>
        /// アイテム獲得方法の一覧
        /// </summary>
        public enum ItemFromType
        {
            // NOTE 数字は重複禁止
            RANKUP_REWARD = 1,   // ランクアップボーナス
            /// <summary>
            /// Unique values matter because GetItemFrom logs Enum.GetName of the value. With two
            /// names sharing a number, the logged name could not tell them apart.
            /// </summary>
            DAILY_BONUS = 2,   // ログインボーナス
            BATTLE_PRIZE = 3,   // PVEバトルプライズ
            BATTLE_CONTINUE = 4,   // PVEバトル継続プライズ
            PVP_PRIZE = 5,   // PVPプライズ
            SELL_PLATINA = 6,   // プラチナ商品購入
            SELL_GEM = 7,   // ジェム商品購入
            SELL_MONEY = 8,   // ゲーム内通貨商品購入
            SELL_WITH_VC = 9,   // ソーシャルコイン商品購入
            DEBUG = 10,  // デバッグ機能による付与
            GIFT_BOX = 11,  // プレゼントボックスからの付与
            GEM_GACHA = 12,  // ジェムガチャ
            GOLD_GACHA = 13,  // ゴールドガチャ
            REGISTER = 14,  // ゲーム開始時付与
            FRIEND = 15,  // フレンドによる付与
            BANISHMENT = 16,  // 消去処理による付与
            CAMPAIGN = 17,  // キャンペーンによる付与
            ACHIEVEMENT = 18,  // 実績報酬による付与
            BETATEST_INSENTIVE = 19,  // ベータテスト用報酬による付与
            RANKING_REWARD = 20,  // ランキング報酬による付与
            RANKMATCH_REWARD = 21,  // ランクマッチ報酬による付与
            GRADE_BONUS = 22,  // Gradeボーナスによる付与
            TICKET_GACHA = 23,  // チケットガチャ
            TRAIT_TRANSMISSION = 24,  // レアリティ調整によるゲット
            ADVENT_CALENDAR = 25,  // カレンダー報酬
            CHALLENGE_WAR_FIELD = 26,  // チャレンジマップ報酬での付与
            BOX_TICKET_GACHA = 27,  // 福袋チケットガチャ
            TIME_LIMITED_TICKET_GACHA = 28,  // 期間限定チケットガチャ
            HELPER_REWARD_FROM_FRIEND = 29,  // 助っ人報酬 友達
            HELPER_REWARD_FROM_NON_FRIEND = 30,  // 助っ人報酬 非友達
            NPC_BATTLE_PRIZE = 31,  // PVE NPCバトルプライズ
            NPC_CLEAR_PRIZE = 32,  // PVE NPCバトルクリアプライズ
            FIRST_WARFIELD_CLEAR = 33,  // PVE 初クリア報酬
            FIRST_S_EVALUATION = 34,  // PVE 初 S評価報酬
            FIRST_SCENARIO_CLEAR = 35,  // PVE 初 シナリオクリア報酬
            FIRST_WORLD_CLEAR = 36,  // PVE 初 ワールドクリア報酬
            /// <summary>
            /// UNKNOWN is the fallback that SendOnPresentBox uses for an inventory type it does not
            /// map.
            /// </summary>
            UNKNOWN = 37,  // 不明な付与要因
        }

        #region ログ定義
        /// <summary>
        /// LogId
        /// </summary>
        private string logId = "900402";
        /// <summary>
        /// These are the keys written by the setters. get_item_from holds the reason's enum name as
        /// text, not its number.
        /// </summary>
        private List<string> logFields = new List<string>()
        {
            "get_item_id",
            "get_item_from",
            "num",
            "get_item_type",
            "get_item_name",
        };

        /// <summary>
        /// 取得したアイテムの種別とID
        /// </summary>
        private int getItemType;
        /// <summary>
        /// Logged as an int. The static senders cast from uint element IDs.
        /// </summary>
        private int getItemId;

        /// <summary>
        /// 取得方法
        /// </summary>
        private ItemFromType getItemFrom;

        /// <summary>
        /// 取得数
        /// </summary>
        private int num;

        /// <summary>
        /// アイテム名
        /// </summary>
        private string getItemName;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Nothing is written to LogEntry here. SendOnGachaDone fills the fields one by one
        /// afterwards.
        /// </summary>
        public GetItemLog()
        {
        }

        /// <summary>
        /// Sets all five fields through their setters, so every key in logFields lands in the
        /// entry.
        /// </summary>
        public GetItemLog(int inGetItemType, int inGetItemId, ItemFromType inGetItemFrom, int inNum, string inGetItemName)
        {
            this.GetItemType = inGetItemType;
            this.GetItemId = inGetItemId;
            this.GetItemFrom = inGetItemFrom;
            this.Num = inNum;
            this.GetItemName = inGetItemName;
        }

        public GetItemLog(Dictionary<string, object> logDict)
        {
            InitializeByDict(logDict);
        }

        public GetItemLog(System.Collections.Hashtable logHash)
        {
            InitializeByHash(logHash);
        }

        public override string SakashoLogLabel
        {
            get { return "GET_ITEM"; }
        }


        public int GetItemType
        {
            get { return getItemType; }
            set
            {
                this.getItemType = value;
                this.LogEntry["get_item_type"] = this.getItemType;
            }
        }

        public int GetItemId
        {
            get { return this.getItemId; }
            set
            {
                this.getItemId = value;
                this.LogEntry["get_item_id"] = this.getItemId;
            }
        }

        public ItemFromType GetItemFrom
        {
            get { return getItemFrom; }
            set
            {
                this.getItemFrom = value;
                // Logs the enum name: ItemFromType.SELL_GEM (7) becomes "SELL_GEM". A value
                // outside the enum gives null from Enum.GetName.
                this.LogEntry["get_item_from"] = Enum.GetName(typeof(ItemFromType), this.getItemFrom);
            }
        }

        public int Num
        {
            get { return this.num; }
            set
            {
                this.num = value;
                this.LogEntry["num"] = this.num;
            }
        }

        public string GetItemName
        {
            get { return this.getItemName; }
            set
            {
                this.getItemName = value;
                this.LogEntry["get_item_name"] = this.getItemName;
            }
        }

        public override List<string> LogFields
        {
            get { return this.logFields; }
        }

        public override string LogId
        {
            get { return this.logId; }
        }
        #endregion

        /// <summary>
        /// アイテムのログを送信する
        /// </summary>
        public static void Send(InventoryItemType itemType, uint elementID, uint num, ItemFromType reason)
        {
            // The lookup supplies the item name. A null result means no item data exists for this
            // type and element pair, and nothing is sent.
            var item = InventoryDataModel.GetItemData(itemType, elementID);
            if (item == null)
            {
                Debug.LogWarning("failed to send get item hadoop log. itemType: " + itemType + " elementID:" + elementID);
                return;
            }

            // Type ID, element ID and count are cast to int for the log's int fields.
            new GetItemLog((int)itemType.TypeID, (int)elementID, reason, (int)num, item.ItemName).Send();
        }

        /// <summary>
        /// 購入したアイテムのログを送信する
        /// </summary>
        public static void SendOnPurchase(InventoryItemType itemType, uint elementID, uint num, TransactionObject.CurrencyID shopCurrencyID)
        {
            ItemFromType reason;

            // Only three currencies are mapped. Any other currency logs a warning and returns
            // without sending anything.
            switch (shopCurrencyID)
            {
                case TransactionObject.CurrencyID.Gem:
                    reason = ItemFromType.SELL_GEM;
                    break;
                case TransactionObject.CurrencyID.BUY_TYPE_PLATINA:
                    reason = ItemFromType.SELL_PLATINA;
                    break;
                case TransactionObject.CurrencyID.Gold:
                    reason = ItemFromType.SELL_MONEY;
                    break;
                default:
                    Debug.LogWarning("Unknown currency id: " + shopCurrencyID);
                    return;
            }

            Send(itemType, elementID, num, reason);
        }

        /// <summary>
        /// プレゼントボックスの受け取り時に送るログ
        /// </summary>
        public static void SendOnPresentBox(string itemName, uint itemValue, uint num, uint itemType, uint inventoryType)
        {
            // Converts the gift's name and value into an inventory type. A null result ends the
            // method with no warning and no log.
            InventoryItemType item = InventoryItemType.Convert(itemName, itemValue);
            if (item == null)
            {
                return;
            }

            ItemFromType reason;

            // 付与箇所から検出
            switch (inventoryType)
            {
                case 100: // 課金
                    reason = ItemFromType.SELL_MONEY;
                    break;
                case 101: // キャンペーン
                    reason = ItemFromType.CAMPAIGN;
                    break;
                case 105: // デイリーログイン
                    reason = ItemFromType.DAILY_BONUS;
                    break;
                case 106: // フレンド
                    reason = ItemFromType.FRIEND;
                    break;
                case 107: // 初回受け取り
                    reason = ItemFromType.REGISTER;
                    break;
                case 108: // ゲーム内アイテム売却
                    reason = ItemFromType.SELL_WITH_VC;
                    break;
                case 109: // 実績報酬
                    reason = ItemFromType.ACHIEVEMENT;
                    break;
                case 110: // ベータテスト
                    reason = ItemFromType.BETATEST_INSENTIVE;
                    break;
                case 111: // ランキング
                    reason = ItemFromType.RANKING_REWARD;
                    break;
                case 201: // デバッグ
                    reason = ItemFromType.DEBUG;
                    break;
                // Numbers outside the mapped set still produce a log, tagged UNKNOWN, unlike
                // SendOnPurchase, which returns on an unmapped currency.
                default:
                    Debug.LogWarning("Unknown Inventory type id:" + inventoryType);
                    reason = ItemFromType.UNKNOWN;
                    break;
            }

            // itemValue doubles as the element ID for the lookup in Send. A gift whose item data
            // cannot be found is dropped there with a warning.
            Send(item, itemValue, num, reason);
        }

        public static void SendOnGachaDone(uint resultCharaID, TransactionObject.CurrencyID currencyID)
        {
            // Built field by field instead of through the static Send. The name comes from the
            // same item data lookup, applied to the character.
            GetItemLog hadoopLog = new GetItemLog();

            hadoopLog.GetItemType = (int)InventoryItemType.Character.TypeID;

            hadoopLog.GetItemId = (int)resultCharaID;

            // Each call records a single character.
            hadoopLog.Num = 1;

            hadoopLog.GetItemName =
                InventoryDataModel.GetItemData(Landetix.Model.Inventory.InventoryItemType.Character, resultCharaID).ItemName;

            // The reason follows the currency spent, and both box gacha ticket kinds share
            // BOX_TICKET_GACHA. A currency not listed here leaves GetItemFrom unassigned, so this
            // method writes no get_item_from key.
            if (currencyID == TransactionObject.CurrencyID.Gem)
            {
                hadoopLog.GetItemFrom = ItemFromType.GEM_GACHA;
            }
            else if (currencyID == TransactionObject.CurrencyID.Gold)
            {
                // Gold draws are recorded under the gold gacha reason.
                hadoopLog.GetItemFrom = ItemFromType.GOLD_GACHA;
            }
            else if (currencyID == TransactionObject.CurrencyID.Ticket)
            {
                hadoopLog.GetItemFrom = ItemFromType.TICKET_GACHA;
            }
            else if (currencyID == TransactionObject.CurrencyID.BoxGachaTicket
                    || currencyID == TransactionObject.CurrencyID.BoxGachaTicket_2nd)
            {
                hadoopLog.GetItemFrom = ItemFromType.BOX_TICKET_GACHA;
            }
            else if (currencyID == TransactionObject.CurrencyID.TimeLimitedTicket)
            {
                hadoopLog.GetItemFrom = ItemFromType.TIME_LIMITED_TICKET_GACHA;
            }

            hadoopLog.Send();
        }
    }
}
