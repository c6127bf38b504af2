/*
 * Runs the reward and event lotteries drawn for a war field and stores each result as an entry in
 * player data stores. The constructor takes the war field model and enemy units, fetches the loot,
 * event pre-lot and event trigger stores from HeapManager, and splits the field's event masters
 * into all events and get-loot events. Lot calls each draw in a fixed order: enemy loot and
 * capture through EnemyUnits, then pre-lot groups, trigger groups, event loot, and clear,
 * evaluation and luck rewards. Draws only append entries; Reset empties the three stores.
 */
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Landetix.Model.WarField.Preparation
{
    public class WarFieldPreparationModel
    {
        WarFieldModel warFieldModel;
        EnemyUnits enemyUnits;
        
        UserLootData userLootDataDao;
        UserWarFieldEventPreLotData userWarFieldEventPreLotDataDao;
        UserWarFieldEventTriggerLotData userWarFieldEventTriggerLotDataDao;

        /// <summary>
        /// Builds enemy units from the war field's own ID; the next overload takes an explicit
        /// enemy unit set instead.
        /// </summary>
        public WarFieldPreparationModel(WarFieldModel warFieldModel) : this(warFieldModel, new EnemyUnits(warFieldModel.ID))
        {
        }
        
        public WarFieldPreparationModel(WarFieldModel warFieldModel, WarFieldEnemyUnitSet enemyUnitSet) : this(warFieldModel, new EnemyUnits(enemyUnitSet))
        {
        }
        
        public WarFieldPreparationModel(WarFieldModel warFieldModel, EnemyUnits enemyUnits)
        {
            this.warFieldModel = warFieldModel;
            this.enemyUnits = enemyUnits;

            // These stores receive every result drawn below and are held for the model's lifetime,
            // while Reset looks them up again.
            this.userLootDataDao = (UserLootData)TeldaRel.Transaction.HeapManager.Get(typeof(UserLootData).ToString());
            this.userWarFieldEventPreLotDataDao = (UserWarFieldEventPreLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventPreLotData).ToString());
            this.userWarFieldEventTriggerLotDataDao = (UserWarFieldEventTriggerLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventTriggerLotData).ToString());

            this.getLootWarFieldEventMasters = new List<WarFieldEventMasterEntry>();
            this.allWarFieldEventMasters = new List<WarFieldEventMasterEntry>();
            WarFieldEventMaster warFieldEventMaster = (WarFieldEventMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldEventMaster).ToString());
            // Every event of this war field goes into the full list used by the pre-lot and
            // trigger draws; only GetLoot-type events also go into the list used by
            // LotWarFieldEventLoot.
            warFieldEventMaster.FindByWarFieldID(this.warFieldModel.ID).ForEach((eventMaster) => {
                if(eventMaster.Type == (uint)WarFieldEventMaster.WarFieldEventType.GetLoot) {
                    this.getLootWarFieldEventMasters.Add(eventMaster);
                }
                this.allWarFieldEventMasters.Add(eventMaster);
            });
        }
		
        /// <summary>
        /// 各ロットを一斉実行
        /// </summary>
        /// <param name="deckTotalLuck">デッキの合計Luck</param>
        /// <param name="helperLuck">助っ人のLuck</param>
        public void Lot(uint deckTotalLuck, uint helperLuck)
        {
            // Nothing is cleared before drawing, so calling Lot twice appends a second set of
            // loot, pre-lot and trigger entries unless Reset runs in between.
            this.LotBattleLoot();
            this.LotCaptureLoot();
            this.LotWarFieldEventPreLot();
            this.LotTriggerGroup();
            this.LotWarFieldEventLoot();
            this.LotClearReward();
            this.LotEvaluationReward();
            this.LotLuckBonusReward(deckTotalLuck, helperLuck);
        }
		
        /// <summary>
        /// ボーナス付きの戦闘ロット
        /// </summary>
        public void LotBattleLootWithBonus(int maxDropCount, int bonusDropCount)
        {
            // Not called from Lot; enemy loot drawn here goes through EnemyUnits.LotLootWithBonus
            // with the two given counts instead of LotLoot.
            this.enemyUnits.LotLootWithBonus(maxDropCount, bonusDropCount);
        }

        private void LotBattleLoot()
        {
            Debug.Log("LotBattleLoot");
            this.enemyUnits.LotLoot();
        }

        /// <summary>
        /// 捕獲ロット
        /// </summary>
        private void LotCaptureLoot()
        {
            Debug.Log("LotCaptureLoot");
            this.enemyUnits.LotCapture();
        }

        private List<WarFieldEventMasterEntry> getLootWarFieldEventMasters;
        private List<WarFieldEventMasterEntry> allWarFieldEventMasters;

        /// <summary>
        /// Pairs an event with its pre-lot weight, scaled so a master rate of 10000 becomes 1.0.
        /// </summary>
        private class EventPreLotData
        {
            public WarFieldEventMasterEntry EventMaster { get; set; }
            public float Value { get; set; }
        }

        private void LotWarFieldEventPreLot()
        {
            // Maps a pre-lot group number to how many draws to make in that group; when empty or
            // null no pre-lot draw happens.
            var preLotCounts = this.warFieldModel.EventPreLotCount;
            if(preLotCounts == null || preLotCounts.Count == 0) {
                return;
            }

            var preLotDataListByGroup = new Dictionary<uint, List<EventPreLotData>>();

            var accumRateByGroup = new Dictionary<uint, float>();
            allWarFieldEventMasters.ForEach((eventMaster) => {
                var preLotGroup = eventMaster.PreLotGroup;
                var preLotRate = eventMaster.PreLotRate;
                // Events lacking either a group or a rate take no part in pre-lotting.
                if(preLotGroup.HasValue == false || preLotRate.HasValue == false) {
                    return;
                }
                var groupNo = preLotGroup.Value;
                if(accumRateByGroup.ContainsKey(groupNo) == false)accumRateByGroup.Add(groupNo, 0f);
                // Sums scaled rates per group; e.g. rates 3000 and 7000 give weights 0.3 and 0.7
                // and a group total of 1.0.
                accumRateByGroup[groupNo] += preLotRate.Value / 10000f;
                var lotData = new EventPreLotData() {
                    EventMaster = eventMaster,
                    Value = preLotRate.Value / 10000f
                };

                if(preLotDataListByGroup.ContainsKey(groupNo) == false)preLotDataListByGroup.Add(groupNo, new List<EventPreLotData>());
                preLotDataListByGroup[groupNo].Add(lotData);
            });

            var eventPreLotDatas = new List<EventPreLotData>();

            foreach(var kvp1 in preLotCounts) {
                var group = kvp1.Key;
                var count = kvp1.Value;
                // Groups named in the counts but with no eligible event are skipped.
                if(accumRateByGroup.ContainsKey(group) == false) {
                    continue;
                }
                var accumRate = accumRateByGroup[group];
                // Draws without replacement: each pass picks one remaining event by weight, then
                // drops its weight from the total and removes it from the list, so an event is
                // selected at most once per group and, once the list is empty, further passes
                // select nothing.
                for(; count > 0; count -- ) {
                    float seed1 = UnityEngine.Random.Range(0f, accumRate);
                    var accum = 0f;
                    EventPreLotData selectedPreLotData1 = null;
                    // Walks cumulative weights until the seed falls under them; with weights 0.3
                    // and 0.7 and seed 0.5, the first event reaches 0.3 and is passed, the second
                    // reaches 1.0 and is chosen.
                    foreach(var preLotData in preLotDataListByGroup[group]) {
                        accum += preLotData.Value;
                        if(seed1 <= accum) {
                            selectedPreLotData1 = preLotData;

                            //実行率計算
                            var rate = preLotData.EventMaster.Rate.HasValue == false ? 1f : ( preLotData.EventMaster.Rate.Value / 10000f );

                            //実行
                            var seed2 = UnityEngine.Random.Range(0f, 1f);
                            // The chosen event is kept only if a second roll passes its Rate
                            // (10000 meaning 1.0, a missing Rate also 1.0); it leaves the pool
                            // either way.
                            if(seed2 <= rate) {
                                eventPreLotDatas.Add(preLotData);
                            }

                            // Shrinks the seed range to match the pool, so the next draw only
                            // spans events still in the list.
                            accumRate -= preLotData.Value;
                            break;
                        }
                    }

                    if(selectedPreLotData1 != null) {
                        preLotDataListByGroup[group].Remove(selectedPreLotData1);
                    }
                }
            }

            // Kept events are written only after every group is drawn, one entry per event ID.
            eventPreLotDatas.ForEach((preLotData) => {
                var entry = new UserWarFieldEventPreLotDataEntry(preLotData.EventMaster.ID);
                this.userWarFieldEventPreLotDataDao.InsertEntry(entry);
            });
        }

        private class EventTriggerLotData
        {
            public WarFieldEventMasterEntry EventMaster { get; set; }
            public float Value { get; set; }
        }

        /// <summary>
        /// Picks exactly one event per trigger group and side, weighted by TriggerWeight; events
        /// with trigger group 0 are left out. Unlike pre-lotting there is no draw count and no
        /// second Rate roll.
        /// </summary>
        private void LotTriggerGroup()
        {
            var triggerLotDataListByGroup = new Dictionary<uint, Dictionary<uint, List<EventTriggerLotData>>>();

            var accumRateByGroup = new Dictionary<uint, Dictionary<uint, float>>();
            allWarFieldEventMasters.ForEach((eventMaster) => {
                var triggerGroup = eventMaster.TriggerGroup;
                var triggerSide = eventMaster.TriggerSide;
                var triggerWeight = eventMaster.TriggerWeight;

                if(triggerGroup == 0) {
                    return;
                }

                if(accumRateByGroup.ContainsKey(triggerGroup) == false)accumRateByGroup.Add(triggerGroup, new Dictionary<uint, float>());
                if(accumRateByGroup[triggerGroup].ContainsKey(triggerSide) == false)accumRateByGroup[triggerGroup].Add(triggerSide, 0);
                // Weights are summed separately per side within a group, so each side forms its
                // own pool.
                accumRateByGroup[triggerGroup][triggerSide] += (float)triggerWeight;
                var lotData = new EventTriggerLotData() {
                    EventMaster = eventMaster,
                    Value = (float)triggerWeight
                };

                if(triggerLotDataListByGroup.ContainsKey(triggerGroup) == false)triggerLotDataListByGroup.Add(triggerGroup, new Dictionary<uint, List<EventTriggerLotData>>());
                if(triggerLotDataListByGroup[triggerGroup].ContainsKey(triggerSide) == false)triggerLotDataListByGroup[triggerGroup].Add(triggerSide, new List<EventTriggerLotData>());
                triggerLotDataListByGroup[triggerGroup][triggerSide].Add(lotData);
            });

            var eventTriggerLotDatas = new List<EventTriggerLotData>();

            foreach(var kvp1 in triggerLotDataListByGroup) {
                var group = kvp1.Key;
                var triggerLotData1 = kvp1.Value;
                if(accumRateByGroup.ContainsKey(group) == false) {
                    continue;
                }

                foreach(var kvp2 in triggerLotData1) {
                    var side = kvp2.Key;
                    var triggerLotData2 = kvp2.Value;
                    if(accumRateByGroup[group].ContainsKey(side) == false) {
                        continue;
                    }
                    
                    var accumRate = accumRateByGroup[group][side];
                    // With weights 1 and 3 the range is 0 to 4; a seed of 2.5 passes the first
                    // event at 1 and selects the second at 4. If every weight is 0 the seed is 0
                    // and the first listed event is chosen.
                    float seed1 = UnityEngine.Random.Range(0f, accumRate);
                    var accum = 0f;
                    foreach(var triggerLotData in triggerLotData2) {
                        accum += triggerLotData.Value;
                        if(seed1 <= accum) {
                            eventTriggerLotDatas.Add(triggerLotData);
                            break;
                        }
                    }
                }
            }

            eventTriggerLotDatas.ForEach((triggerLotData) => {
                // Each entry records the group, the side and the chosen event ID.
                var entry = new UserWarFieldEventTriggerLotDataEntry(triggerLotData.EventMaster.TriggerGroup, triggerLotData.EventMaster.TriggerSide, triggerLotData.EventMaster.ID);
                this.userWarFieldEventTriggerLotDataDao.InsertEntry(entry);
            });
        }

        private void LotWarFieldEventLoot()
        {
            this.getLootWarFieldEventMasters.ForEach((eventMaster) => {
                // GetLoot events roll independently of each other; a Rate of 2500 gives a 0.25
                // chance, and a missing Rate counts as 1.0.
                float lootRate = !eventMaster.Rate.HasValue ? 1.0f : (eventMaster.Rate.Value / 10000.0f);
                if(UnityEngine.Random.Range(0f, 1f) < lootRate) {
                    // The entry pairs the event ID with that event's LootID.
                    UserLootDataEntry userLootDataEntry = new UserLootDataEntry(eventMaster.ID, eventMaster.LootID);
                    this.userLootDataDao.InsertEntry(userLootDataEntry);
                }
            });
        }

        /// <summary>
        /// クリア報酬ロット
        /// </summary>
        public void LotClearReward()
        {
            Debug.Log("LotClearReward");
            // A war field without a clear reward lottery stores nothing.
            if(warFieldModel.ClearRewardLottery == null) {
            	Debug.Log("ClearRewardLottery is Null");
            	return;
            }

            // A null result is a miss and stores nothing; a hit is stored as a ClearReward entry
            // holding the loot master ID.
            LootMasterEntry lootMasterEntry = warFieldModel.ClearRewardLottery.Lot();
            if(lootMasterEntry != null) {
            	Debug.Log("クリア報酬" + lootMasterEntry);
            	UserLootDataEntry userLootDataEntry = new UserLootDataEntry(UserLootDataEntry.LootDropType.ClearReward, lootMasterEntry.ID);
            	this.userLootDataDao.InsertEntry(userLootDataEntry);
            } else {
            	Debug.Log("クリア報酬はずれ");
            }
        }

        /// <summary>
        /// 評価報酬ロット
        /// </summary>
        public void LotEvaluationReward()
        {
            Debug.Log("LotEvaluationReward");
            if(warFieldModel.EvaluationRewardLottery == null) {
            	Debug.Log("EvaluationRewardLottery is Null");
            	return;
            }

            // Works like the clear reward, but a hit is stored with the EvaluationReward drop
            // type.
            LootMasterEntry lootMasterEntry = warFieldModel.EvaluationRewardLottery.Lot();
            if(lootMasterEntry != null) {
            	Debug.Log("評価報酬" + lootMasterEntry);

            	UserLootDataEntry userLootDataEntry = new UserLootDataEntry(UserLootDataEntry.LootDropType.EvaluationReward, lootMasterEntry.ID);
            	this.userLootDataDao.InsertEntry(userLootDataEntry);
            } else {
            	Debug.Log("評価報酬はずれ");
            }
        }

        /// <summary>
        /// Luck報酬ロット
        /// </summary>
        /// <param name="deckTotalLuck">デッキの合計Luck</param>
        /// <param name="helperLuck">助っ人のLuck</param>
        public void LotLuckBonusReward(uint deckTotalLuck, uint helperLuck)
        {
            if(warFieldModel.LuckBonusRewardLottery == null) {
            	Debug.Log("LuckBonusRewardLottery is Null");
            	return;
            }

            // LuckBonusNum is the number of independent rolls below; 0 means no luck reward at
            // all.
            if(warFieldModel.LuckBonusNum == 0) {
            	Debug.Log("LuckBonusNum is 0");
            	return;
            }

            float dropRate = this.GetLuckBonusDropRate(deckTotalLuck, helperLuck);

            Debug.Log("dropRate: " + dropRate);

            // Each roll draws a seed from 0 to 100 and succeeds when the drop rate, a percentage,
            // is at least the seed; every success draws the luck lottery once, and a null draw
            // stores nothing.
            for(var i = 1; i <= warFieldModel.LuckBonusNum; i++) {
                var seed = UnityEngine.Random.Range(0f, 100f);
                Debug.Log("Seed:" + seed);
                if(dropRate >= seed) {
            		Debug.Log("luck bonus dropped: " + i);
                    LootMasterEntry lootMasterEntry = warFieldModel.LuckBonusRewardLottery.Lot();
                    if(lootMasterEntry != null) {
			            Debug.Log("Luck Bonus: " + i + "" + lootMasterEntry);
			            UserLootDataEntry userLootDataEntry = new UserLootDataEntry(UserLootDataEntry.LootDropType.LuckReward, lootMasterEntry.ID);
			            this.userLootDataDao.InsertEntry(userLootDataEntry);
		            }
                }
            }
        }

        /// <summary>
        /// LuckBonusのドロップ率を算出
        /// </summary>
        private float GetLuckBonusDropRate(uint deckTotalLuck, uint helperLuck)
        {
            // Helper luck counts triple but is capped at 30 first, so it adds at most 90; the
            // combined value is then capped at 300.
            helperLuck = (uint)Mathf.Clamp((int)helperLuck, 0, 30);
            var maxLuck = 300;
            var luck = deckTotalLuck + 3 * helperLuck;
            luck = Math.Min((uint)maxLuck, luck);
            float result = 0;
            // For luck up to 10 this first formula is the one returned; e.g. luck 10 gives about
            // 0.71.
            result = (float)Math.Pow(luck / 100f / 290f, 0.62) * 100.0f;

            if(luck <= 10) return result;

            // Above 10 the rate is ((luck - 10) / 290) ^ 0.62 as a percentage: deck 100 with
            // helper 50 clamps the helper to 30, gives luck 190 and a rate of about 74.4; luck 300
            // gives 100.
            result = (float)Math.Pow((luck-10) / 290f, 0.62) * 100.0f;

            return result;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
        	//Loot
        	UserLootData userLootDataDao = (UserLootData)TeldaRel.Transaction.HeapManager.Get(typeof(UserLootData).ToString());
        	// The predicate matches everything, so every entry is removed; a store that
        	// HeapManager returns as null is skipped.
        	if(userLootDataDao != null) userLootDataDao.RemoveMatchedEntries<UserLootDataEntry>((entry)=>true);

            UserWarFieldEventPreLotData userWarFieldEventPreLotDataDao = (UserWarFieldEventPreLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventPreLotData).ToString());
            if(userWarFieldEventPreLotDataDao != null) userWarFieldEventPreLotDataDao.RemoveMatchedEntries<UserWarFieldEventPreLotDataEntry>((entry)=>true);

            UserWarFieldEventTriggerLotData userWarFieldEventTriggerLotDataDao = (UserWarFieldEventTriggerLotData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWarFieldEventTriggerLotData).ToString());
            if(userWarFieldEventTriggerLotDataDao != null) userWarFieldEventTriggerLotDataDao.RemoveMatchedEntries<UserWarFieldEventTriggerLotDataEntry>((entry)=>true);
        }
    }
}
