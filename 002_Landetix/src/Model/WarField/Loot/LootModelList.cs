/*
 * Groups the rewards of one war field: the full list of loot models plus references to the clear
 * reward, the evaluation reward and the luck bonus rewards. The Set*Dropped methods and DropAll
 * mark rewards as dropped, and OpenAllDropped then opens every dropped reward. SendHadoopLog
 * reports the dropped rewards and the capture outcome of each capturable enemy. While reporting,
 * it updates that enemy's capture history: a success adds one and clears the fail count, and a
 * fail adds one fail.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField.Preparation;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.HadoopLogs;
using Landetix.Model.Item;

namespace Landetix.Model.WarField.Loot {
    /// <summary>
    /// 戦場の報酬をまとめるクラス
    /// </summary>
    public class LootModelList {
        private List<ILootModel> lootModelList;

        // クリア報酬モデル
        private ILootModel clearReward;

        // 評価報酬モデル
        private ILootModel evaluationReward;

        // ラックボーナス報酬モデルリスト
        private List<ILootModel> luckBonusRewards;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="lootModelList">報酬モデル</param>
        /// <param name="clearReward">クリアモデル</param>
        /// <param name="evaluationReward">評価報酬のモデル</param>
        /// <param name="luckBonusRewards">ラックボーナス報酬のモデルリスト</param>
        public LootModelList(List<ILootModel> lootModelList, ILootModel clearReward, ILootModel evaluationReward, List<ILootModel> luckBonusRewards) {
            // The list is kept as given, not copied, and LootModels hands back the same instance.
            this.lootModelList = lootModelList;
            this.clearReward = clearReward;
            this.evaluationReward = evaluationReward;
            this.luckBonusRewards = luckBonusRewards;
        }

        /// <summary>
        /// 報酬モデルを取得する。
        /// </summary>
        public List<ILootModel> LootModels {
            get {
                return lootModelList;
            }
        }

        /// <summary>
        /// ドロップしていたものを開ける
        /// </summary>
        public void OpenAllDropped() {
            // For models built on LootModelBase, Open returns early once a reward is opened, so a
            // second call gives nothing again.
            lootModelList.ForEach((ILootModel loot) => {
                if (loot.Dropped) {
                    loot.Open();
                }
            });
        }

        /// <summary>
        /// ハドゥープのログに送信
        /// </summary>
        public void SendHadoopLog(long sessionID, uint scenarioID, uint warFieldID, string warFieldTitle, bool isCleared) {
            lootModelList.ForEach((ILootModel loot) => {
                if (loot.Dropped) {
                    loot.SendHadoopLog(sessionID, scenarioID, warFieldID, warFieldTitle, isCleared);
                }
            });
            //捕縛送信
            var capturedLoots = ContainsCaptureLoot();
            var enemyUnits = new EnemyUnits(warFieldID);
            //捕縛がない場合
            if (enemyUnits.HasCaptureEnemy() == false) {
                Debug.Log("no capture enemy");
                return;
            }
            //捕縛がある場合
            enemyUnits.CapturableEnemies().ForEach((uint characterID) => {
                CaptureLog logInstance = new CaptureLog((int)sessionID, (int)scenarioID, (int)warFieldID, (int)characterID);
                // A capture loot matches when its first gift's element ID equals the character ID.
                // Find takes the first match.
                var capturedLoot = capturedLoots.Find((ILootModel loot) => {
                    return loot.Gift.ElementID == characterID;
                });
                UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel = null;
                // 捕縛報酬が存在しない時
                if (capturedLoot == null) {
                    // Having no capture loot for this character counts as a failed capture, with
                    // Result 1.
                    logInstance.Result = 1;
                    //nullの場合ローカルにデータが存在しないので、DBから取る
                    var enemy = enemyUnits.GetCaptureEnemy(characterID);
                    if (enemy != null) {
                        userEnemyCaptureHistoryModel = GetUserEnemyCaptureHistoryModel(warFieldID, enemy.EnemyID);
                    }

                } else {
                    userEnemyCaptureHistoryModel = GetUserEnemyCaptureHistoryModel(warFieldID, capturedLoot.UserLootData.EnemyID);
                    // A capture loot that was not dropped also counts as a fail; only a dropped
                    // one gives Result 0. For example, with capturable characters 101 and 205, a
                    // dropped capture loot for 101 and none for 205, character 101 logs 0 and 205
                    // logs 1.
                    if (!capturedLoot.Dropped) {
                        logInstance.Result = 1;
                    } else {
                        logInstance.Result = 0;
                    }
                }
                // History counts change on every call of this method and are skipped only when no
                // capture enemy was found for the character.
                if (userEnemyCaptureHistoryModel != null) {
                    if (logInstance.Result == 0) {
                        userEnemyCaptureHistoryModel.AddSuccessCount();
                        userEnemyCaptureHistoryModel.ResetFailCount();
                    } else {
                        userEnemyCaptureHistoryModel.AddFailCount();
                    }
                }

                // The log is sent for every capturable character, whether or not its history was
                // updated.
                logInstance.Send();
            });
        }

        /// <summary>
        /// UserEnemyCaptureHistoryModelを取得する
        /// </summary>
        /// <returns>UserEnemyCaptureHistoryModel</returns>
        private UserEnemyCaptureHistoryModel GetUserEnemyCaptureHistoryModel(uint warFieldID, uint enemyID) {
            UserEnemyCaptureHistoryModel userEnemyCaptureHistoryModel = null;
            var userEnemyCaptureHistoryData = TeldaRel.Transaction.Dao.GetInstance<UserEnemyCaptureHistoryData>();
            // The history entry is looked up by enemy ID alone.
            var userEnemyCaptureHistoryDataEntry = userEnemyCaptureHistoryData.FindByWarFieldEnemyID(enemyID);
            userEnemyCaptureHistoryModel = new UserEnemyCaptureHistoryModel(userEnemyCaptureHistoryDataEntry);
            return userEnemyCaptureHistoryModel;
        }

        /// <summary>
        /// 捕縛アイテムが配布されているか？
        /// </summary>
        public List<ILootModel> ContainsCaptureLoot() {
            List<ILootModel> capturedLoot = new List<ILootModel>();
            lootModelList.ForEach((ILootModel loot) => {
                //捕縛は取得済みか？
                if (loot.Type == LootMasterEntry.LootType.WarFieldCaptureCharacter) {
                    capturedLoot.Add(loot);
                }
            });
            return capturedLoot;
        }

        /// <summary>
        /// 評価報酬のモデルリストにドロップフラグをたてる
        /// </summary>
        public void SetEvaluationRewardDropped() {
            if (evaluationReward == null) {
                Debug.LogWarning("評価報酬の設定無し");
                return;
            }
            // Reward-specific drops all use order 0; only DropAll numbers rewards.
            evaluationReward.Drop(0u);
        }

        /// <summary>
        /// クリア報酬のモデルリストにドロップフラグをたてる
        /// </summary>
        public void SetClearRewardDropped() {
            if (clearReward == null) {
                Debug.LogWarning("clear報酬の設定無し");
                return;
            }
            clearReward.Drop(0u);
        }

        /// <summary>
        /// ラックボーナス報酬モデルリストにドロップフラグをたてる
        /// </summary>
        public void SetLuckBonusRewardDropped() {
            if (luckBonusRewards == null || luckBonusRewards.Count == 0) {
                Debug.Log("運報酬無し");
                // 運報酬モデルが存在しない場合はフラグをたてない
                return;
            }

            // Every luck bonus reward is marked, each with order 0.
            luckBonusRewards.ForEach((ILootModel loot) => {
                loot.Drop(0u);
            });
        }

        /// <summary>
        /// 報酬をすべてDroppedにする
        /// </summary>
        public void DropAll() {
            // Orders follow list position, so three rewards get 0, 1 and 2. Rewards that were
            // already dropped are renumbered.
            uint dropOrder = 0;
            lootModelList.ForEach((ILootModel loot) => {
                loot.Drop(dropOrder);
                dropOrder++;
            });
        }

        public override string ToString() {
            var lootModelListString = string.Empty;
            lootModelList.ForEach((ILootModel loot) => {
                // Appends each model's text after a lootModel: prefix, with no separator between
                // models.
                lootModelListString += "lootModel:" + loot.ToString();
            });
            return string.Format("[LootModelList:]" + lootModelListString);
        }
    }
}
