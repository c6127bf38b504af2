/*
 * Records one use of an item, such as gems, gold or gacha tickets, as a log entry. Each property
 * setter copies its value into the inherited LogEntry dictionary under a fixed key. Static helpers
 * build an entry and send it. The gem shop wrappers set four fields from a product's price.
 * Send(...) resolves the item through InventoryDataModel. SendOnPurchase maps a product ID first
 * to a shop product and otherwise to a gacha product, working out the item spent and the purpose.
 * Instances can also be rebuilt from a Dictionary or a Hashtable.
 */
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using System.Collections.Generic;
using System;
using Landetix.HadoopLogs;
using System.Collections;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// Every field reaches LogEntry only through its property setter, so the entry holds exactly
	/// the properties that have been assigned.
	/// </summary>
	public class UseItemLog : ComboLogBase
	{
		//ログ送信用ラッパーメソッドは、ユースケースごとにここに実装する

		public enum UsePurposeType
		{
			/// <summary>
			/// The use_item_purpose key stores the member name, not the number. GACHA is logged as
			/// "GACHA", not 1.
			/// </summary>
			GACHA                               = 1,//ガチャ
			BATTLE_SCENARIO                     = 2,//バトル_シナリオ
			BATTLE_EVENT                        = 3,//バトル_イベント
			BATTLE_DAY                          = 4,//バトル_任務
			BATTLE_TRAP                         = 5,//バトル_トラップ
			BUILDING                            = 6,//建物建設
			BUILDING_LVUP                       = 7,//建物LV UP
			COMPLETE_CONSTRUCTION               = 8,//建設時間終了
			CARPENTER                           = 9,//大工雇用
			RECOVER_STAMINA                     = 10,//スタミナ回復
			ENTER_CHALLENGE_WAR_FIELD           = 11,//挑戦戦場入場
			PVP                                 = 12,//乱戦PVP
			OBJ_STRENGTH                        = 13,//オブジェ強化
			OBJ_EVOLUTION                       = 14,//オブジェ進化
			OBJ_CAPTURE                         = 15,//オブジェ捕獲
			OBJ_BANISH                          = 16,//オブジェ削除
			CHARACTER_CAPACITY                  = 17,//キャラ拡張
			EVENT_NPC                           = 18,//イベント_NPC
			EVENT_RANKMATCH                     = 19,//イベント_ランクマッチ
			ENTER_WARFIELD                      = 20,//戦場入場
			OBJ_TRAIT_TRANSMISSION              = 21,//オブジェ特性短縮
			OBJ_TRAIT_INHERITANCE               = 22,//オブジェ特性継承
			OBJ_MATURE                          = 23,//オブジェ育成
			OBJ_LIMIT_BREAK                     = 24,//オブジェモード解放
		}

		/// <summary>
		/// Backing fields for the properties below. Assigning a field directly would leave LogEntry
		/// out of step with the property.
		/// </summary>
		uint useItemType;
		uint useItemId;
		UsePurposeType useItemPurpose;
		uint num;
		uint questId;
		int gachaId;
		int gachaHallId;
		string useItemName;
		string gachaName;
		string gachaHallName;
		int gachaUserStatus;
		uint rarity;

		/// <summary>
		/// Returned by LogId.
		/// </summary>
		string logId = "900403";

		/// <summary>
		/// One key per property setter, twelve in all, returned by LogFields. Here rarity comes
		/// before gacha_user_status, which differs from the constructor's parameter order.
		/// </summary>
		List<string> logFields = new List<string>() {"use_item_type",
													"use_item_id",
													"use_item_purpose",
													"num",
													"quest_id",
													"gacha_id",
													"gacha_hall_id",
													"use_item_name",
													"gacha_name",
													"gacha_hall_name",
													"rarity",
													"gacha_user_status"};

		/// <summary>
		/// Assigns through the properties so all twelve keys are written to LogEntry. The parameter
		/// rarity shadows the field, and Rarity = rarity stores the argument. inGachaUserStatus
		/// defaults to 0.
		/// </summary>
		public UseItemLog(uint inItemType, uint inItemId, UsePurposeType inPurpose, uint inNum, uint inQuestId, int inGachaId, int inGachaHallId, string inUseItemName, string inGachaName, string inGachaHallName, uint rarity, int inGachaUserStatus = 0)
		{
			UseItemType = inItemType;
			UseItemId = inItemId;
			UseItemPurpose = inPurpose;
			Num = inNum;
			QuestId = inQuestId;
			GachaId = inGachaId;
			GachaHallId = inGachaHallId;
			UseItemName = inUseItemName;
			GachaName = inGachaName;
			GachaHallName = inGachaHallName;
			GachaUserStatus = inGachaUserStatus;
			Rarity = rarity;
		}

		/// <summary>
		/// Leaves LogEntry without any of the twelve keys until properties are set.
		/// SendOnPurchaseGemProduct sets only four of them.
		/// </summary>
		public UseItemLog()
		{
		}

		/// <summary>
		/// Fills the instance from a dictionary through the base class's InitializeByDict.
		/// </summary>
		public UseItemLog(Dictionary<string, object> logDict)
		{
			InitializeByDict(logDict);
		}

		/// <summary>
		/// Same as the dictionary constructor but reads a Hashtable through InitializeByHash.
		/// </summary>
		public UseItemLog(Hashtable logHash)
		{
			InitializeByHash(logHash);
		}

		/// <summary>
		/// This wrapper and the three below differ only in the purpose they pass on.
		/// </summary>
		public static void SendOnEmployCarpenter(IShopProduct carpenterProduct)
		{
			SendOnPurchaseGemProduct(carpenterProduct, UseItemLog.UsePurposeType.CARPENTER);
		}
		
		public static void SendOnCompleteConstruction(IShopProduct completeConstructionProduct)
		{
			SendOnPurchaseGemProduct(completeConstructionProduct, UseItemLog.UsePurposeType.COMPLETE_CONSTRUCTION);
		}

		public static void SendOnRecoverStamina(IShopProduct recoverStaminaProduct)
		{
			SendOnPurchaseGemProduct(recoverStaminaProduct, UseItemLog.UsePurposeType.RECOVER_STAMINA);
		}

		public static void SendOnEnterChallengeWarField(IShopProduct enterChallengeWarFieldProduct)
		{
			SendOnPurchaseGemProduct(enterChallengeWarFieldProduct, UseItemLog.UsePurposeType.ENTER_CHALLENGE_WAR_FIELD);
		}

		/// <summary>
		/// Unlike Send, this skips the inventory lookup. It uses the gem type and element IDs
		/// directly and takes Num from shopProduct.Price. The quest, gacha, name and rarity keys
		/// are never set, so they are absent from the entry rather than zero.
		/// </summary>
		private static void SendOnPurchaseGemProduct(IShopProduct shopProduct, UseItemLog.UsePurposeType purpose)
		{
			// ショップ用途のために何らかのジェムを使用したログを送信するラッパーメソッド.
			UseItemLog log = new UseItemLog();
			log.UseItemType = InventoryItemType.Gem.TypeID;
			log.UseItemId = InventoryItemType.Gem.ElementID;
			log.UseItemPurpose = purpose;
			log.Num = shopProduct.Price;
			log.Send();
		}

		/// <summary>
		/// Looks up the item so its type ID, element ID and name come from inventory data. Quest,
		/// gacha IDs and rarity are sent as 0, and the gacha names as empty strings.
		/// </summary>
		public static void Send(InventoryItemType inType, uint elementID, uint num, UsePurposeType purpose, int inGachaUserStatus)
		{
			IItem item = InventoryDataModel.GetItemData(inType, elementID);
			// An unknown item only logs a warning, and nothing is sent.
			if (item == null)
			{
				global::Debug.LogWarning("failed to send use item log. inventoryType: " + inType.ToString() + " elementID: " + elementID);
				return;
			}

			UseItemLog log = new UseItemLog(item.ItemType.TypeID, item.ElementID, purpose, num, 0, 0, 0, item.ItemName, string.Empty, string.Empty, 0, inGachaUserStatus);
			log.Send();
		}

		/// <summary>
		/// Resolves a product ID in two stages: first as a shop product, then as a gacha product. A
		/// warning is logged when neither stage sends anything.
		/// </summary>
		public static void SendOnPurchase(int shopProductID)
		{
			// アイテム使用ログの送信.
			// このログのプロダクトタイプとトランザクションオブジェクトの情報はログ送信のために使用するだけで,
			// 一方でログに記録できるトランザクションオブジェクトは一つだけなので, 実際に利用されるプロダクトタイプが様々だとしても, 受信するトランザクションオブジェクトは一種類とする.
			IShopProduct shopProduct = ShopModel.GetProduct((uint)shopProductID);
			// Every path inside this branch returns, so the gacha lookup runs only when ShopModel
			// has no product with this ID.
			if (shopProduct != null)
			{
				InventoryItemType inventoryItemType = null;
				// Products bought with real money are rejected, because this log records spending
				// an in-game item.
				if (shopProduct.Currency == CurrencyID.In_App)
				{
					global::Debug.LogWarning("Invalid currency. This log could be sent only when purchase by some currency item like Gem.");
					return;
				}
				else if (shopProduct.Currency == CurrencyID.Gem)
				{
					// Any currency other than In_App or Gem is logged as gold.
					inventoryItemType = InventoryItemType.Gem;
				}
				else
				{
					// MEMO:ショップでゴールドを扱った事例はないが, ゴールドを消費するものに対してもログを送信するようにしている.
					// 逆にインベントリで管理されないアイテムを使った時ハドープログ側はエラーになると思われる.
					inventoryItemType = InventoryItemType.Gold;
				}

				UsePurposeType purposeType;
				
				// ショッププロダクトの種類によってトランザクションの考え方が違うので, ここで分岐
				switch (shopProduct.ItemType)
				{
					// Each shop product type maps to exactly one purpose. Several types can share
					// a purpose.
					case ShopProductType.SoldierCapacity:
						// キャラ拡張
						purposeType = UsePurposeType.CHARACTER_CAPACITY;
						break;
					case ShopProductType.StaminaRecovery:
						// スタミナ回復
						purposeType = UsePurposeType.RECOVER_STAMINA;
						break;
					case ShopProductType.Takumi_01:
					case ShopProductType.Takumi_02:
					case ShopProductType.Takumi_03:
					case ShopProductType.Takumi_04:
					case ShopProductType.Takumi_05:
						// 大工
						purposeType = UsePurposeType.CARPENTER;
						break;
					case ShopProductType.CompleteConstruction:
						// 建築完了
						purposeType = UsePurposeType.COMPLETE_CONSTRUCTION;
						break;
					// This type and ExtendRound below both log as BATTLE_SCENARIO.
					case ShopProductType.RecoverEmptyLife:
						// いくさかざり減少タイプの回復
						purposeType = UsePurposeType.BATTLE_SCENARIO;
						break;
					case ShopProductType.ExtendRound:
						// ウェーブ延長
						purposeType = UsePurposeType.BATTLE_SCENARIO;
						break;
					case ShopProductType.EnterChallengeWarField:
						// 挑戦戦場入場
						purposeType = UsePurposeType.ENTER_CHALLENGE_WAR_FIELD;
						break;
					// An unmapped type returns here. It does not fall through to the gacha lookup
					// or the final warning.
					default:
						global::Debug.LogWarning("There aren't Purpose code compatible with ShopProductType:" + shopProduct.ItemType);
						return;
				}
				// ログ送信時点でプレイヤーデータが読まれていなければならない.
				global::Debug.Log("Send useitemlog as normal product. ID: " + shopProductID);
				// Sends the currency item's own element ID with the price as the count. A stamina
				// product priced 50 in gems becomes Send(Gem, Gem.ElementID, 50, RECOVER_STAMINA,
				// 0).
				Send(inventoryItemType, inventoryItemType.ElementID, shopProduct.Price, purposeType, 0);
				return;
			}

			// Fallback for IDs that are not shop products: the gacha product table.
			GachaProductDao gachaProductDao = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
			if (gachaProductDao != null)
			{
				// Takes the first entry whose ProductID equals the requested ID, so a later
				// duplicate is ignored.
				GachaProductDaoEntry gachaEntry = gachaProductDao.GetFirstMatchedEntry<GachaProductDaoEntry>(
									(GachaProductDaoEntry entry) => { return entry.ProductID == shopProductID; });

				if (gachaEntry != null)
				{
					var gachaModel = ModelFacade.Get<GachaModel>();

					// barnnerの情報を取得
					GachaPortalBannerMasterEntry bannerData = null;
					// Normal products find their banner by group key, and Box products find it by
					// their product's Class. Any other type leaves bannerData null, which sends a
					// user status of 0.
					if (gachaEntry.ProductType == ProductType.Normal)
					{
						bannerData = gachaModel.GetPortalBannerByGroupKey(gachaEntry.GroupKey);
					}
					else if (gachaEntry.ProductType == ProductType.Box)
					{
						var fluctuationsMasterEntry = gachaModel.GetProduct(gachaEntry.SakashoProductLabel);
						bannerData = gachaModel.GetBoxGachaPortalBannerByClass(fluctuationsMasterEntry.Class);
					}

					// ログ用のデータを作成
					CurrencyType? currencyType = gachaModel.GetCurrencyTypeBySakashoProductLabel(gachaEntry.SakashoProductLabel);
					InventoryItemType gachaInventoryItemType = null;
					if (currencyType.HasValue)
					{
						switch (currencyType.Value)
						{
							case CurrencyType.Gem:
								gachaInventoryItemType = InventoryItemType.Gem;
								break;
							case CurrencyType.Gold:
								gachaInventoryItemType = InventoryItemType.Gold;
								break;
							// Ticket gachas map labels Ticket3Normal to Ticket7Normal onto the
							// matching ticket item. Any other label leaves the item type null.
							case CurrencyType.Ticket:
								var productLabel = gachaModel.GetProductLabel(gachaEntry.SakashoProductLabel);
								if (productLabel.HasValue && productLabel.HasValue == true)
								{
									switch (productLabel.Value)
									{
										case ProductLabel.Ticket3Normal:
											gachaInventoryItemType = InventoryItemType.GachaTicket3;
											break;
										case ProductLabel.Ticket4Normal:
											gachaInventoryItemType = InventoryItemType.GachaTicket4;
											break;
										case ProductLabel.Ticket5Normal:
											gachaInventoryItemType = InventoryItemType.GachaTicket5;
											break;
										case ProductLabel.Ticket6Normal:
											gachaInventoryItemType = InventoryItemType.GachaTicket6;
											break;
										case ProductLabel.Ticket7Normal:
											gachaInventoryItemType = InventoryItemType.GachaTicket7;
											break;
									}
								}
								break;
							default:
								global::Debug.LogWarning("Unavailable currency type for useitemlog. " + currencyType);
								break;
						}
					}
					else
					{
						global::Debug.LogWarning("Unavailable currency type for useitemlog. " + currencyType);
					}

					// When no item type was resolved, control drops to the final warning, and
					// nothing is sent.
					if (gachaInventoryItemType != null)
					{
						global::Debug.Log("Send useitemlog as Gacha product. ID: " + shopProductID);
						// Sends the gacha entry's price under GACHA. The banner's Identification
						// is passed as the user status, or 0 when no banner was found.
						Send(gachaInventoryItemType, gachaInventoryItemType.ElementID, gachaEntry.Price, UsePurposeType.GACHA, bannerData != null ? (int)bannerData.Identification : 0);
						return;
					}
				}
			}

			// Reached when the DAO is null, no gacha entry matches, or the gacha currency could
			// not be mapped to an inventory item.
			global::Debug.LogWarning("failed to send use item hadoop log. shopProductID: " + shopProductID);
		}

		public override bool NeedCheck { get { return true; } }
		public override string SakashoLogLabel { get { return "USE_ITEM"; } }

		public uint UseItemType
		{
			get
			{
				return useItemType;
			}

			set
			{
				useItemType = value;
				// The setters below follow this pattern: store the field, then write the same
				// value to LogEntry under the key listed in logFields.
				LogEntry["use_item_type"] = useItemType;
			}
		}

		public uint UseItemId
		{
			get
			{
				return useItemId;
			}

			set
			{
				useItemId = value;
				LogEntry["use_item_id"] = useItemId;
			}
		}

		public UsePurposeType UseItemPurpose
		{
			get
			{
				return useItemPurpose;
			}

			set
			{
				useItemPurpose = value;
				// Enum.GetName gives the member name, so CARPENTER (9) is stored as "CARPENTER". A
				// value with no named member yields null.
				LogEntry["use_item_purpose"] = Enum.GetName(typeof(UsePurposeType), useItemPurpose);
			}
		}

		public uint Num
		{
			get
			{
				return num;
			}

			set
			{
				num = value;
				LogEntry["num"] = num;
			}
		}

		public uint QuestId
		{
			get
			{
				return questId;
			}

			set
			{
				questId = value;
				LogEntry["quest_id"] = questId;
			}
		}

		public int GachaId
		{
			get
			{
				return gachaId;
			}

			set
			{
				gachaId = value;
				LogEntry["gacha_id"] = gachaId;
			}
		}

		public int GachaHallId
		{
			get
			{
				return gachaHallId;
			}

			set
			{
				gachaHallId = value;
				LogEntry["gacha_hall_id"] = gachaHallId;
			}
		}

		public string UseItemName
		{
			get
			{
				return useItemName;
			}

			set
			{
				useItemName = value;
				LogEntry["use_item_name"] = useItemName;
			}
		}

		public string GachaName
		{
			get
			{
				return gachaName;
			}

			set
			{
				gachaName = value;
				LogEntry["gacha_name"] = gachaName;
			}
		}

		public string GachaHallName
		{
			get
			{
				return gachaHallName;
			}

			set
			{
				gachaHallName = value;
				LogEntry["gacha_hall_name"] = gachaHallName;
			}
		}

		public int GachaUserStatus
		{
			get
			{
				return gachaUserStatus;
			}

			set
			{
				gachaUserStatus = value;
				LogEntry["gacha_user_status"] = gachaUserStatus;
			}
		}

		public uint Rarity
		{
			get
			{
				return rarity;
			}
			set
			{
				rarity = value;
				LogEntry["rarity"] = rarity;
			}
		}

		/// <summary>
		/// Returns the same list instance every time, so a caller that changes it changes the keys
		/// for this log.
		/// </summary>
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
	}
}
