/*
 * Collects per-battle statistics for a war-field player: continue counters, unit and life totals
 * per side, reinforcements, skill use, visited grid cells and helper characters. Update methods
 * recompute values from a deck, while InvokeSkill, VisitArea and AddHelper are called as events
 * happen. LoadSaveData fills the object from a saved StatisticData. ToSaveData turns it back into
 * one, with uint and byte keys written as strings and empty maps written as null. Only some maps
 * are cleared on load, so calling LoadSaveData on a fresh instance gives the expected state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model.Player{
    public class Statistic {
        // 継続使用回数
        public UInt32 RecoverEmptyLifeWithUnitsAlive { get; set; }
        public UInt32 RecoverEmptyLifeWithoutUnitsAlive { get; set; }
        /// <summary>
        /// Together with the two recover counters above, this makes up TotalContinueCount.
        /// </summary>
        public UInt32 ExtendRound { get; set; }
        // 対象マス数
        public UInt32 TargetAreaCount { get; set; }
        // 占領済み対象マス数
        public UInt32 OccupatedTargetAreaCount { get; set; }
        // 死亡ユニット数
        public UInt32 DeadUnitCount { get; set; }
        // 消費ジェム量
        public UInt32 ConsumedGemAmount { get; set; }
        // 初回攻略
        public Boolean IsAlreadyCleared { get; set; }
        // 運合計
        public uint? Luck { get; set; }
        // 名誉値（神髄値）の変化前
        public uint? HonorBeforeResult { get; set; }
        // 名誉値（神髄値）の変化後
        public uint? HonorAfterResult { get; set; }
        // 勝利サイド
        public uint? WinnerSide { get; set; }
        // 作戦結果評価
        public uint? Evaluation { get; set; }
        // 作戦攻略条件ID
        public uint? AccomplishedWinConditionType { get; set; }
        // 作戦回数制限
        public uint? RemainingRound { get; set; }
        // 自動戦闘使用
        public Boolean IsAutoUsed { get; set; }
        // Skip使用
        public Boolean IsSkipBattleUsed { get; set; }
        // デッキ内キャラクターの最大レアリティ
        public uint MaxRarity { get; private set; }
        // 残存ユニット数(key:side)
        public Dictionary<uint, uint> RemainingUnitCountMap {get; set;}
        // 残存兵数(key:side)
        public Dictionary<uint, uint> RemainingLifeMap {get; set;}
        // 増援数(key:side)
        public Dictionary<uint, List<uint>> ReinforcementsMap {get; set;}
        // スキル発動回数
        public Dictionary<uint, int> SkillInvocationCountMap {get; set;}
        // マス訪問回数
        public Dictionary<byte, Dictionary<byte, uint>> AreaVisitCountMap {get; set;}

        // ヘルパー
        private List<UserWarFieldSessionDataEntry.Helper> helpers;

        // Property
        public uint TotalContinueCount {
            // Sum of the three continue counters; for example 1 + 2 + 0 gives 3. The addition is
            // unsigned 32-bit.
            get {
                return RecoverEmptyLifeWithUnitsAlive + RecoverEmptyLifeWithoutUnitsAlive + ExtendRound;
            }
        }

        /// <summary>
        /// Counters start at zero and flags at false. The nullable results stay null until set or
        /// loaded. All maps and the helper list start empty.
        /// </summary>
        public Statistic () {
            RecoverEmptyLifeWithUnitsAlive = 0;
            RecoverEmptyLifeWithoutUnitsAlive = 0;
            ExtendRound = 0;
            TargetAreaCount = 0;
            OccupatedTargetAreaCount = 0;
            DeadUnitCount = 0;
            ConsumedGemAmount = 0;
            IsAlreadyCleared = false;
            Luck = null;
            HonorBeforeResult = null;
            HonorAfterResult = null;
            WinnerSide = null;
            Evaluation = null;
            AccomplishedWinConditionType = null;
            RemainingRound = null;
            IsAutoUsed = false;
            IsSkipBattleUsed = false;
            MaxRarity = 0;
            RemainingUnitCountMap = new Dictionary<uint, uint>();
            RemainingLifeMap = new Dictionary<uint, uint>();
            ReinforcementsMap = new Dictionary<uint, List<uint>>();
            SkillInvocationCountMap = new Dictionary<uint, int>();
            AreaVisitCountMap = new Dictionary<byte, Dictionary<byte, uint>>();
            this.helpers = new List<UserWarFieldSessionDataEntry.Helper>();
        }

        /// <summary>
        /// Scans every character of every unit and keeps the highest Rarity; a deck with no units
        /// or characters gives 0.
        /// </summary>
        public void InitializeMaxRarity(IDeck deck) {
            uint maxRarity = 0;
            deck.Units.ForEach(unit => {
                unit.Characters.ForEach(character => {
                    if (maxRarity < character.Rarity) {
                        maxRarity = character.Rarity;
                    }
                });
            });
            MaxRarity = maxRarity;
        }

        /// <summary>
        /// Only characters that are Character.User contribute their Luck; other character types are
        /// ignored. Luck is set even when the total is 0, so it is no longer null after this call.
        /// </summary>
        public void UpdateLuck(User userPlayer) {
            uint totalLuck = 0;
            userPlayer.Deck.Units.ForEach(unit => {
                unit.Characters.ForEach(character => {
                    Landetix.GameComponent.WarField.Model.Character.User c = character as Landetix.GameComponent.WarField.Model.Character.User;
                    if (c != null) {
                        totalLuck += c.Luck;
                    }
                });
            });
            Luck = totalLuck;
        }

        /// <summary>
        /// Counts units that are placed on an area and still have life left; units off the board or
        /// at zero life are not counted. The count for the deck's side is overwritten, not
        /// accumulated.
        /// </summary>
        public void UpdateRemainingUnitCount(IDeck deck) {
            uint side = deck.Side;
            uint count = 0;
            deck.Units.ForEach(delegate(IUnit unit) {
                if (unit.CurrentArea != null && unit.TotalRemainingLife() > 0) {
                    count++;
                }
            });
            RemainingUnitCountMap[side] = count;
        }

        /// <summary>
        /// Unlike the unit count, this sums remaining life of every unit in the deck, whether or
        /// not it is on an area.
        /// </summary>
        public void UpdateRemainingLife(IDeck deck) {
            uint side = deck.Side;
            uint totalLife = 0;
            deck.Units.ForEach(delegate(IUnit unit) {
                totalLife += unit.TotalRemainingLife();
            });
            RemainingLifeMap[side] = totalLife;
        }

        /// <summary>
        /// Each call appends IDs for hidden non-user units that currently have an area; existing
        /// entries are not cleared, so repeated calls add the same IDs again.
        /// </summary>
        public void UpdateReinforcement(IDeck deck) {
            uint side = deck.Side;
            deck.Units.ForEach(delegate(IUnit unit) {
                Unit.NonUserBase n = unit as Unit.NonUserBase;
                if (n != null && n.IsHidden && unit.CurrentArea != null) {
                    AddReinforcement(side, n.EnemeyUnitID);
                }
            });
        }

        /// <summary>
        /// Creates the side's list on first use, then appends.
        /// </summary>
        private void AddReinforcement(uint side, uint enemyID) {
            if (!ReinforcementsMap.ContainsKey(side)) {
                ReinforcementsMap.Add(side, new List<uint>());
            }
            ReinforcementsMap[side].Add(enemyID);
        }

        /// <summary>
        /// The first call for a skill ID creates an entry with 0 and raises it to 1; later calls
        /// add one each.
        /// </summary>
        public void InvokeSkill(uint skillID) {
            if (!SkillInvocationCountMap.ContainsKey(skillID)) {
                SkillInvocationCountMap.Add(skillID, 0);
            }
            SkillInvocationCountMap[skillID]++;
        }

        /// <summary>
        /// Units with no current area are skipped and add no visit.
        /// </summary>
        public void CountInitialAreaAsVisitArea (List<IUnit> units) {
            // 初期マスを訪問マスとしてカウント
            units.ForEach(unit => {
                if(unit.CurrentArea != null) {
                    VisitArea(unit.CurrentArea);
                }
            });
        }

        /// <summary>
        /// Counts are keyed first by column, then by row; two visits to column 3, row 5 leave
        /// [3][5] at 2.
        /// </summary>
        public void VisitArea(IArea area){
            InitializeVisitArea(area);
            AreaVisitCountMap[area.RouteNode.Column][area.RouteNode.Row]++;
        }

        /// <summary>
        /// Adds a 0 entry for each area not yet in the map and leaves existing counts unchanged, so
        /// it can run after visits have been recorded.
        /// </summary>
        public void ComplementVisitCount (List<IArea> areas) {
            // ユニットが存在しなかったマスも一応0を格納しておく
            areas.ForEach(area => {
                InitializeVisitArea(area);
            });
        }

        /// <summary>
        /// Ensures the nested dictionaries exist for this cell without changing a count that is
        /// already there.
        /// </summary>
        private void InitializeVisitArea (IArea area) {
            byte column = area.RouteNode.Column;
            byte row = area.RouteNode.Row;
            if (!AreaVisitCountMap.ContainsKey(column)) {
                AreaVisitCountMap.Add(column, new Dictionary<byte, uint>());
            }
            if (!AreaVisitCountMap[column].ContainsKey(row)) {
                AreaVisitCountMap[column][row] = 0;
            }
        }

        /// <summary>
        /// Stores a new Helper built from the character's data and owner, with the last two
        /// arguments left null. RecordHelperJoin later sets UnitID and SlotID on it, by list
        /// position.
        /// </summary>
        public void AddHelper(UserHelperCharacter userHelperCharacter, uint ownerUserID){
            helpers.Add(new UserWarFieldSessionDataEntry.Helper(
                userHelperCharacter.UserCharacterData.CharacterID,
                ownerUserID,
                userHelperCharacter.IsOwnerFriend,
                userHelperCharacter.UserCharacterData.Lv,
                userHelperCharacter.UserCharacterData.Life,
                null,
                null));
        }

        /// <summary>
        /// An index at or beyond the list length is ignored. A negative index passes the check and
        /// makes the list indexer throw.
        /// </summary>
        public void RecordHelperJoin(int index, byte unitID, byte slotID) {
            if (helpers.Count > index) {
                helpers[index].UnitID = unitID;
                helpers[index].SlotID = slotID;
            }
        }

        /// <summary>
        /// Scalar values are copied as saved. RemainingLifeMap and ReinforcementsMap are rebuilt
        /// from scratch. RemainingUnitCountMap, SkillInvocationCountMap and AreaVisitCountMap keep
        /// any existing entries and merge the saved ones in. Keys and values are parsed from
        /// strings, so a non-numeric or out-of-range entry throws.
        /// </summary>
        public virtual void LoadSaveData (UserWarFieldSessionDataEntry.StatisticData statistic) {
            RecoverEmptyLifeWithUnitsAlive = statistic.RecoverEmptyLifeWithUnitsAlive;
            RecoverEmptyLifeWithoutUnitsAlive = statistic.RecoverEmptyLifeWithoutUnitsAlive;
            ExtendRound = statistic.ExtendRound;
            TargetAreaCount = statistic.TargetAreaCount;
            OccupatedTargetAreaCount = statistic.OccupatedTargetAreaCount;
            DeadUnitCount = statistic.DeadUnitCount;
            ConsumedGemAmount = statistic.ConsumedGemAmount;
            IsAlreadyCleared = statistic.IsAlreadyCleared;
            Luck = statistic.Luck;
            HonorBeforeResult = statistic.HonorBeforeResult;
            HonorAfterResult = statistic.HonorAfterResult;
            WinnerSide = statistic.WinnerSide;
            Evaluation = statistic.Evaluation;
            AccomplishedWinConditionType = statistic.AccomplishedWinConditionType;
            RemainingRound = statistic.RemainingRound;
            IsAutoUsed = statistic.IsAutoUsed;
            IsSkipBattleUsed = statistic.IsSkipBattleUsed;
            MaxRarity = statistic.MaxRarity;
            
            // A null saved map is skipped and the current map is left as it is; ToSaveData writes
            // null for an empty map, so an empty map survives a save and load as empty.
            if (statistic.RemainingUnitCountMap != null){
                // Values go through ToString before parsing, so a boxed number of any integer
                // type, or a numeric string, is accepted.
                foreach(KeyValuePair<string, object> entry in statistic.RemainingUnitCountMap){
                    RemainingUnitCountMap[uint.Parse(entry.Key.ToString())] = uint.Parse(entry.Value.ToString());
                }
            }
            RemainingLifeMap = new Dictionary<uint, uint>();
            if (statistic.RemainingLifeMap != null){
                foreach(KeyValuePair<string, object> entry in statistic.RemainingLifeMap){
                    RemainingLifeMap[uint.Parse(entry.Key.ToString())] = uint.Parse(entry.Value.ToString());
                }
            }
            // Saved lists are appended in order per side; a null list for a side adds nothing for
            // that side.
            ReinforcementsMap = new Dictionary<uint, List<uint>>();
            if (statistic.ReinforcementsMap != null){
                foreach(KeyValuePair<string, List<object>> idArrEntry in statistic.ReinforcementsMap) {
                    List<object> enemyIDs = idArrEntry.Value;
                    if (enemyIDs != null) {
                        uint side = uint.Parse(idArrEntry.Key);
                        foreach(object enemyID in enemyIDs) {
                            uint validID = uint.Parse(enemyID.ToString());
                            if (!ReinforcementsMap.ContainsKey(side)) {
                                ReinforcementsMap.Add(side, new List<uint>());
                            }
                            ReinforcementsMap[side].Add(validID);
                        }
                    }
                }
            }
            if (statistic.SkillInvocationCountMap != null){
                foreach(KeyValuePair<string, object> entry in statistic.SkillInvocationCountMap){
                    // Saved counts overwrite any count already held for the same skill ID.
                    SkillInvocationCountMap[uint.Parse(entry.Key.ToString())] = int.Parse(entry.Value.ToString());
                }
            }
            if (statistic.AreaVisitCountMap != null){
                foreach(KeyValuePair<string, Dictionary<string, object>> entry in statistic.AreaVisitCountMap){
                    Dictionary<string, object> rowArr = entry.Value;
                    if (rowArr != null) {
                        // Column and row keys are parsed as byte, so a key above 255 throws.
                        byte column = byte.Parse(entry.Key);
                        foreach(KeyValuePair<string, object> n in rowArr){
                            byte row = byte.Parse(n.Key);
                            uint count = uint.Parse(n.Value.ToString());
                            if (!AreaVisitCountMap.ContainsKey(column)) {
                                AreaVisitCountMap[column] = new Dictionary<byte, uint>();
                            }
                            // An existing row count is kept and the saved one is dropped; the
                            // saved value is used only when the cell is not yet present.
                            if (!AreaVisitCountMap[column].ContainsKey(row)) {
                                AreaVisitCountMap[column][row] = count;
                            }
                        }
                    }
                }
            }
            // The helper list is used directly, not copied. A null saved list is replaced by an
            // empty one.
            this.helpers = statistic.Helpers ?? new List<UserWarFieldSessionDataEntry.Helper>();
        }

        /// <summary>
        /// Each map is converted into a string-keyed dictionary of boxed values, with null used
        /// instead of an empty dictionary. Helpers are passed through Clone into a new list. The
        /// scalars are passed to the StatisticData constructor in the same order LoadSaveData reads
        /// them.
        /// </summary>
        public virtual UserWarFieldSessionDataEntry.StatisticData ToSaveData(){
            Dictionary<string, object> remainingUnitCountMap = null;
            // Keys are written with ToString, which matches the uint.Parse used when loading.
            if (RemainingUnitCountMap != null && RemainingUnitCountMap.Keys.Count > 0){
                remainingUnitCountMap = new Dictionary<string, object>();
                foreach(KeyValuePair<uint, uint> entry in RemainingUnitCountMap){
                    remainingUnitCountMap[entry.Key.ToString()] = entry.Value;
                }
            }
            Dictionary<string, object> remainingLifeMap = null;
            if (RemainingLifeMap != null && RemainingLifeMap.Keys.Count > 0){
                remainingLifeMap = new Dictionary<string, object>();
                foreach(KeyValuePair<uint, uint> entry in RemainingLifeMap){
                    remainingLifeMap[entry.Key.ToString()] = entry.Value;
                }
            }
            Dictionary<string, List<object>> reinforcementsMap = null;
            if (ReinforcementsMap != null && ReinforcementsMap.Keys.Count > 0){
                reinforcementsMap = new Dictionary<string, List<object>>();
                foreach(KeyValuePair<uint, List<uint>> idArrEntry in ReinforcementsMap) {
                    List<object> idArr = new List<object>();
                    foreach(uint id in idArrEntry.Value) {
                        idArr.Add(id);
                    }
                    reinforcementsMap[idArrEntry.Key.ToString()] = idArr;
                }
            }
            Dictionary<string, object> skillInvocationCountMap = null;
            if (SkillInvocationCountMap != null && SkillInvocationCountMap.Keys.Count > 0){
                skillInvocationCountMap = new Dictionary<string, object>();
                foreach(KeyValuePair<uint, int> entry in SkillInvocationCountMap){
                    skillInvocationCountMap[entry.Key.ToString()] = entry.Value;
                }
            }
            Dictionary<string, Dictionary<string, object>> areaVisitCountMap = null;
            if (AreaVisitCountMap != null && AreaVisitCountMap.Keys.Count > 0){
                areaVisitCountMap = new Dictionary<string, Dictionary<string, object>>();
                foreach(KeyValuePair<byte, Dictionary<byte, uint>> columnEntry in AreaVisitCountMap){
                    Dictionary<string, object> rows = new Dictionary<string, object>();
                    foreach(KeyValuePair<byte, uint> rowEntry in columnEntry.Value){
                        // Add is safe here because the row keys come from a dictionary and are
                        // therefore unique.
                        rows.Add(rowEntry.Key.ToString(), rowEntry.Value);
                    }
                    areaVisitCountMap[columnEntry.Key.ToString()] = rows;
                }
            }
            // A null or empty helper list is saved as null; LoadSaveData turns that back into an
            // empty list.
            List<UserWarFieldSessionDataEntry.Helper> helpers = null;
            if (this.helpers != null && this.helpers.Count > 0){
                helpers = new List<UserWarFieldSessionDataEntry.Helper>();
                foreach(UserWarFieldSessionDataEntry.Helper h in this.helpers){
                    helpers.Add(h.Clone());
                }
            }
            return new UserWarFieldSessionDataEntry.StatisticData(
                RecoverEmptyLifeWithUnitsAlive,
                RecoverEmptyLifeWithoutUnitsAlive,
                ExtendRound,
                TargetAreaCount,
                OccupatedTargetAreaCount,
                DeadUnitCount,
                ConsumedGemAmount,
                IsAlreadyCleared,
                Luck,
                HonorBeforeResult,
                HonorAfterResult,
                WinnerSide,
                Evaluation,
                AccomplishedWinConditionType,
                RemainingRound,
                IsAutoUsed,
                IsSkipBattleUsed,
                MaxRarity,
                remainingUnitCountMap,
                remainingLifeMap,
                reinforcementsMap,
                skillInvocationCountMap,
                areaVisitCountMap,
                helpers
            );
        }
    }
}
