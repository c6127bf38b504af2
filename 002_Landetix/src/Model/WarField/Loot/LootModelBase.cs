/*
 * Holds one reward: its master entry, the player's loot record and the gift bundle the reward
 * hands out. Drop and Return set the Dropped flag and order on the user loot entry. Open gives the
 * gifts once and raises NotifyOpenLoot with the first gift, and the SendHadoopLog overloads report
 * that first gift to the logs. Some members that read userLootData fall back to false or 0 when it
 * is null, while others use it directly. Subclasses can replace Grade, Type, Gift, DropType, Open
 * and IsNew.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;
using System;
using UnityEngine;
using Landetix.HadoopLogs;

namespace Landetix.Model.WarField.Loot {
    /// <summary>
    /// 報酬基底クラス
    /// </summary>
    public class LootModelBase : ILootModel {
        /// <summary>
        /// Starts with an empty handler, so Open can raise the event without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action<AbstractGiftModel> NotifyOpenLoot = (AbstractGiftModel a) => {};

        protected LootMasterEntry lootMaster;
        protected GiftBundleListModel giftsModel;
        protected UserLootDataEntry userLootData;

        /// <summary>
        /// Set by Open so that the same instance never gives its gifts twice.
        /// </summary>
        protected bool isOpened;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LootModelBase() {}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="lootMaster">Loot マスター データ エントリ</param>
        /// <param name="userLootData">User Loot データ エントリ</param>
        public LootModelBase(LootMasterEntry lootMaster, UserLootDataEntry userLootData) {
            this.lootMaster = lootMaster;
            this.userLootData = userLootData;

            // The gift bundle comes from the master's GiftID, so this constructor needs a non-null
            // lootMaster.
            var giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftID(lootMaster.GiftID);
            this.giftsModel = giftBundleListModel;
        }


        // プレゼントリストを参照する。
        public GiftBundleListModel Gifts {
            get {
                return giftsModel;
            }
        }

        // 報酬のグレードを取得する。
        public virtual LootMasterEntry.LootGrade Grade {
            get {
                return lootMaster.Grade;
            }
        }

        // プレゼントのモデルを参照する。
        public virtual AbstractGiftModel Gift {
            get {
                return giftsModel.GetFirstGiftModel();
            }
        }

        // ボーナスフラグを参照する。
        public bool IsBonus {
            get {
                return userLootData != null ? userLootData.IsBonus : false;
            }
        }


        // ドロップフラグを参照する。
        public bool Dropped {
            get {
                return userLootData != null ? userLootData.Dropped : false;
            }
        }

        // UserLootDataを参照する。
        public UserLootDataEntry UserLootData {
            get {
                // Unlike IsBonus, Dropped and DropOrder, which fall back to false or 0, this
                // throws when there is no user loot entry.
                if (userLootData == null) {
                    throw new Exception("no userLootData");
                }
                return userLootData;
            }
        }

        // ドロップ順番を参照する。
        public uint DropOrder {
            get {
                return userLootData != null ? userLootData.DropOrder : 0;
            }
        }

        /// <summary>
        /// 報酬タイプを取得する。
        /// </summary>
        /// <value>報酬タイプ</value>
        public virtual LootMasterEntry.LootType Type {
            get {
                return lootMaster.Type;
            }
        }


        /// <summary>
        /// ドロップ方法を取得する
        /// </summary>
        /// <value>ドロップ方法</value>
        public virtual UserLootDataEntry.LootDropType DropType {
            get {
                // Reads userLootData directly, with no null fallback.
                return userLootData.DropType;
            }
        }


        /// <summary>
        /// ドロップさせる
        /// </summary>
        /// <param name="dropOrder">ドロップ順番</param>
        public void Drop(uint dropOrder) {
            // Changes the entry object itself, so every holder of the same UserLootDataEntry sees
            // it as dropped.
            userLootData.Dropped = true;
            userLootData.DropOrder = dropOrder;
        }


        // リターン
        public void Return() {
            // Reverses Drop: clears the flag and resets the order to 0.
            userLootData.Dropped = false;
            userLootData.DropOrder = 0;
        }

        /// <summary>
        /// 報酬を開ける
        /// </summary>
        public virtual void Open() {
            // Repeat calls return here, so the gifts are given and the event raised at most once
            // per instance.
            if (isOpened) {
                return;
            }
            // Gifts are given first, so event handlers run only after Give has returned.
            giftsModel.Give();

            NotifyOpenLoot(giftsModel.GetFirstGiftModel());
            isOpened = true;
        }

        /// <summary>
        /// ハドゥープのログに送信
        /// </summary>
        public void SendHadoopLog(long sessionID, uint scenarioID, uint warFieldID, string warFieldTitle, bool isCleared) {
            // Both logs carry only the first gift's type, element ID and amount. isCleared is sent
            // as 1 or 0, and the source is marked as a battle prize.
            int isClearedInt = isCleared ? 1 : 0;
            Debug.Log("warFieldID:" + warFieldID + "isCleared: " + isClearedInt + "itemType:" + giftsModel.GetFirstGiftModel().ItemType.TypeID + "itemID:" + giftsModel.GetFirstGiftModel().ElementID + giftsModel.GetFirstGiftModel().Amount);
            QuestGetItemLog logInstance = new QuestGetItemLog(sessionID, scenarioID, warFieldID, warFieldTitle, isClearedInt, (int)giftsModel.GetFirstGiftModel().ItemType.TypeID, (int)giftsModel.GetFirstGiftModel().ElementID, (int)giftsModel.GetFirstGiftModel().Amount);
            GetItemLog getItemLog = new GetItemLog((int)giftsModel.GetFirstGiftModel().ItemType.TypeID, (int)giftsModel.GetFirstGiftModel().ElementID, GetItemLog.ItemFromType.BATTLE_PRIZE, (int)giftsModel.GetFirstGiftModel().Amount, giftsModel.GetFirstGiftModel().ItemModel.ItemName);
            getItemLog.Send();
            logInstance.Send();
        }
        /// <summary>
        /// 挑戦ドロップアイテムをハドゥープのログに送信
        /// </summary>
        /// <param name="userWarFieldChainDataEntry">ユーザ戦場チェインデータエントリ</param>
        public void SendHadoopLog(UserWarFieldChainDataEntry userWarFieldChainDataEntry) {
            // Same reporting for a challenge war field. The chain data entry replaces the session,
            // scenario and title values, and the source becomes CHALLENGE_WAR_FIELD.
            var logInstance = ChallengeWarFieldGetItemLog.Create(userWarFieldChainDataEntry, giftsModel.GetFirstGiftModel().ElementID, giftsModel.GetFirstGiftModel().Amount, giftsModel.GetFirstGiftModel().ItemType.TypeID);
            GetItemLog getItemLog = new GetItemLog((int)giftsModel.GetFirstGiftModel().ItemType.TypeID, (int)giftsModel.GetFirstGiftModel().ElementID, GetItemLog.ItemFromType.CHALLENGE_WAR_FIELD, (int)giftsModel.GetFirstGiftModel().Amount, giftsModel.GetFirstGiftModel().ItemModel.ItemName);
            getItemLog.Send();
            logInstance.Send();
        }

        /// <summary>
        /// 新規入手かどうか
        /// </summary>
        public virtual bool IsNew() {
            // With no gift bundle, a reward never counts as new. Otherwise the first gift decides.
            if (giftsModel != null) {
                return giftsModel.GetFirstGiftModel().IsNew();
            }
            return false;
        }

        /// <summary>
        /// ToStringでデバック
        /// </summary>
        /// <returns>デバック</returns>
        public override string ToString() {
            // Reads UserLootData and DropType, so it needs a user loot entry.
            return string.Format("[LootModelBase: Gifts={0}, Grade={1}, Gift={2}, IsBonus={3}, Dropped={4}, UserLootData={5}, Type={6}, DropType={7}]", Gifts, Grade, Gift, IsBonus, Dropped, UserLootData, Type, DropType);
        }
    }
}
