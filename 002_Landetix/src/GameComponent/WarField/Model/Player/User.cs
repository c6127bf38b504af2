/*
 * Runs the human-controlled side of a war-field match on top of PlayerBase: setup, round, turn and
 * unit-action coroutines, map events, auto play, gem-paid recovery and round extension, and save
 * data for helper characters. Initialize only stores the deck, skills, win-condition type and
 * text, reserved loots and city power-up map. PostInitialize must follow once the war field is
 * available, because it builds the win condition and post-initializes the deck and every skill.
 * Most overrides step a base coroutine to its end, yielding null each step, and add their own work
 * before or after it. Map events are filtered by process count and area, drawn at random, run as
 * dispatched commands whose callback ends a wait loop, and then counted so they are not picked
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.WarField.Model.Setting;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.Model.City;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Player {
    public class User : PlayerBase {
        /// <summary>
        /// Builds a new nested list on every read, holding one group with one line: the
        /// winConditionText passed to Initialize.
        /// </summary>
        public override List<List<string>> WinConditionDescriptions {
            get {
                return new List<List<string>> {
                    new List<string> {
                        winConditionText
                    }
                };
            }
        }

        /// <summary>
        /// Constant value; it does not depend on any event master or setting.
        /// </summary>
        public override uint ExtraRoundPerExtendRound {
            get {
                return 3;
            }
        }

        /// <summary>
        /// Keyed by character attribute ID; LoadSaveData looks up each helper's AttributeID here
        /// and tolerates both a null map and a missing key.
        /// </summary>
        private Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap;
        public Statistic Statistic { get; set; }
        private uint winConditionType;
        private string winConditionText;

        /// <summary>
        /// Stored in the cross-session setting object, not on this player, so every read and write
        /// goes through GetOrCreateSetting.
        /// </summary>
        public override bool SkipBattleEnabled {
            get {
                return CrossSessionSetting.GetOrCreateSetting().EnableSkipBattle;
            }
            set {
                CrossSessionSetting.GetOrCreateSetting().EnableSkipBattle = value;
            }
        }

        public User() : base() {
        }

        /// <summary>
        /// The user skills are copied into a new List&lt;ISkill&gt; because List&lt;Skill.User&gt;
        /// cannot be assigned to List&lt;ISkill&gt;; a generic List is invariant. The loots are
        /// kept as reserved loots and are later matched to GetLoot events by their WarFieldEventID.
        /// Each call replaces Statistic with a fresh one.
        /// </summary>
        public void Initialize(uint side, Deck.User deck, List<Skill.User> userSkills, uint winConditionType, string winConditionText, List<ILootModel> loots, List<WarFieldEventMasterEntry> warFieldEventMasters, List<UserWarFieldEventPreLotDataEntry> userWarFieldEventPreLotDataList, List<UserWarFieldEventTriggerLotDataEntry> userWarFieldEventTriggerLotDataList, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap) {
            base.Initialize(side, warFieldEventMasters, userWarFieldEventPreLotDataList, userWarFieldEventTriggerLotDataList, null);
            this.Deck = deck;
            List<ISkill> skills = new List<ISkill>();
            userSkills.ForEach(delegate(Skill.User skill) {
                skills.Add(skill);
            });
            this.skills = skills;
            this.cityPowerUpParamMap = cityPowerUpParamMap;
            this.winConditionType = winConditionType;
            this.winConditionText = winConditionText;
            this.reservedLoots = loots;
            this.Statistic = new Statistic();
        }

        /// <summary>
        /// Runs after the base call and reads this.WarField to create the win condition. The casts
        /// expect Deck and every skill to be the Deck.User and Skill.User objects given to
        /// Initialize. The action count is reset last, so it counts units after the deck has been
        /// post-initialized.
        /// </summary>
        public override void PostInitialize(IWarField warField, WarFieldChainData chainData) {
            base.PostInitialize(warField, chainData);
            IsAuto = false;
            CurrentActionCount = 0;
            IWinCondition winCondition = new WinConditionFactory().Create(winConditionType, this, this.WarField);
            this.WinCondition = winCondition;
            (this.Deck as Deck.User).PostInitialize(warField, this, chainData);
            skills.ForEach(delegate(ISkill skill) {
                (skill as Skill.User).PostInitialize(warField, chainData);
            });
            ResetActionCountPerTurn();
        }

        /// <summary>
        /// The base routine is run to its end first. On round 1 only, the starting areas are
        /// counted as visited, and if a WarFieldScore component is present, the areas of units that
        /// have an area are marked as occupied. Units without a CurrentArea are left out.
        /// </summary>
        public override IEnumerator ProcessBeginningOfRound() {
            IEnumerator baseRoutine = base.ProcessBeginningOfRound();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }
            if (WarField.CurrentRound == 1) {
                Statistic.CountInitialAreaAsVisitArea(Deck.Units);
                WarFieldScore score = GetComponent<WarFieldScore>();
                if (score != null) {
                    List<IArea> initialAreas = Deck.Units
                        .Where((u)=>u.CurrentArea != null)
                        .Select((u)=>u.CurrentArea).ToList();
                    score.MarkInitialAreasOccupied(initialAreas);
                }
            }
        }

        /// <summary>
        /// Runs only when there is no winner and at most one round remains. If the win condition
        /// has no RoundLimit part, an EndLastRound command is dispatched, and the loop waits frame
        /// by frame for its callback before the base routine runs. A callback that fires during
        /// Dispatch itself skips the wait.
        /// </summary>
        public override IEnumerator FinishEndingOfRound() {
            if (WarField.WinnerPlayer == null && WarField.RemainingRound <= 1) {
                if (!WinCondition.ContainsTypeCombination(new HashSet<Type> {
                    typeof(RoundLimit),
                })) {
                    bool completed = false;
                    WarField.CommandDispatcher.Dispatch(CommandType.EndLastRound, this, delegate() {
                        completed = true;
                    });
                    while (!completed) {
                        yield return null;
                    }
                }
            }
            IEnumerator baseRoutine = base.FinishEndingOfRound();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }
        }

        /// <summary>
        /// The tutorial trigger fires before the base routine is stepped. The per-turn action count
        /// is reset only after the base routine has finished.
        /// </summary>
        public override IEnumerator ProcessBeginningOfTurn() {
            IEnumerator baseRoutine = base.ProcessBeginningOfTurn();
            TutorialDirector.Instance.TryProgress(TutorialProcess.TutorialFlowTrigger.ProgressViewing, null);
            while (baseRoutine.MoveNext()) {
                yield return null;
            }
            ResetActionCountPerTurn();
        }

        /// <summary>
        /// Works on the current player, which need not be this user. It keeps AppearSpecialArea
        /// events of that player that have not been processed yet and whose Turn equals the current
        /// round. Their counts are raised before the cut scenes play, so they count as processed
        /// even when their target area is not found later.
        /// </summary>
        protected override IEnumerator AppearSpecialAreaOnBeginningOfTurn() {
            List<WarFieldEventMasterEntry> filteredEventMasters = null;
            uint round = WarField.CurrentRound;
            IPlayer player = WarField.GetCurrentPlayer();
            List<WarFieldEventMasterEntry> eventMasters = player.GetWarFieldEvents(WarFieldEventType.AppearSpecialArea);
            if (eventMasters.Count > 0) {
                filteredEventMasters = eventMasters.FindAll(delegate(WarFieldEventMasterEntry each) {
                    if (player.GetWarFieldEventProcessCount(each.ID) > 0) {
                        return false;
                    }
                    return each.Turn == round;
                });
            }
            if (filteredEventMasters == null || filteredEventMasters.Count == 0) {
                yield break;
            }
            filteredEventMasters.ForEach(delegate(WarFieldEventMasterEntry eventMaster) {
                player.IncrementWarFieldEventProcessCount(eventMaster.ID);
            });
            // The cut-scene queue is a component on the war field's game object; all picked events
            // are queued and played before any area is switched on.
            ICutSceneQueue cutSceneQueue = WarField.GetGameObject().GetComponent(typeof(ICutSceneQueue)) as ICutSceneQueue;
            cutSceneQueue.Enqueue(filteredEventMasters);
            IEnumerator playAllRoutine = cutSceneQueue.PlayAll();
            while (playAllRoutine.MoveNext()) {
                yield return null;
            }
            // All special-area routines advance together, one step per frame. Each routine
            // leaves the list when it finishes. Events whose area ID is not found are
            // skipped.
            List<IEnumerator> routines = new List<IEnumerator>();
            List<IArea> targetAreas = new List<IArea>();
            foreach (WarFieldEventMasterEntry eventMaster in filteredEventMasters) {
                IArea targetArea = WarField.GetAreaByID(eventMaster.TargetAreaID);
                if (targetArea != null) {
                    IEnumerator routine = targetArea.TurnOnSpecialArea(eventMaster);
                    routines.Add(routine);
                    targetAreas.Add(targetArea);
                }
            }
            while (routines.Count > 0) {
                // Steps each routine once, in order; a finished routine is removed, so the loop
                // waits for the slower routines.
                routines.RemoveAll(routine => !routine.MoveNext());
                yield return null;
            }


            // Areas are settled one after another, only for areas that were found above. Areas
            // with no live unit are skipped, and only the first live unit is passed to
            // AfterSettled.
            foreach (IArea targetArea in targetAreas) {
                List<IUnit> targetUnitsAlive = targetArea.GetUnitsAlive();
                if (targetUnitsAlive.Count == 0) {
                    continue;
                }
                IUnit targetUnit = targetUnitsAlive[0];
                IEnumerator settleRoutine = targetArea.AfterSettled(targetUnit);
                while (settleRoutine.MoveNext()) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Acts only in auto mode and only during this player's own turn; otherwise it ends at
        /// once. In auto mode it runs the deck's current unit's main action to its end.
        /// </summary>
        public override IEnumerator ProcessMainOfUnitAction() {
            if (!IsAuto) {
                yield break;
            }

            if (this != WarField.GetCurrentPlayer()) {
                yield break;
            }
            Debug.Log("Process auto unit action of user player");

            IUnit unit = Deck.CurrentUnit;
            IEnumerator unitRoutine = unit.ProcessMainOfUnitAction();
            while (unitRoutine.MoveNext()) {
                yield return null;
            }
        }

        /// <summary>
        /// Because of the short-circuit, CanMove is called only when this is the current player.
        /// End-of-action events run only when the current unit cannot move any more, and always
        /// before the base routine.
        /// </summary>
        public override IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit) {
            IPlayer currentPlayer = WarField.GetCurrentPlayer();
            bool unitCanMove = this == currentPlayer && Deck.CurrentUnit.CanMove();
            if (this == currentPlayer && !unitCanMove) {
                IEnumerator eventRoutine = ProcessEventsOnEndingOfUnitAction();
                while (eventRoutine.MoveNext()) {
                    yield return null;
                }
            }

            IEnumerator baseRoutine = base.ProcessEndingOfUnitAction(currentUnit);
            while (baseRoutine.MoveNext()) {
                yield return null;
            }
        }

        public override IEnumerator ProcessEndingOfBattle() {
            IEnumerator baseRoutine = base.ProcessEndingOfBattle();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }

            // The OR keeps the flag set once any battle ended with skipping on, even if skipping
            // is turned off later.
            Statistic.IsSkipBattleUsed |= SkipBattleEnabled;
        }

        /// <summary>
        /// Area ID 0 stands for "no area", used when there is no current unit or it has no area,
        /// and then no event runs. GetLoot is checked before ExtendRound, and both can fire in the
        /// same call. HandlingWarFieldEventMaster is set only while a command runs and is cleared
        /// after its callback. Raising the process count at the end keeps that event out of
        /// FindAllValidWarFieldEventMasters from then on.
        /// </summary>
        private IEnumerator ProcessEventsOnEndingOfUnitAction() {
            uint currentUnitAreaID = (uint)(Deck.CurrentUnit == null ? 0 : Deck.CurrentUnit.CurrentArea == null ? 0 : Deck.CurrentUnit.CurrentArea.ID);
            if (currentUnitAreaID == 0) {
                yield break;
            }

            // Only a GetLoot event that has a matching reserved loot can be drawn, so the Find
            // below looks up the loot tied to that event's ID.
            if (warFieldEventMastersByType.ContainsKey((uint)WarFieldEventType.GetLoot)) {
                List<WarFieldEventMasterEntry> warFieldEventMasters = FindAllValidWarFieldEventMasters(WarFieldEventType.GetLoot, currentUnitAreaID);
                WarFieldEventMasterEntry selectedWarFieldEventMaster = DrawWarFieldGetLootEventActivation(warFieldEventMasters);
                if (selectedWarFieldEventMaster != null) {
                    ILootModel droppledLoot = reservedLoots.Find(delegate(ILootModel reservedLoot) {
                        return reservedLoot.UserLootData.WarFieldEventID == selectedWarFieldEventMaster.ID;
                    });
                    DropLoot(droppledLoot);
                    UpdateDroppedLootsMap();

                    bool completed = false;
                    HandlingWarFieldEventMaster = selectedWarFieldEventMaster;
                    WarField.CommandDispatcher.Dispatch(CommandType.GetLootEvent, this, delegate() {
                        completed = true;
                    });
                    while (!completed) {
                        yield return null;
                    }
                    HandlingWarFieldEventMaster = null;

                    IncrementWarFieldEventProcessCount(selectedWarFieldEventMaster.ID);
                }
            }

            if (warFieldEventMastersByType.ContainsKey((uint)WarFieldEventType.ExtendRound)) {
                List<WarFieldEventMasterEntry> warFieldEventMasters = FindAllValidWarFieldEventMasters(WarFieldEventType.ExtendRound, currentUnitAreaID);
                WarFieldEventMasterEntry selectedWarFieldEventMaster = DrawWarFieldEventActivation(warFieldEventMasters);
                if (selectedWarFieldEventMaster != null) {

                    // The war field's rounds are extended before the ExtendRoundEvent command is
                    // dispatched, so the command's handling already sees the new round count.
                    uint extendRound = selectedWarFieldEventMaster.ExtendRound;
                    WarField.ExtendRound(extendRound);

                    bool completed = false;
                    HandlingWarFieldEventMaster = selectedWarFieldEventMaster;
                    WarField.CommandDispatcher.Dispatch(CommandType.ExtendRoundEvent, this, delegate() {
                        completed = true;
                    });
                    while (!completed) {
                        yield return null;
                    }
                    HandlingWarFieldEventMaster = null;

                    IncrementWarFieldEventProcessCount(selectedWarFieldEventMaster.ID);
                }
            }
        }

        /// <summary>
        /// Keeps entries that have not been processed yet, and that either have an empty area list,
        /// meaning any area, or list the given area. The indexer needs the type key, which both
        /// callers check first. Find returns 0 when no ID matches, so with areas {4, 7}, areaID 7
        /// is kept and areaID 5 is dropped.
        /// </summary>
        private List<WarFieldEventMasterEntry> FindAllValidWarFieldEventMasters(WarFieldEventType warFieldEventType, uint areaID) {
            return warFieldEventMastersByType[(uint)warFieldEventType].FindAll(delegate(WarFieldEventMasterEntry entry) {
                if (warFieldEventProcessCountMap.ContainsKey(entry.ID) && warFieldEventProcessCountMap[entry.ID] > 0) {
                    return false;
                }
                if (entry.WarFieldAreaIDs.Count > 0 && entry.WarFieldAreaIDs.Find(delegate(uint eachAreaID) {
                    return areaID == eachAreaID;
                }) == 0) {
                    return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Returns null for an empty list. The list is put in random order in place by a comparer
        /// that returns -1, 0 or 1 at random. The first entry with no Rate wins outright; an entry
        /// with a Rate must pass a roll at Rate / 10000, so 2500 gives a 25% chance. Returns null
        /// if every roll fails.
        /// </summary>
        private WarFieldEventMasterEntry DrawWarFieldEventActivation(List<WarFieldEventMasterEntry> warFieldEventMasters) {
            if (warFieldEventMasters.Count == 0) {
                return null;
            }

            warFieldEventMasters.Sort(delegate(WarFieldEventMasterEntry a, WarFieldEventMasterEntry b) {
                return UnityEngine.Random.Range(-1, 2);
            });
            foreach (WarFieldEventMasterEntry warFieldEventMaster in warFieldEventMasters) {
                if (warFieldEventMaster.Rate != null) {
                    if (!Lot(warFieldEventMaster.Rate.Value / 10000f)) {
                        continue;
                    }
                }
                return warFieldEventMaster;
            }

            return null;
        }

        /// <summary>
        /// Unlike DrawWarFieldEventActivation, Rate is never rolled. The first entry in random
        /// order that has a reserved loot with its ID is picked, and null comes back when none
        /// does.
        /// </summary>
        private WarFieldEventMasterEntry DrawWarFieldGetLootEventActivation(List<WarFieldEventMasterEntry> warFieldEventMasters) {
            if (warFieldEventMasters.Count == 0) {
                return null;
            }

            warFieldEventMasters.Sort(delegate(WarFieldEventMasterEntry a, WarFieldEventMasterEntry b) {
                return UnityEngine.Random.Range(-1, 2);
            });

            WarFieldEventMasterEntry selectedWarFieldEventMaster = warFieldEventMasters.Find(delegate(WarFieldEventMasterEntry eventMaster) {
                return reservedLoots.Find(delegate(ILootModel loot) {
                    return loot.UserLootData.WarFieldEventID == eventMaster.ID;
                }) != null;
            });

            return selectedWarFieldEventMaster;
        }

        /// <summary>
        /// Compares a uniform value between 0 and 1 with rate, so a rate of 0 never succeeds.
        /// </summary>
        private bool Lot(float rate) {
            return UnityEngine.Random.Range(0f, 1f) < rate;
        }

        /// <summary>
        /// Marks the attacking unit's current area as the area in serial battle.
        /// </summary>
        protected override void HandleSerialBattle() {
            IUnit unit = WarField.AttackingUnit;
            WarField.SetAreaInSerialBattle(unit.CurrentArea);
        }

        /// <summary>
        /// Gives one action per unit placed on any area: three placed units give 3, whatever their
        /// move counts.
        /// </summary>
        protected override void ResetActionCountPerTurn() {
            ActionCountPerTurn = (uint)Deck.UnitsOnAnyArea().Count;
        }

        /// <summary>
        /// The main unit is moved to the end of the list, so a non-main opponent is picked first.
        /// The main unit is returned only when it is the only one left: [main, A, B] becomes [A, B,
        /// main] and A is picked. Returns null when the area holds no opponents.
        /// </summary>
        public override IUnit SelectFirstOrderOpponentUnit(IArea area) {
            List<IUnit> opponentUnits = area.GetOpponentUnits(this);
            if (opponentUnits.Count == 0) {
                return null;
            }
            IUnit mainUnit = opponentUnits.Find(delegate(IUnit unit) {
                return unit.IsMainUnit;
            });
            if (mainUnit != null) {
                opponentUnits.Remove(mainUnit);
                opponentUnits.Add(mainUnit);
            }
            return opponentUnits[0];
        }

        /// <summary>
        /// The skill ID is counted before the base call, whatever the base call returns.
        /// </summary>
        public override bool InvokeSkill() {
            Statistic.InvokeSkill(CurrentSkillEffect.Skill.SkillID);
            return base.InvokeSkill();
        }

        /// <summary>
        /// The counter goes up before Drop, so each loot gets an order number one higher than the
        /// loot dropped before it.
        /// </summary>
        public override void DropLoot(ILootModel loot) {
            ++currentDropOrder;
            loot.Drop(currentDropOrder);
            UpdateDroppedLootsMap();
        }

        /// <summary>
        /// Returns false and does nothing when auto mode is already on. Otherwise it sets the flag
        /// and the statistic at once; when the StartAuto command ends, unit action restarts only if
        /// it is still this player's turn.
        /// </summary>
        public override bool StartAuto() {
            if (IsAuto) {
                return false;
            }

            IsAuto = true;
            Statistic.IsAutoUsed = true;

            Action onEnd = delegate() {
                IPlayer currentPlayer = WarField.GetCurrentPlayer();
                if (currentPlayer == this) {
                    WarField.RestartUnitAction();
                }
            };
            WarField.CommandDispatcher.Dispatch(CommandType.StartAuto, this, onEnd);
            return true;
        }

        /// <summary>
        /// Mirrors StartAuto: it returns false when not in auto mode and leaves Statistic
        /// unchanged.
        /// </summary>
        public override bool StopAuto() {
            if (!IsAuto) {
                return false;
            }

            IsAuto = false;

            Action onEnd = delegate() {
                IPlayer currentPlayer = WarField.GetCurrentPlayer();
                if (currentPlayer == this) {
                    WarField.RestartUnitAction();
                }
            };
            WarField.CommandDispatcher.Dispatch(CommandType.StopAuto, this, onEnd);
            return true;
        }

        /// <summary>
        /// After the base recovery, the gem handler pays for it and the statistic records whether
        /// any unit was still on the map. ConsumedGemAmount is copied from the handler's running
        /// total, not added. Outside a battle, if the unit's area holds no opponents of the side
        /// that owns it, the match is saved and time is checked: a failed check retires the match
        /// and stops here, otherwise unit action restarts. If opponents remain, the current unit
        /// changes. Inside a battle, the battle restarts.
        /// </summary>
        protected override IEnumerator RecoverEmptyLifeRoutine(IUnit unit) {
            IEnumerator baseRoutine = base.RecoverEmptyLifeRoutine(unit);
            while (baseRoutine.MoveNext()) {
                yield return null;
            }

            GemHandler gemHandler = GetComponent<GemHandler>();
            gemHandler.RecoverEmptyLife();

            List<IUnit> unitsAlive = Deck.UnitsOnAnyArea();
            if (unitsAlive.Count == 0) {
                ++Statistic.RecoverEmptyLifeWithoutUnitsAlive;
            } else {
                ++Statistic.RecoverEmptyLifeWithUnitsAlive;
            }

            Statistic.ConsumedGemAmount = gemHandler.ConsumedGemAmount;

            if (WarField.CurrentBattle == null) {
                List<IUnit> opponentUnits = unit.CurrentArea.GetOpponentUnits(WarField.GetPlayerBySide(unit.Side));
                if (opponentUnits.Count == 0) {
                    WarField.Save();
                    if (!WarField.ValidateTime()) {
                        WarField.Retire(true);
                        yield break;
                    }
                    WarField.RestartUnitAction();
                } else {
                    WarField.ChangeCurrentUnit();
                }
            }
            else {
                WarField.RestartBattleAfterContinue();
            }
        }

        /// <summary>
        /// Same gem bookkeeping as recovery: the handler charges for the extension, and the
        /// statistic's counter goes up and takes the handler's total.
        /// </summary>
        protected override IEnumerator ExtendRoundRoutine() {
            IEnumerator baseRoutine = base.ExtendRoundRoutine();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }

            GemHandler gemHandler = GetComponent<GemHandler>();
            gemHandler.ExtendRound();

            ++Statistic.ExtendRound;

            Statistic.ConsumedGemAmount = gemHandler.ConsumedGemAmount;
        }

        /// <summary>
        /// Unlike ResetActionCountPerTurn, this sums MaxMoveCount over the placed units: two units
        /// with 2 and 3 moves give 5 actions.
        /// </summary>
        protected override void AdjustActionCountPerTurnAfterRecoverEmptyLife() {
            uint actionCount = 0;
            Deck.UnitsOnAnyArea().ForEach(delegate(IUnit unit) {
                actionCount += unit.MaxMoveCount;
            });
            ActionCountPerTurn = actionCount;
        }

        /// <summary>
        /// Helpers are rebuilt only when the key is present; otherwise the current helper children
        /// are kept. The existing helper children are destroyed, a selector is added and
        /// initialized if missing, and one child game object is created per saved entry. Each
        /// entry's city power-up params are looked up by attribute ID and set to null when the map
        /// or the entry is missing. The base data is loaded last.
        /// </summary>
        public override void LoadSaveData(Dictionary<string, object> saveData) {
            if (saveData.ContainsKey("HelperCharacters")) {
                UserHelperCharacter[] userHelperCharacters = this.gameObject.GetComponentsInChildren<UserHelperCharacter>();
                foreach (UserHelperCharacter userHelperCharacter in userHelperCharacters) {
                    GameObject.Destroy(userHelperCharacter.gameObject);
                }
                UserHelperCharacterSelector userHelperCharacterSelector = this.gameObject.GetComponent<UserHelperCharacterSelector>();
                if (userHelperCharacterSelector == null) {
                    userHelperCharacterSelector = this.gameObject.AddComponent<UserHelperCharacterSelector>();
                    userHelperCharacterSelector.Initialize(this);
                }
                List<object> userHelperCharactersSaveData = saveData["HelperCharacters"] as List<object>;
                foreach (object helperCharacterSaveData in userHelperCharactersSaveData) {
                    Dictionary<string, object> userHelperCharacterSaveData = helperCharacterSaveData as Dictionary<string, object>;
                    GameObject eachGameObject = new GameObject();
                    eachGameObject.transform.parent = this.gameObject.transform;
                    UserHelperCharacter userHelperCharacter = eachGameObject.AddComponent<UserHelperCharacter>();
                    userHelperCharacter.Initialize(userHelperCharacterSaveData, cityPowerUpParamMap);
                    uint attributeID = userHelperCharacter.UserCharacterData.AttributeID;
                    CityModel.PowerUpParams? cityPowerUpParam = null;
                    if (cityPowerUpParamMap != null && cityPowerUpParamMap.ContainsKey(attributeID)) {
                        cityPowerUpParam = cityPowerUpParamMap[attributeID];
                    }
                    userHelperCharacter.UserCharacterData.CityPowerUpParams = cityPowerUpParam;
                    eachGameObject.name = string.Format("HelperCharacter_{0}", userHelperCharacter.Index);
                }
            }
            base.LoadSaveData(saveData);
        }

        /// <summary>
        /// The HelperCharacters key is written only when at least one helper child exists, which
        /// matches the check in LoadSaveData.
        /// </summary>
        public override Dictionary<string, object> ToSaveData() {
            Dictionary<string, object> saveData = base.ToSaveData();
            UserHelperCharacter[] userHelperCharacters = this.gameObject.GetComponentsInChildren<UserHelperCharacter>();
            if (userHelperCharacters.Length > 0) {
                List<object> userHelperCharactersSaveData = new List<object>();
                foreach (UserHelperCharacter userHelperCharacter in userHelperCharacters) {
                    userHelperCharactersSaveData.Add(userHelperCharacter.ToSaveData());
                }
                saveData["HelperCharacters"] = userHelperCharactersSaveData;
            }
            return saveData;
        }
    }
}
