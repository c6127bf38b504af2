/*
 * Keeps the per-side state of a war field and runs its phase steps: action counts, skills and the
 * effects they leave running, war field event lookups, dropped loot and save data. Initialize
 * builds the event indexes from master and per-user lot data. PostInitialize must follow it,
 * because it binds the war field that most other methods go through and builds the dropped loot
 * map. Each phase method is a coroutine that steps the deck's matching routine with MoveNext,
 * yielding null once per step, and then lets the win condition name a winner. Skills pass through
 * PrepareSkill, SelectSkill and InvokeSkill, and ToSaveData and LoadSaveData write and read the
 * same keys.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using static Landetix.GameComponent.WarField.Model.Battle.Battle;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.WarField.Model.Skill;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.Command;

namespace Landetix.GameComponent.WarField.Model.Player {
    /// <summary>
    /// Subclasses supply ProcessMainOfUnitAction and ResetActionCountPerTurn and may override the
    /// reinforcement, special area, auto and loot hooks, which do nothing here. It is used as a
    /// Unity component: it calls GetComponent and StartCoroutine, and other players cast it to
    /// UnityEngine.Component.
    /// </summary>
    public abstract class PlayerBase : ModelBase, IPlayer {

        #region iPlayer Properties
        public uint Side { get; protected set; }
        /// <summary>
        /// Resolved on each read from masterSide, which Initialize sets to this player's own Side
        /// when no master side is given, so a player without a master gets the war field's player
        /// for its own side.
        /// </summary>
        public IPlayer MasterPlayer {
            get { return WarField.GetPlayerBySide(masterSide); }
        }
        /// <summary>
        /// Each read returns a new list, so callers can add or remove entries without touching the
        /// skills field, though the skill objects in it are shared.
        /// </summary>
        public List<ISkill> Skills {
            get { return new List<ISkill>(skills); }
        }
        public IDeck Deck { get; protected set; }
        public uint ActionCountPerTurn { get; protected set; }
        public uint CurrentActionCount { get; protected set; }
        public Landetix.GameComponent.WarField.Model.WinCondition.IWinCondition WinCondition { get; protected set; }
        public Landetix.GameComponent.WarField.Model.WinCondition.IWinCondition PrimaryWinCondition {
            get { return WinCondition.PrimaryCondition; }
        }
        public virtual List<List<string>> WinConditionDescriptions {
            get { return WinCondition.Descriptions; }
        }
        public List<List<string>> WinConditionDescriptionsAsDefeatConditionOfOpponents {
            get { return WinCondition.DescriptionsAsDefeatConditionOfOpponents; }
        }
        public IUnit SpawningReinforcementUnit { get; protected set; }
        public IUnit DisappearedUnit { get; protected set; }
        public WarFieldEventMasterEntry HandlingWarFieldEventMaster { get; protected set; }
        public ISkillEffect CurrentSkillEffect { get; protected set; }
        public bool IsAuto { get; protected set; }
        /// <summary>
        /// The base player has no skip option: reads always return false and writes are ignored
        /// until a subclass overrides both.
        /// </summary>
        public virtual bool SkipBattleEnabled {
            get { return false; }
            set { }
        }
        /// <summary>
        /// ExtendRoundRoutine passes this value to WarField.ExtendRound, so in the base it passes
        /// zero.
        /// </summary>
        public virtual uint ExtraRoundPerExtendRound { 
            get { return 0u; }
        }
        
        //export
        protected HashSet<uint> ValidPreLotEventIDSet { get; private set; }
        #endregion
        
        
        #region iPlayer method
        /// <summary>
        /// Must run before PostInitialize, any event lookup and LoadSaveData, because it creates
        /// the maps those use. warFieldEventMasters must not be null and its IDs must be unique,
        /// since the ID map uses Add, which throws on a duplicate. Either lot list may be null,
        /// which leaves its index empty.
        /// </summary>
        public void Initialize(uint side, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, uint? masterSide = null) {
            Side = side;
            currentDropOrder = 0u;
            
            // Masters are indexed three ways: by Type for GetWarFieldEvents, by TriggerGroup for
            // GetWarFieldEventsByTriggerGroup, and by ID to resolve the event IDs in lot data.
            // Each group keeps the order of the input list.
            var warFieldEventMastersByType = new Dictionary<uint, List<WarFieldEventMasterEntry>>();
            var warFieldEventMastersByTriggerGroup = new Dictionary<uint, List<WarFieldEventMasterEntry>>();
            var warFieldEventMastersByID = new Dictionary<uint, WarFieldEventMasterEntry>();
            warFieldEventMasters.ForEach((WarFieldEventMasterEntry warFieldEventMaster) => {
                if (!warFieldEventMastersByType.ContainsKey(warFieldEventMaster.Type)) {
                    warFieldEventMastersByType.Add(warFieldEventMaster.Type, new List<WarFieldEventMasterEntry>());
                }
                warFieldEventMastersByType[warFieldEventMaster.Type].Add(warFieldEventMaster);

                // Masters with TriggerGroup 0 stay out of the trigger group index, so
                // GetWarFieldEventsByTriggerGroup(0) returns an empty list.
                if (warFieldEventMaster.TriggerGroup != 0) {
                    if (!warFieldEventMastersByTriggerGroup.ContainsKey(warFieldEventMaster.TriggerGroup)) {
                        warFieldEventMastersByTriggerGroup.Add(warFieldEventMaster.TriggerGroup, new List<WarFieldEventMasterEntry>());
                    }
                    warFieldEventMastersByTriggerGroup[warFieldEventMaster.TriggerGroup].Add(warFieldEventMaster);
                }

                warFieldEventMastersByID.Add(warFieldEventMaster.ID, warFieldEventMaster);
            });
            this.warFieldEventMastersByType = warFieldEventMastersByType;
            this.warFieldEventMastersByTriggerGroup = warFieldEventMastersByTriggerGroup;
            this.warFieldEventMastersByID = warFieldEventMastersByID;
            // Process counts and active effects start empty. LastSkillEffectID starts at 0, so the
            // first effect created gets ID 1.
            warFieldEventProcessCountMap = new Dictionary<uint, uint>();
            LastSkillEffectID = 0u;
            activeSkillEffectMap = new Dictionary<uint, ISkillEffect>();
            
            //export
            var validPreLotEventIDSet = new HashSet<uint>();
            // Only the event IDs are kept, and a repeated ID is stored once.
            if (userWarFieldEventPreLotDataList != null) {
                userWarFieldEventPreLotDataList.ForEach((UserWarFieldEventPreLotDataEntry entry) => {
                    validPreLotEventIDSet.Add(entry.EventID);
                });
            }
            ValidPreLotEventIDSet = validPreLotEventIDSet;
            
            //export
            var validTriggerLotDataDict = new Dictionary<uint, Dictionary<uint, uint>>();
            if (userWarFieldEventTriggerLotDataList != null) {
                userWarFieldEventTriggerLotDataList.ForEach((UserWarFieldEventTriggerLotDataEntry entry) => {
                    // Nested as TriggerGroup, then TriggerSide, then EventID. A repeated group and
                    // side pair throws, because the inner Add does not overwrite. For example,
                    // entries (5, 0, 12) and (5, 2, 30) give {5: {0: 12, 2: 30}}.
                    if (!validTriggerLotDataDict.ContainsKey(entry.TriggerGroup)) {
                        validTriggerLotDataDict.Add(entry.TriggerGroup, new Dictionary<uint, uint>());
                    }
                    validTriggerLotDataDict[entry.TriggerGroup].Add(entry.TriggerSide, entry.EventID);
                });
            }
            this.validTriggerLotDataDict = validTriggerLotDataDict;

            this.masterSide = masterSide == null ? Side : (uint)masterSide;
        }
        /// <summary>
        /// Second setup step. The war field reference is needed by nearly every other method.
        /// UpdateDroppedLootsMap walks reservedLoots, so that list must be non-null by now.
        /// </summary>
        public virtual void PostInitialize(IWarField warField, Landetix.GameComponent.WarField.Model.Chain.WarFieldChainData chainData) {
            WarField = warField;
            UpdateDroppedLootsMap();
        }
        
        /// <summary>
        /// Rebuilds the map from scratch in three steps. First, one empty list for each type that
        /// LootType's iterator yields. Next, any carried-out loots added by a CarriedOutLoot
        /// component. Last, each reserved loot whose Dropped flag is set, filed under the type
        /// LootType maps from its runtime class.
        /// </summary>
        protected virtual void UpdateDroppedLootsMap() {
            droppedLootsMap = new Dictionary<uint, List<ILootModel>>();
            var lootTypeIterator = LootType.GetLootTypeIterator();
            while(lootTypeIterator.MoveNext()) {
                var lootType = (uint)lootTypeIterator.Current;
                droppedLootsMap[lootType] = new List<ILootModel>();
            }
            var carriedOutLoot = GetComponent<CarriedOutLoot>();
            if(carriedOutLoot != null) {
                carriedOutLoot.AppendCarriedOutLoots(droppedLootsMap);
            }
            
            // Each dropped loot's type must be one the iterator yielded, because its list is
            // looked up with the indexer.
            reservedLoots.ForEach((ILootModel loot) => {
                if(loot.Dropped) {
                    droppedLootsMap[LootType.GetLootType(loot.GetType())].Add(loot);
                }
            });
        }
        
        public virtual IEnumerator ProcessBeginningOfRound() {
            yield break;
        }
        /// <summary>
        /// The deck's round-end routine runs to the end before the win condition is asked. A winner
        /// is set only when ProcessEndingOfRound returns true and IsSatisfied holds. If this player
        /// is on the Enemy side it becomes the winner; for any other side the user-side player is
        /// set.
        /// </summary>
        public virtual IEnumerator ProcessEndingOfRound() {
            var deckRoutine = Deck.ProcessEndingOfRound();
            while (deckRoutine.MoveNext()) {
                yield return null;
            }

            if (WinCondition.ProcessEndingOfRound() == true) {
                if (WinCondition.IsSatisfied) {
                    WarField.SetWinnerPlayer(Side == Model.Side.Enemy ? this as IPlayer : WarField.GetPlayerBySide(Model.Side.User));
                }
            }
        }
        /// <summary>
        /// Uses the same winner rule as ProcessEndingOfRound, but driven by the win condition's
        /// FinishEndingOfRound. It finishes in a single step.
        /// </summary>
        public virtual IEnumerator FinishEndingOfRound() {
            if (WinCondition.FinishEndingOfRound() == true) {
                if (WinCondition.IsSatisfied) {
                    WarField.SetWinnerPlayer(Side == Model.Side.Enemy ? this as IPlayer : WarField.GetPlayerBySide(Model.Side.User));
                }
            }
            yield break;
        }
        /// <summary>
        /// Steps run in this order: special areas appear, reinforcements spawn, the action count is
        /// reset, and then the deck's turn-start routine runs.
        /// </summary>
        public virtual IEnumerator ProcessBeginningOfTurn() {
            //ターン開始時特殊マス出現処理
            var appearSpecialAreaRoutine = AppearSpecialAreaOnBeginningOfTurn();
            while(appearSpecialAreaRoutine.MoveNext()) {
                yield return null;
            }
            //増援ユニット出現処理
            var spawnRoutine = SpawnReinforcementsOnBeginningOfTurn();
            while(spawnRoutine.MoveNext()) {
                yield return null;
            }
            
            // Resetting the count here is what lets RemainingActionCount report the full
            // ActionCountPerTurn again at each turn start.
            CurrentActionCount = 0;
            var deckRoutine = Deck.ProcessBeginningOfTurn();
            while (deckRoutine.MoveNext()) {
                yield return null;
            }
        }
        public virtual IEnumerator ProcessEndingOfTurn() {
            var deckRoutine = Deck.ProcessEndingOfTurn();
            while (deckRoutine.MoveNext()) {
                yield return null;
            }
        }
        /// <summary>
        /// After the deck's unit-action start, the current unit's selectable areas are logged, but
        /// only when this player is the war field's current player.
        /// </summary>
        public virtual IEnumerator ProcessBeginningOfUnitAction() {
            var deckRoutine = Deck.ProcessBeginningOfUnitAction();
            while (deckRoutine.MoveNext()) {
                yield return null;
            }

            if (this == WarField.GetCurrentPlayer()) {
                var areas = Deck.CurrentUnit.GetCurrentSelectableAreas();
                Debug.Log(Area.ToStatusString(areas));
            }
        }
        public abstract IEnumerator ProcessMainOfUnitAction();
        /// <summary>
        /// Same winner rule as the round end, checked after the deck has finished with currentUnit.
        /// </summary>
        public virtual IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit) {
            var deckRoutine = Deck.ProcessEndingOfUnitAction(currentUnit);
            while (deckRoutine.MoveNext()) {
                yield return null;
            }
            
            if (WinCondition.ProcessEndingOfUnitAction() == true) {
                if (WinCondition.IsSatisfied) {
                    WarField.SetWinnerPlayer(Side == Model.Side.Enemy ? this as IPlayer : WarField.GetPlayerBySide(Model.Side.User));
                }
            }
        }
        /// <summary>
        /// Only the deck takes part here; the win condition is not consulted when a unit action
        /// finishes.
        /// </summary>
        public virtual IEnumerator FinishEndingOfUnitAction() {
            var deckRoutine = Deck.FinishEndingOfUnitAction();
            while (deckRoutine.MoveNext()) {
                yield return null;
            }
            yield break;
        }
        /// <summary>
        /// Continues only for the player whose Side matches the attacking unit. It copies each
        /// character's life and gauge from the battle result onto both live units, records scores
        /// and waits for the WinOrLoseBattle command. It then settles the area: stop if the user
        /// side has no unit on any area; the defender occupies if the attacker died; the attacker
        /// occupies if it won and no opponent is left there; otherwise HandleSerialBattle runs.
        /// </summary>
        public virtual IEnumerator ProcessEndingOfBattle() {
            if (WarField.AttackingUnit.Side != Side) {
                yield break;
            }
            var attackingUnitCharacters = WarField.CurrentBattle.BattleResult.AttackingUnitCharacters;
            var defendingUnitCharacters = WarField.CurrentBattle.BattleResult.DefendingUnitCharacters;
            var attackingUnitHelperCharacterSlot = WarField.CurrentBattle.BattleResult.AttackingUnitHelperCharacterSlot;
            var defendingUnitHelperCharacterSlot = WarField.CurrentBattle.BattleResult.DefendingUnitHelperCharacterSlot;
            // Each result list must not repeat a slot ID, since Add throws. Every live character's
            // slot must appear in it, since the loops below look slots up with the indexer.
            var attakingCharacterBySlotID = new Dictionary<byte, Landetix.GameComponent.WarField.Model.Battle.Battle.ResultCharacterValueObject>();
            attackingUnitCharacters.ForEach((ResultCharacterValueObject resultCharacter) => {
                attakingCharacterBySlotID.Add(resultCharacter.SlotID, resultCharacter);
            });
            var defendingCharacterBySlotID = new Dictionary<byte, Landetix.GameComponent.WarField.Model.Battle.Battle.ResultCharacterValueObject>();
            defendingUnitCharacters.ForEach((ResultCharacterValueObject resultCharacter) => {
                defendingCharacterBySlotID.Add(resultCharacter.SlotID, resultCharacter);
            });
            
            // Brings a living character to the result's life by damaging or healing the exact
            // difference. For example, live 80 and result 50 gives Damage(30), while result 95
            // gives RecoverLife(15). A character at 0 is not revived. When a helper took the slot,
            // the old character is first dropped to 0 and reset as the helper. The life step then
            // runs on whatever life the reset leaves, and the gauge is always copied.
            Action<ResultCharacterValueObject, ICharacter, bool> applyBattleResult = (ResultCharacterValueObject resultCharacter, ICharacter character, bool isSlotReplacedByHelper) => {
                if (isSlotReplacedByHelper) {
                    if (character.CurrentLife > 0) {
                        character.Damage((int)character.CurrentLife);
                    }
                    character.ResetAsHelperCharacter();
                }
                if(character.CurrentLife > 0) {
                    if(resultCharacter.CurrentLife < character.CurrentLife) {
                        character.Damage((int)(character.CurrentLife - resultCharacter.CurrentLife));
                    }
                    else if(resultCharacter.CurrentLife > character.CurrentLife) {
                        character.RecoverLife((int)(resultCharacter.CurrentLife - character.CurrentLife));
                    }
                }
                character.SetCurrentBtlSklGauge(resultCharacter.CurrentBtlSklGauge);
            };

            var userPlayer = WarField.GetPlayerBySide(Model.Side.User);
            var buddyUnit = WarField.AttackingUnit;
            // Remaining life is read before any result is applied, so the scores below get the
            // totals from before the battle.
            var buddyRemainingLife = buddyUnit.TotalRemainingLife();
            var attackingUnitSlotSet = new HashSet<byte>();
            buddyUnit.Characters.ForEach((ICharacter character) => {
                var resultCharacter = attakingCharacterBySlotID[character.SlotID];
                // The helper slot is nullable, and null means no character in this unit is treated
                // as replaced.
                var isSlotReplacedByHelper = attackingUnitHelperCharacterSlot != null && character.SlotID == attackingUnitHelperCharacterSlot;
                applyBattleResult(resultCharacter, character, isSlotReplacedByHelper);
                attackingUnitSlotSet.Add(character.SlotID);
            });
            // If no character held the helper's slot, a helper is added there and given its result
            // directly. A null from AddHelperCharacter skips this step.
            if (attackingUnitHelperCharacterSlot != null && !attackingUnitSlotSet.Contains((byte)attackingUnitHelperCharacterSlot)) {
                var addedCharacter = buddyUnit.AddHelperCharacter((byte)attackingUnitHelperCharacterSlot);
                if(addedCharacter != null) {
                    var resultCharacter = attakingCharacterBySlotID[addedCharacter.SlotID];
                    applyBattleResult(resultCharacter, addedCharacter, false);
                }
            }
            
            // Same steps for the defending unit, using its own result map and helper slot.
            var opponentUnit = WarField.DefendingUnit;
            var opponentRemainingLife = opponentUnit.TotalRemainingLife();
            var defendingUnitSlotSet = new HashSet<byte>();
            opponentUnit.Characters.ForEach((ICharacter character) => {
                var resultCharacter = defendingCharacterBySlotID[character.SlotID];
                var isSlotReplacedByHelper = defendingUnitHelperCharacterSlot != null && character.SlotID == defendingUnitHelperCharacterSlot;
                applyBattleResult(resultCharacter, character, isSlotReplacedByHelper);
                defendingUnitSlotSet.Add(character.SlotID);
            });
            if (defendingUnitHelperCharacterSlot != null && !defendingUnitSlotSet.Contains((byte)defendingUnitHelperCharacterSlot)) {
                var addedCharacter = opponentUnit.AddHelperCharacter((byte)defendingUnitHelperCharacterSlot);
                if(addedCharacter != null) {
                    var resultCharacter = defendingCharacterBySlotID[addedCharacter.SlotID];
                    applyBattleResult(resultCharacter, addedCharacter, false);
                }
            }

            //タイプ付与効果の更新
            buddyUnit.UpdateCharacterTypeEffects(true);
            //タイプ効果を反映させてから、戦闘結果を反映
            buddyUnit.Characters.ForEach((ICharacter character) => {
                // Second pass after type effects were refreshed: the effects can shift life, so
                // each character is matched to its result again. The helper reset is not repeated.
                var resultCharacter = attakingCharacterBySlotID[character.SlotID];
                applyBattleResult(resultCharacter, character, false);
            });
            
            //タイプ付与効果の更新
            opponentUnit.UpdateCharacterTypeEffects(true);
            //タイプ効果を反映させてから、戦闘結果を反映
            opponentUnit.Characters.ForEach((ICharacter character) => {
                // Same second pass for the defender.
                var resultCharacter = defendingCharacterBySlotID[character.SlotID];
                applyBattleResult(resultCharacter, character, false);
            });
            
            // For scoring, the attacker wins only if it is alive after both passes. Each player
            // with an IWarFieldScore component records the winner first, with the life totals from
            // before the battle.
            var isBuddyUnitAlive = buddyUnit.IsAlive();
            WarField.Players.ForEach((IPlayer player) => {
                var warFieldScore = (player as UnityEngine.Component).GetComponent(typeof(IWarFieldScore)) as IWarFieldScore;
                if (warFieldScore != null) {
                    if (isBuddyUnitAlive) {
                        warFieldScore.WinBattle(buddyUnit, buddyRemainingLife, opponentUnit, opponentRemainingLife);
                    }
                    else {
                        warFieldScore.WinBattle(opponentUnit, opponentRemainingLife, buddyUnit, buddyRemainingLife);
                    }
                }
            });
            
            // Rebuilt after results and scores are applied, so GetDroppedLootCount and
            // GetDroppedLoots read the current Dropped flags.
            UpdateDroppedLootsMap();

            // Dispatch takes a completion callback, and the loop yields until that callback runs.
            // Everything after this waits for whatever handles WinOrLoseBattle.
            bool completed = false;
            WarField.CommandDispatcher.Dispatch(CommandType.WinOrLoseBattle, this, () => {
                completed = true;
            });
            while(!completed) {
                yield return null;
            }
            
            // This checks the user-side player's deck whatever this player's side is. With no user
            // unit on any area, no occupation or serial battle follows.
            var unitsAlive = userPlayer.Deck.UnitsOnAnyArea();
            if(unitsAlive.Count == 0) {
                yield break;
            }
            
            //バディユニット被撃破時の処理
            if(!isBuddyUnitAlive) {
                // The defender takes the area, with the defeated attacker passed as the other
                // unit.
                var occupyRoutine = opponentUnit.OccupyCurrentArea(buddyUnit, false);
                while(occupyRoutine.MoveNext()) {
                    yield return null;
                }
                yield break;
            }

            //バディが生存し、マスに別ユニットが居ない場合それを制圧する
            var opponentUnits = buddyUnit.CurrentArea.GetOpponentUnits(this);
            if(opponentUnits.Count == 0) {
                //ユニットがマスを制圧
                var occupyRoutine = buddyUnit.OccupyCurrentArea(opponentUnit, true);
                while(occupyRoutine.MoveNext()) {
                    yield return null;
                }
                
                var applyAreaEffectRoutine = buddyUnit.ApplyAreaEffect();
                while(applyAreaEffectRoutine.MoveNext()) {
                    yield return null;
                }
                
                //制圧した場所を元に増援ユニット出現チェック
                foreach (var player in WarField.Players) {
                    if (player as PlayerBase == this) {
                        continue;
                    }
                    var spawnRoutine = player.SpawnReinforcementsOnOccupyArea(buddyUnit.CurrentArea);
                    while(spawnRoutine.MoveNext()) {
                        yield return null;
                    }
                }
                yield break;
            }
            
            //敵味方交戦継続の場合
            HandleSerialBattle();
        }
        /// <summary>
        /// Reached from ProcessEndingOfBattle only when the attacker survived and opponents are
        /// still in its area.
        /// </summary>
        protected virtual void HandleSerialBattle() {
            var attackingUnit = WarField.AttackingUnit;

            //an area has occupied by buddy unit in previous battle
            if (attackingUnit.CurrentArea == attackingUnit.LastArea) {
                //continue battle
                WarField.SetAreaInSerialBattle(attackingUnit.CurrentArea);
            }
            //the unit winned previous battle but shall MoveBack because it Disapperd, by false rolled
            else {
                attackingUnit.MoveBack();
            }
        }
        
        
        /// <summary>
        /// Only the moving unit's own player acts. A forward stop uses one action and a move back
        /// uses none. If a battle is set up (AttackingUnit is not null), nothing more happens here.
        /// Otherwise the unit occupies its area with no opposing unit, applies the area effect,
        /// other players may spawn reinforcements, and the unit's own stop routine runs last.
        /// </summary>
        public virtual IEnumerator MovingUnitStopped(bool isCurrentMovingUnitMovingBack) {
            if (WarField.CurrentMovingUnit.Side != Side) {
                yield break;
            }

            if (!isCurrentMovingUnitMovingBack) {
                IncrementActionCount();
            }
            
            if (WarField.AttackingUnit != null) {
                yield break;
            }

            var unit = WarField.CurrentMovingUnit;
            //ユニットがマスを制圧
            var occupyRoutine = unit.OccupyCurrentArea(null, true);
            while(occupyRoutine.MoveNext()) {
                yield return null;
            }
            var applyAreaEffectRoutine = unit.ApplyAreaEffect();
            while(applyAreaEffectRoutine.MoveNext()) {
                yield return null;
            }

            //制圧した場所を元に増援ユニット出現チェック
            foreach (var player in WarField.Players) {
                if (player as PlayerBase == this) {
                    continue;
                }
                var spawnRoutine = player.SpawnReinforcementsOnOccupyArea(unit.CurrentArea);
                while(spawnRoutine.MoveNext()) {
                    yield return null;
                }
            }
            var unitMovingUnitStoopedRoutine = unit.MovingUnitStopped(isCurrentMovingUnitMovingBack);
            while(unitMovingUnitStoopedRoutine.MoveNext()) {
                yield return null;
            }
        }
        
        /// <summary>
        /// Turn-start hooks for subclasses. They are empty in the base, so ProcessBeginningOfTurn
        /// passes straight through them.
        /// </summary>
        protected virtual IEnumerator AppearSpecialAreaOnBeginningOfTurn() {
            yield break;
        }
        protected virtual IEnumerator SpawnReinforcementsOnBeginningOfTurn() {
            yield break;
        }
        /// <summary>
        /// Called by the player that occupied an area, on each other player. The base spawns
        /// nothing.
        /// </summary>
        public virtual IEnumerator SpawnReinforcementsOnOccupyArea(IArea area) {
            yield break;
        }
        public virtual IEnumerator SpawnReinforcementsOnChangeUnit(IUnit originEnemyUnit, IUnit changedEnemyUnit, WarFieldEventMasterEntry eventMaster) {
            yield break;
        }
        public virtual IEnumerator SpawnReinforcementsOnTurnOffSpecialArea(WarFieldEventMasterEntry eventMaster) {
            yield break;
        }

        /// <summary>
        /// Unsigned subtraction: if CurrentActionCount exceeds ActionCountPerTurn, for example
        /// after ChangeActionCountPerTurn lowers it, the result is 0.
        /// </summary>
        public uint RemainingActionCount() {
            if (CurrentActionCount >= ActionCountPerTurn) {
                return 0u;
            }
            return ActionCountPerTurn - CurrentActionCount;
        }
        /// <summary>
        /// Raises the limit. Unsigned addition wraps past uint.MaxValue in an unchecked context.
        /// </summary>
        public void AddActionCountPerTurn(uint count) {
            ActionCountPerTurn += count;
        }
        public void ChangeActionCountPerTurn(uint count) {
            ActionCountPerTurn = count;
        }
        protected abstract void ResetActionCountPerTurn();
        /// <summary>
        /// The only place the count goes up, called from MovingUnitStopped for forward stops.
        /// ProcessBeginningOfTurn and LoadSaveData are the other writers.
        /// </summary>
        uint IncrementActionCount() {
            return ++CurrentActionCount;
        }
        
        
        /// <summary>
        /// Reads the map built by UpdateDroppedLootsMap. Every type from LootType's iterator has a
        /// list, so such a type returns 0 when nothing has dropped.
        /// </summary>
        public uint GetDroppedLootCount(uint lootType) {
            var droppedLoots = this.droppedLootsMap[lootType];
            return (uint)droppedLoots.Count;
        }
        
        /// <summary>
        /// Takes the first opponent in GetOpponentUnits order, or null for an area with none.
        /// Subclasses may pick differently.
        /// </summary>
        public virtual IUnit SelectFirstOrderOpponentUnit(IArea area) {
            var opponentUnits = area.GetOpponentUnits(this);
            if (opponentUnits.Count == 0) {
                return null;
            }
            return opponentUnits[0];
        }
        
        /// <summary>
        /// Returns a copy, so callers cannot change the map's lists.
        /// </summary>
        public List<ILootModel> GetDroppedLoots(uint lootType) {
            var droppedLoots = new List<ILootModel>(droppedLootsMap[lootType]);
            return droppedLoots;
        }
        #endregion

        #region iPlayer method
        /// <summary>
        /// A skill can be chosen only on this player's turn, only while no effect is pending in
        /// CurrentSkillEffect, and only if it is one of this player's skills by reference.
        /// </summary>
        public virtual bool CanSelectSkill(ISkill skill) {
            if (WarField.GetCurrentPlayer() != this) {
                return false;
            }
            if (CurrentSkillEffect != null) {
                return false;
            }
            var existSkill = Skills.Find((ISkill each) => {
                return skill == each;
            });
            if (existSkill == null) {
                return false;
            }
            return true;
        }
        
        //export
        public virtual ISkillEffect PrepareSkill(ISkill skill, Action<ISkillEffect> onFailed) {
            // onFailed gets null when the skill can't be selected, and gets the built effect when
            // that effect can't be invoked; both cases return null. The effect gets
            // LastSkillEffectID + 1, but the counter only moves in InvokeSkill, so preparing twice
            // without invoking reuses the same ID.
            if (!CanSelectSkill(skill)) {
                onFailed((ISkillEffect)null);
                return null;
            }
            
            var skillEffect = CreateSkillEffect(skill);
            if(!skillEffect.CanInvoke()) {
                onFailed(skillEffect);
                return null;
            }

            return skillEffect;
        }

        //export
        public virtual bool SelectSkill(ISkillEffect skillEffect) {
            // Storing the effect makes it pending, which blocks CanSelectSkill until
            // InvokeSkillRoutine or CancelSkill clears it. The SelectSkill command is sent with no
            // completion callback.
            if(!skillEffect.CanInvoke()) {
                return false;
            }
            
            CurrentSkillEffect = skillEffect;
            WarField.CommandDispatcher.Dispatch(CommandType.SelectSkill, this, null);
            return true;
        }
        /// <summary>
        /// A new factory is made on each call. The ID matches the value InvokeSkill will advance
        /// to: after two invoked skills LastSkillEffectID is 2, so the next effect is 3.
        /// </summary>
        private ISkillEffect CreateSkillEffect(ISkill skill) {
            var skillEffectFactory = new SkillEffectFactory(WarField);
            var skillEffect = skillEffectFactory.CreateEffect(LastSkillEffectID + 1, skill, this);
            return skillEffect;
        }
        /// <summary>
        /// Clears the pending effect without advancing LastSkillEffectID, so the next prepared
        /// effect gets the same ID.
        /// </summary>
        public virtual bool CancelSkill() {
            CurrentSkillEffect = null;
            WarField.CommandDispatcher.Dispatch(CommandType.CancelSkill, this, null);
            return true;
        }
        
        //export
        public virtual bool InvokeSkill() {
            // Advances the counter to the pending effect's ID, starts the routine and returns true
            // at once, before the effect finishes. SelectSkill must have set CurrentSkillEffect
            // first.
            ++LastSkillEffectID;
            StartCoroutine(InvokeSkillRoutine());
            return true;
        }
        /// <summary>
        /// Waits for the effect, then for the InvokeSkill command callback. An effect not yet
        /// completed is kept in activeSkillEffectMap under its ID, where Add throws on a repeat.
        /// The pending slot is then cleared so another skill can be chosen. State is saved, and if
        /// WarField.ValidateTime fails the war field is retired.
        /// </summary>
        protected virtual IEnumerator InvokeSkillRoutine() {
            var routine = CurrentSkillEffect.Invoke();
            while (routine.MoveNext()) {
                yield return null;
            }

            bool completed = false;
            WarField.CommandDispatcher.Dispatch(CommandType.InvokeSkill, this, () => {
                completed = true;
            });
            while (!completed) {
                yield return null;
            }

            if(!CurrentSkillEffect.IsCompleted) {
                activeSkillEffectMap.Add(CurrentSkillEffect.ID, CurrentSkillEffect);
            }
            CurrentSkillEffect = null;

            WarField.Save();
            if (!WarField.ValidateTime()) {
                WarField.Retire(true);
                yield break;
            }
        }
        
        /// <summary>
        /// An ID that isn't there is ignored.
        /// </summary>
        public void RemoveActiveSkillEffect(ISkillEffect skillEffect) {
            if(activeSkillEffectMap.ContainsKey(skillEffect.ID)) {
                activeSkillEffectMap.Remove(skillEffect.ID);
            }
        }
        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public ISkillEffect GetActiveSkillEffectByID(uint skillEffectID) {
            if(!activeSkillEffectMap.ContainsKey(skillEffectID)) {
                return null;
            }
            return activeSkillEffectMap[skillEffectID];
        }
        
        
        
        /// <summary>
        /// The base does not start or stop auto play; both calls return false.
        /// </summary>
        public virtual bool StartAuto() {
            return false;
        }

        public virtual bool StopAuto() {
            return false;
        }

        /// <summary>
        /// Covers every unit in the deck, not only those standing on an area.
        /// </summary>
        public virtual void UpdateCharacterTypeEffects(bool isCheckAlive) {
            foreach (var eachUnit in Deck.Units) {
                eachUnit.UpdateCharacterTypeEffects(isCheckAlive);
            }
        }

        /// <summary>
        /// Acts only on a unit with no life left. Its type effects are refreshed without the alive
        /// check before the recovery routine starts.
        /// </summary>
        public virtual void RecoverEmptyLife(IUnit unit) {
            if(unit.TotalRemainingLife() > 0) {
                return;
            }
            unit.UpdateCharacterTypeEffects(false);
            var routine = RecoverEmptyLifeRoutine(unit);
            StartCoroutine(routine);
        }
        /// <summary>
        /// resetMoveCount is true only when the deck has a unit on some area. It is passed to the
        /// unit's recovery, and only then is AdjustActionCountPerTurnAfterRecoverEmptyLife called,
        /// which is empty in the base.
        /// </summary>
        protected virtual IEnumerator RecoverEmptyLifeRoutine(IUnit unit) {
            var unitsAlive = Deck.UnitsOnAnyArea();
            bool resetMoveCount = unitsAlive.Count > 0;
            
            var recoverRoutine = unit.RecoverEmptyLife(resetMoveCount);
            while (recoverRoutine.MoveNext()) {
                yield return null;
            }
            
            if (resetMoveCount) {
                AdjustActionCountPerTurnAfterRecoverEmptyLife();
            }
        }
        
        public virtual void ExtendRound() {
            var routine = ExtendRoundRoutine();
            StartCoroutine(routine);
        }
        /// <summary>
        /// Adds ExtraRoundPerExtendRound rounds to the war field, then yields until the ExtendRound
        /// command reports completion.
        /// </summary>
        protected virtual IEnumerator ExtendRoundRoutine() {
            WarField.ExtendRound(ExtraRoundPerExtendRound);
            
            bool completed = false;
            WarField.CommandDispatcher.Dispatch(CommandType.ExtendRound, this, () => {
                completed = true;
            });
            while (!completed) {
                yield return null;
            }
        }
        
        protected virtual void AdjustActionCountPerTurnAfterRecoverEmptyLife() {
        }

        public virtual void DropLoot(ILootModel loot) {
            
        }

        
        //export
        public List<WarFieldEventMasterEntry> GetWarFieldEvents(WarFieldEventType warFieldEventType) {
            // Returns a copy, or an empty list for an unknown type, so callers never get null and
            // can't change the index.
            if (warFieldEventMastersByType.ContainsKey((uint)warFieldEventType)) {
                return new List<WarFieldEventMasterEntry>(warFieldEventMastersByType[(uint)warFieldEventType]);
            }
            return new List<WarFieldEventMasterEntry>();
        }
        
        //export
        public List<WarFieldEventMasterEntry> GetWarFieldEventsByTriggerGroup(uint triggerGroup) {
            if (warFieldEventMastersByTriggerGroup.ContainsKey(triggerGroup)) {
                return new List<WarFieldEventMasterEntry>(warFieldEventMastersByTriggerGroup[triggerGroup]);
            }
            return new List<WarFieldEventMasterEntry>();
        }
        
        //export
        public WarFieldEventMasterEntry GetWarFieldEventByTriggerGroupAndTriggerSide(uint triggerGroup, uint triggerSide) {
            // A lot entry for side 0 takes precedence over triggerSide. If the group has side 0,
            // only that event is tried, even when its ID has no master. For example, group 5
            // holding {0: 12, 2: 30} returns master 12 for any side. Returns null when the group,
            // side or master is missing.
            if (validTriggerLotDataDict.ContainsKey(triggerGroup)) {
                if (validTriggerLotDataDict[triggerGroup].ContainsKey(0)) {
                    var warFieldEventID = validTriggerLotDataDict[triggerGroup][0];
                    if (warFieldEventMastersByID.ContainsKey(warFieldEventID)) {
                        return warFieldEventMastersByID[warFieldEventID];
                    }
                }
                else if (validTriggerLotDataDict[triggerGroup].ContainsKey(triggerSide)) {
                    var warFieldEventID   = validTriggerLotDataDict[triggerGroup][triggerSide];
                    if (warFieldEventMastersByID.ContainsKey(warFieldEventID)) {
                        return warFieldEventMastersByID[warFieldEventID];
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns 0 for events never processed.
        /// </summary>
        public uint GetWarFieldEventProcessCount(uint warFieldEventMasterID) {
            if (warFieldEventProcessCountMap.ContainsKey(warFieldEventMasterID)) {
                return warFieldEventProcessCountMap[warFieldEventMasterID];
            }
            return 0;
        }
        
        /// <summary>
        /// Starts at 1 on the first call. Counts carry over through ToSaveData and LoadSaveData.
        /// </summary>
        public void IncrementWarFieldEventProcessCount(uint warFieldEventMasterID) {
            if (!warFieldEventProcessCountMap.ContainsKey(warFieldEventMasterID)) {
                warFieldEventProcessCountMap.Add(warFieldEventMasterID, 1);
            }
            else {
                warFieldEventProcessCountMap[warFieldEventMasterID]++;
            }
        }
        
        /// <summary>
        /// Reads the layout ToSaveData writes. Numbers are parsed from their string form, so both
        /// numeric and string values load. Initialize and PostInitialize must have run first: this
        /// adds to the process count and active effect maps, where an existing key throws, and it
        /// builds effects with WarField. Skills absent from SkillMap keep their state, and Side and
        /// masterSide are not restored.
        /// </summary>
        public virtual void LoadSaveData(Dictionary<string, object> saveData) {
            var playerData = saveData["Player"] as Dictionary<string, object>;

            currentDropOrder = uint.Parse(playerData["CurrentDropOrder"].ToString());
            ActionCountPerTurn = uint.Parse(playerData["ActionCountPerTurn"].ToString());
            CurrentActionCount = uint.Parse(playerData["CurrentActionCount"].ToString());

            LastSkillEffectID = uint.Parse(playerData["LastSkillEffectID"].ToString());
            var skillDict = playerData["SkillMap"] as Dictionary<string, object>;
            // Skills are matched to saved entries by their SkillID as a string.
            skills.ForEach((ISkill skill) => {
                var key = skill.SkillID.ToString();
                if (skillDict.ContainsKey(key)) {
                    skill.LoadSaveData(skillDict[key] as Dictionary<string, object>);
                }
            });
            var warFieldEventProcessCountMap = playerData["WarFieldEventProcessCountMap"] as Dictionary<string, object>;
            foreach (var eachPair in warFieldEventProcessCountMap) {
                this.warFieldEventProcessCountMap.Add(uint.Parse(eachPair.Key.ToString()), uint.Parse(eachPair.Value.ToString()));
            }
            
            if (playerData.ContainsKey("ActiveSkillEffects")) {
                var skillEffectFactory = new SkillEffectFactory(WarField);
                var skillEffectDataList = playerData["ActiveSkillEffects"] as List<object>;
                foreach (var skillEffectData in skillEffectDataList) {
                    var skillEffectDataDict = skillEffectData as Dictionary<string, object>;
                    var skillID = uint.Parse(skillEffectDataDict["SkillID"].ToString());
                    // The saved SkillID is matched against each skill's ID property. An active
                    // effect whose skill is not found stops the load with an exception.
                    var skill = Skills.Find((ISkill eachSkill) => {
                        return eachSkill.ID == skillID;
                    });
                    if (skill == null) {
                        throw new Exception(string.Format("Invalid session. Skill not exists. SkillID:{0}", skillID));
                    }
                    // Each effect is rebuilt with its saved ID rather than a new one, so the keys
                    // in activeSkillEffectMap match those at save time.
                    var activeSkillEffect = skillEffectFactory.CreateEffect(
                        uint.Parse(skillEffectDataDict["ID"].ToString()),
                        skill,
                        this
                    );
                    activeSkillEffect.LoadSaveData(skillEffectDataDict);
                    activeSkillEffectMap.Add(activeSkillEffect.ID, activeSkillEffect);
                }
            }
            
            // The deck loads after the player fields and skill effects.
            Deck.LoadSaveData(playerData["Deck"] as Dictionary<string, object>);
            
            // GemHandler data sits beside Player at the top level. It is applied only when both
            // the key and the component exist.
            if(saveData.ContainsKey("GemHandler")) {
                var gemHandler = GetComponent<GemHandler>();
                if(gemHandler != null) {
                    gemHandler.LoadSaveData(saveData["GemHandler"] as Dictionary<string, object>);
                }
            }
        }
        /// <summary>
        /// Writes the player block under Player and, when a GemHandler component exists, its data
        /// under GemHandler. Side is written but not read back by LoadSaveData. ActiveSkillEffects
        /// is left out when empty, which is why LoadSaveData checks for the key.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData() {
            var sendData = new Dictionary<string, object>();
            var playerData = new Dictionary<string, object>();
            
            playerData["Side"] = Side;
            playerData["CurrentDropOrder"] = currentDropOrder;
            playerData["ActionCountPerTurn"] = ActionCountPerTurn;
            playerData["CurrentActionCount"] = CurrentActionCount;
            playerData["LastSkillEffectID"] = LastSkillEffectID;

            playerData["Deck"] = Deck.ToSaveData();

            var skillDict = new Dictionary<string, object>();
            skills.ForEach((ISkill skill) => {
                skillDict.Add(skill.SkillID.ToString(), skill.ToSaveData());
            });
            playerData["SkillMap"] = skillDict;

            var warFieldEventProcessCountMap = new Dictionary<string, object>();
            foreach(var eachPair in this.warFieldEventProcessCountMap) {
                // Keys are written as strings, and LoadSaveData parses them back to uint.
                warFieldEventProcessCountMap.Add(eachPair.Key.ToString(), eachPair.Value);
            }
            playerData["WarFieldEventProcessCountMap"] = warFieldEventProcessCountMap;

            var activeSkillEffectDataList = new List<object>();
            foreach (var eachPair in activeSkillEffectMap) {
                activeSkillEffectDataList.Add(eachPair.Value.ToSaveData());
            }
            if (activeSkillEffectDataList.Count > 0) {
                playerData["ActiveSkillEffects"] = activeSkillEffectDataList;
            }

            sendData["Player"] = playerData;
            
            var gemHandler = GetComponent<GemHandler>();
            if(gemHandler != null) {
                sendData["GemHandler"] = gemHandler.ToSaveData();
            }

            return sendData;
        }
        #endregion

        #region iPlayer getter setter
        UnityEngine.GameObject IPlayer.GetGameObject() {
            return GetGameObject();
        }
        #endregion

        #region member variables
        /// <summary>
        /// Source list behind Skills, walked in order by save and load.
        /// </summary>
        protected List<ISkill> skills;
        protected Dictionary<uint, List<WarFieldEventMasterEntry>> warFieldEventMastersByType;
        protected Dictionary<uint, List<WarFieldEventMasterEntry>> warFieldEventMastersByTriggerGroup;
        protected Dictionary<uint, WarFieldEventMasterEntry> warFieldEventMastersByID;
        //export
        protected Dictionary<uint, Dictionary<uint, uint>> validTriggerLotDataDict;//key:TriggerGroup, value:Dictionary<TriggerSide, EventID>
        /// <summary>
        /// Side that MasterPlayer resolves. It equals Side unless Initialize received a masterSide.
        /// </summary>
        uint masterSide;
        protected Dictionary<uint, uint> warFieldEventProcessCountMap;
        /// <summary>
        /// ID of the last invoked skill effect. It starts at 0, so the first effect is 1.
        /// </summary>
        protected uint LastSkillEffectID { get; set; }
        
        /// <summary>
        /// UpdateDroppedLootsMap files the loots in this list whose Dropped flag is set.
        /// </summary>
        protected List<ILootModel> reservedLoots;
        protected Dictionary<uint, List<ILootModel>> droppedLootsMap;
        /// <summary>
        /// Reset to 0 by Initialize and carried through save data.
        /// </summary>
        protected uint currentDropOrder;
        
        /// <summary>
        /// Effects still running after invocation, keyed by effect ID.
        /// </summary>
        protected Dictionary<uint, ISkillEffect> activeSkillEffectMap;
        /// <summary>
        /// Set by PostInitialize; most methods here need it.
        /// </summary>
        protected IWarField WarField { get; set; }
        #endregion
    }
}
