/*
 * Parses purchase-style responses and applies them to the local inventory as it goes, returning
 * lists that callers use for logging and dirty-DAO updates. Each parser has a string overload that
 * deserializes the text and forwards to the dictionary overload. Each dictionary overload returns
 * an empty list, or false, when the input is null or lacks its key. Granted items go through
 * InventoryModel.AddEntry, followed by one inventory-modified event. Balances overwrite the gem,
 * gold or box-ticket count with the server's total. The capacity parser adds purchased
 * soldier-capacity counts to the user model, so parsing the same response twice counts them twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Inventory;
using Landetix.Model;

namespace Landetix.TransactionObject
{
    /// <summary>
    /// サカショからのレスポンスのデータクラス.
    /// </summary>
    public class SakashoPurchaseUtility
    {
        /// <summary>
        /// One inventory entry that was successfully added: its type, its element ID taken from
        /// item_value, and its count taken from item_count.
        /// </summary>
        public class GivenItems
        {
            public InventoryItemType ItemType;
            public uint ElementID;
            public uint Count;
            public GivenItems(InventoryItemType inItemType, uint inElementID, uint inCount)
            {
                this.ItemType = inItemType;
                this.ElementID = inElementID;
                this.Count = inCount;
            }
        }

        /// <summary>
        /// A currency whose count changed, holding the count before the update and the server's
        /// total after it.
        /// </summary>
        public class ChangedBalances
        {
            public InventoryItemType ItemType;
            public uint ElementID;
            public uint PrevCount;
            public uint PostCount;
            public ChangedBalances(InventoryItemType inItemType, uint inElementID, uint inPrevCount, uint inPostCount)
            {
                this.ItemType = inItemType;
                this.ElementID = inElementID;
                this.PrevCount = inPrevCount;
                this.PostCount = inPostCount;
            }
        }

        /// <summary>
        /// サカショからのレスポンスのJSON文字列を解析して取得済みアイテムを取得する.
        /// </summary>
        public static List<SakashoPurchaseUtility.GivenItems> DeserializeGivenInventory(string resultJsonString)
        {
            return SakashoPurchaseUtility.DeserializeGivenInventory(MiniJSON.Json.Deserialize(resultJsonString) as IDictionary);
        }

        public static List<SakashoPurchaseUtility.GivenItems> DeserializeGivenInventory(IDictionary resultJson)
        {
            return DeserializeGivenInventoryCommon(resultJson, "inventories");
        }

        /// <summary>
        /// クーポンコード利用
        /// </summary>
        public static List<SakashoPurchaseUtility.GivenItems> DeserializeGivenItem(IDictionary resultJson)
        {
            // Uses the same parsing as inventories, but reads the items key that coupon results
            // use.
            return DeserializeGivenInventoryCommon(resultJson, "items");
        }

        /// <summary>
        /// ゲームサーバからの購入のレスポンスを解析して取得済みアイテムを取得する.
        /// </summary>
        public static List<SakashoPurchaseUtility.GivenItems> DeserializeGivenInventoryCommon(IDictionary resultJson, string keyName)
        {
            List<SakashoPurchaseUtility.GivenItems> resultList = new List<SakashoPurchaseUtility.GivenItems>();

            // A null input or a missing key returns an empty list and fires no inventory event.
            if (resultJson == null || !resultJson.Contains(keyName)) return resultList;
            // サカショからアイテムを取得
            IList inventories = (IList)resultJson[keyName];

            // Each element must be a dictionary with item_name, item_value and item_count;
            // uint.Parse throws on negative or non-numeric values.
            foreach (IDictionary item in inventories)
            {
                string itemName = item["item_name"].ToString();
                uint itemValue = uint.Parse(item["item_value"].ToString());
                uint itemCount = uint.Parse(item["item_count"].ToString());
                Debug.Log("Give items from sakasho inventory. name:" + itemName + " id:" + itemValue + " count: " + itemCount);
                bool isSucceeded = false;
                // An unrecognized name and value pair gives null and is skipped without a warning.
                // Entries that AddEntry rejects are skipped too, so the result can be shorter than
                // the response list.
                InventoryItemType type = InventoryItemType.Convert(itemName, itemValue);
                if (type != null)
                {
                    isSucceeded = InventoryModel.AddEntry(type, itemValue, itemCount) != null;
                }
                if (isSucceeded)
                {
                    Debug.Log("Give successfully.");
                    resultList.Add(new SakashoPurchaseUtility.GivenItems(type, itemValue, itemCount));
                }
            }
            // Fires once after the whole loop, even when no entry was added, so listeners refresh
            // a single time.
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.All);

            return resultList;
        }

        public static List<ChangedBalances> DeserializeBalances(string resultJsonString)
        {
            IDictionary resultJson = (IDictionary)MiniJSON.Json.Deserialize(resultJsonString);
            return DeserializeBalances(resultJson);
        }

        public static List<ChangedBalances> DeserializeBalances(IDictionary resultJson)
        {
            List<ChangedBalances> result = new List<ChangedBalances>();

            if (resultJson == null || !resultJson.Contains("balances")) return result;

            IList balances = (IList)resultJson["balances"];
            foreach (IDictionary balance in balances)
            {
                uint id = uint.Parse(balance["id"].ToString());
                uint total = uint.Parse(balance["total"].ToString());

                // The balance ID is treated as a currency ID; any ID without a case below only
                // logs a warning and leaves the inventory unchanged.
                switch ((CurrencyID)(int)id)
                {
                    case CurrencyID.Gem:
                        {
                            // The previous count is read before SetCount so the change can be
                            // recorded. For example, a previous count of 50 and a total of 80
                            // yields an entry from 50 to 80.
                            uint prevCount = InventoryModel.Gem().Count;
                            bool result1 = InventoryModel.Gem().SetCount(total);
                            // An entry is added only when SetCount succeeds and the count actually
                            // changed, so unchanged balances never reach callers.
                            if (result1 && prevCount != total)
                            {
                                result.Add(new ChangedBalances(InventoryItemType.Gem, InventoryItemType.Gem.ElementID, prevCount, total));
                            }
                        }
                        break;
                    case CurrencyID.Gold:
                        {
                            uint prevCount = InventoryModel.Gold().Count;
                            bool result2 = InventoryModel.Gold().SetCount(total);
                            if (result2 && prevCount != total)
                            {
                                result.Add(new ChangedBalances(InventoryItemType.Gold, InventoryItemType.Gold.ElementID, prevCount, total));
                            }
                        }
                        break;
                    // Both box-ticket IDs update the same inventory item, and the resulting entry
                    // uses that item's own type.
                    case CurrencyID.BoxGachaTicket:
                    case CurrencyID.BoxGachaTicket_2nd:
                        {
                            InventoryItemBoxGachaTicket item = InventoryModel.BoxGachaTicket();
                            uint prevCount = item.Count;
                            bool resultBoxTicket = item.SetCount(total);
                            if (resultBoxTicket && prevCount != total)
                            {
                                result.Add(new ChangedBalances(item.ItemType, item.ItemType.ElementID, prevCount, total));
                            }
                        }
                        break;
                    default:
                        Debug.LogWarning("coundn't deal the type of currency id:" + id);
                        break;
                }
            }

            return result;
        }
        
        /// <summary>
        /// whole Dirty Daoを更新できるよう、更新されたInventoryItemIDを返す
        /// </summary>
        public static List<int> GetInventoryIDList(string resultJsonString)
        {
            return GetInventoryIDList(MiniJSON.Json.Deserialize(resultJsonString) as IDictionary);
        }

        public static List<int> GetInventoryIDList(IDictionary resultJson)
        {
            List<int> result = new List<int>();

            if (resultJson == null || !resultJson.Contains("inventories")) return result;

            IList inventories = (IList)resultJson["inventories"];
            foreach (IDictionary item in inventories)
            {
                // Each entry's id field is parsed as an int, and a non-numeric value throws.
                int id = int.Parse(item["id"].ToString());
                result.Add(id);
            }
            return result;
        }

        /// <summary>
        /// serialDeserialize character capacity purchase count.
        /// </summary>
        public static bool DeserializeCharacterCapacityPurchaseCount(string resultJsonString)
        {
            return DeserializeCharacterCapacityPurchaseCount(MiniJSON.Json.Deserialize(resultJsonString) as IDictionary);
        }
        /// <summary>
        /// serialDeserialize character capacity purchase count.
        /// </summary>
        public static bool DeserializeCharacterCapacityPurchaseCount(IDictionary resultJson)
        {
            bool isUpdated = false;

            // Returns false without touching the user model when the input has no inventories.
            if (resultJson == null || !resultJson.Contains("inventories")) return false;
            // サカショからアイテムを取得
            IList inventories = (IList)resultJson["inventories"];
            foreach (IDictionary item in inventories)
            {
                string itemName = item["item_name"].ToString();
                uint itemValue = uint.Parse(item["item_value"].ToString());
                uint itemCount = uint.Parse(item["item_count"].ToString());
                InventoryItemType type = InventoryItemType.Convert(itemName, itemValue);
                // Only soldier-capacity entries count here. The user model's purchased count grows
                // by item_count, so 10 becomes 15 after an entry with count 5.
                if (type == InventoryItemType.SoldierCapacity)
                {
                    UserModel userModel = ModelFacade.Get<UserModel>();
                    userModel.PurchasedCharacterCapacityCount += itemCount;
                    Debug.Log("--------- Update purchase capacity count " + userModel.PurchasedCharacterCapacityCount);
                    isUpdated = true;
                }
            }
            // True when at least one capacity entry was found, even if its count was zero.
            return isUpdated;
        }
	}
}
