/*
 * Drives a computer-controlled unit on the war field from an enemy unit record and a list of war
 * field event masters. Initialize stores both, and PostInitialize then places a visible unit in
 * its starting area, sets the spawn flag and builds a move tactic. During play the tactic can be
 * swapped by EnemyChangeMoveTactic events, matched either by round at the start of a turn or by
 * the area where a user-side unit ends its action. Reinforcement spawning and unit change move the
 * unit into an area and hand over characters and skill effects, and save data keeps the spawn flag
 * of hidden units.
 */
namespace Landetix.GameComponent.WarField.Model.Unit {
    public abstract class NonUserBase : UnitBase {
        #region Member Fields
        /// <summary>
        /// Every property that reads from enemyUnit dereferences it directly, so those properties
        /// need Initialize to have run first.
        /// </summary>
        protected Landetix.Model.WarField.EnemyUnit enemyUnit = null;
        protected System.Collections.Generic.List<Landetix.Dao.MasterData.WarFieldEventMasterEntry> warFieldEventMasters = null;
        #endregion

        #region Properties
        public uint EnemeyUnitID { get { return this.enemyUnit.ID; } }
        public bool IsHidden { get { return this.enemyUnit.IsHidden; } }
        /// <summary>
        /// Starts false only for hidden units and becomes true through SpawnReinforcement or
        /// loading.
        /// </summary>
        public bool IsSpawned { get; protected set; }
        public uint InitialAreaID { get { return this.enemyUnit.WarFieldAreaID; } }
        public override bool IsRare { get { return this.enemyUnit.IsRare; } }
        public override bool IsMainUnit { get { return this.enemyUnit.IsMainUnit; } }
        #endregion

        #region Constructor
        protected NonUserBase() : base() {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs the parameterless base Initialize before storing the record, and must come before
        /// PostInitialize, which reads enemyUnit.
        /// </summary>
        public void Initialize(Landetix.Model.WarField.EnemyUnit enemyUnit, System.Collections.Generic.List<Landetix.Dao.MasterData.WarFieldEventMasterEntry> warFieldEventMasters) {
            this.Initialize();

            this.enemyUnit = enemyUnit;

            // A null list is replaced with an empty one, so the Find calls made during turns need
            // no null check.
            if (warFieldEventMasters == null) {
                warFieldEventMasters = new System.Collections.Generic.List<Landetix.Dao.MasterData.WarFieldEventMasterEntry>();
            }
            this.warFieldEventMasters = warFieldEventMasters;

            this.UnitID = enemyUnit.UnitID;
        }

        public virtual void PostInitialize(Landetix.GameComponent.WarField.Model.IWarField warField, Landetix.GameComponent.WarField.Model.Player.NonUserBase player, Landetix.GameComponent.WarField.Model.Deck.NonUserBase deck, Landetix.GameComponent.WarField.Model.Chain.WarFieldChainData chainData) {
            base.PostInitialize(warField, player, deck, chainData);

            var targetEnemyUnit = this.enemyUnit;
            // An area ID of 0 means no starting area. Hidden units are not placed here and enter
            // later through SpawnReinforcement. If the lookup returns null, CurrentArea is left
            // unchanged.
            if (targetEnemyUnit.WarFieldAreaID > 0 && !targetEnemyUnit.IsHidden) {
                var area = this.warField.GetAreaByID(targetEnemyUnit.WarFieldAreaID);
                if (area != null) {
                    area.AddUnit(this);
                    area.ChangeOwnerPlayer(this.player.MasterPlayer);
                    this.CurrentArea = area;
                }
            }

            if (targetEnemyUnit.IsHidden) {
                this.IsSpawned = false;
            } else {
                this.IsSpawned = true;
            }

            var moveTacticFactory = new Landetix.GameComponent.WarField.Model.Unit.MoveTactic.MoveTacticFactory(this.warField);
            // The initial tactic comes from the enemy unit record, whether or not the unit was
            // placed.
            this.moveTactic = moveTacticFactory.CreateMoveTactic(this, targetEnemyUnit);
        }

        public override System.Collections.IEnumerator ProcessBeginningOfTurn() {
            // Takes only the first EnemyChangeMoveTactic event whose Turn equals the current
            // round.
            var moveTacticEventMaster = this.warFieldEventMasters.Find(eventMaster => {
                var isMatchedEvent = eventMaster.Type == (uint)Landetix.Model.WarField.WarFieldEventType.EnemyChangeMoveTactic
                                     && eventMaster.Turn == this.warField.CurrentRound;

                return isMatchedEvent;
            });

            var moveTacticFactory = new Landetix.GameComponent.WarField.Model.Unit.MoveTactic.MoveTacticFactory(this.warField);
            if(moveTacticEventMaster != null) {
                global::Debug.Log(string.Format("Change move tactic. Unit:{0}-{1} Event:{2}", this.Side, this.UnitID, moveTacticEventMaster));
                this.moveTactic = moveTacticFactory.CreateMoveTactic(this, moveTacticEventMaster);
            }

            // The base coroutine is stepped manually and yields null once per step, so the tactic
            // is already replaced before any base turn logic runs.
            var baseRoutine = base.ProcessBeginningOfTurn();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }
        }

        public override System.Collections.IEnumerator ProcessMainOfUnitAction() {
            var baseRoutine = base.ProcessMainOfUnitAction();
            while (baseRoutine.MoveNext()) {
                yield return null;
            }

            // With no selectable areas, the tactic is never consulted and no area is selected.
            var selectableAreas = this.GetCurrentSelectableAreas();
            if (selectableAreas.Count == 0) {
                global::Debug.Log("Non-user player cant move any units. Skip action.");
                yield break;
            }

            var moveArea = this.moveTactic.SelectArea();
            moveArea.Select();
        }

        public override System.Collections.IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit) {
            var baseRoutine = base.ProcessEndingOfUnitAction(currentUnit);
            while (baseRoutine.MoveNext()) {
                yield return null;
            }

            // Runs only after the base ending routine has finished all of its steps.
            this.ChangeMoveTacticOnEndingOfUnitAction(currentUnit);
        }

        protected virtual void ChangeMoveTacticOnEndingOfUnitAction(IUnit unit) {
            if (unit == null) {
                return;
            }

            var currentUnitAreaId = unit.CurrentArea.ID;
            // Only units on the User side can trigger a change, and for any other side the events
            // are not searched at all.
            var moveTacticEventMaster = unit.Side != Landetix.GameComponent.WarField.Model.Side.User ? null : this.warFieldEventMasters.Find(eventMaster => {
                var isMatchedEvent = false;
                // Find returns 0 when no ID matches, so an area ID of 0 in the list can never
                // match. The event also requires this unit to have a CurrentArea.
                var isTargetEvent = eventMaster.Type == (uint)Landetix.Model.WarField.WarFieldEventType.EnemyChangeMoveTactic
                                     && this.CurrentArea != null
                                     && eventMaster.WarFieldAreaIDs.Find(eachAreaID => eachAreaID == currentUnitAreaId) != 0;
                if (isTargetEvent) {
                    if (eventMaster.Rate == null) {
                        isMatchedEvent = true;
                    } else {
                        // Rate is in units of 0.0001. For example, Rate 2500 gives a threshold of
                        // 0.25, about a 25% chance. A fresh roll is made for each candidate in
                        // list order, and the first event that passes wins. A null Rate always
                        // matches.
                        var randomValue = UnityEngine.Random.Range(0, 1f);
                        if (randomValue < ((float)eventMaster.Rate.Value * 0.0001f)) {
                            isMatchedEvent = true;
                        }
                    }
                }

                return isMatchedEvent;
            });

            var moveTacticFactory = new Landetix.GameComponent.WarField.Model.Unit.MoveTactic.MoveTacticFactory(this.warField);
            if (moveTacticEventMaster != null) {
                global::Debug.Log(string.Format("Change move tactic. Unit:{0}-{1} Event:{2}", this.Side, this.UnitID, moveTacticEventMaster));
                this.moveTactic = moveTacticFactory.CreateMoveTactic(this, moveTacticEventMaster);
            }
        }

        /// <summary>
        /// Unlike PostInitialize, this does not change the owner of the area. The tactic is rebuilt
        /// from the record, as on initial placement.
        /// </summary>
        public void SpawnReinforcement(IPlayer player, IArea area) {
            area.AddUnit(this);
            this.CurrentArea = area;
            var moveTacticFactory = new Landetix.GameComponent.WarField.Model.Unit.MoveTactic.MoveTacticFactory(this.warField);
            this.moveTactic = moveTacticFactory.CreateMoveTactic(this, this.enemyUnit);
            this.IsSpawned = true;
        }

        /// <summary>
        /// Order matters: the replacement first copies this unit's area, characters and skill
        /// effects, then this unit's characters hand over, and only then does the player spawn
        /// reinforcements.
        /// </summary>
        public System.Collections.IEnumerator ChangeToAnotherUnit(NonUserBase changedEnemyUnit, Landetix.Dao.MasterData.WarFieldEventMasterEntry eventMaster) {

            changedEnemyUnit.TakeOverFromUnit(this);
            this.characters.ForEach(character => {
                character.TakeOverToCharacter();
            });

            // The player is looked up by the replacement's side, not by this unit's side.
            var player = this.warField.GetPlayerBySide(changedEnemyUnit.Side);
            var spawnReinforcementRoutine = player.SpawnReinforcementsOnChangeUnit(this, changedEnemyUnit, eventMaster);
            while (spawnReinforcementRoutine.MoveNext()) {
                yield return null;
            }

            var currentEnemyArea = changedEnemyUnit.CurrentArea;
            // A battle is set up only when the player finds an opponent in the area the
            // replacement now occupies.
            var canBattleUnit = player.SelectFirstOrderOpponentUnit(currentEnemyArea);
            if (canBattleUnit != null) {
                this.warField.SetUnitsInBattle(changedEnemyUnit, canBattleUnit);
            }
        }

        public void TakeOverFromUnit(NonUserBase originUnit) {
            this.CurrentArea = originUnit.CurrentArea;
            // After takeover, LastArea equals CurrentArea.
            this.LastArea = this.CurrentArea;

            // Dictionary.Add throws on a duplicate SlotID in the origin unit. The indexer below
            // throws if one of this unit's slots has no counterpart in the origin.
            var originCharacterBySlot = new System.Collections.Generic.Dictionary<byte, ICharacter>();
            originUnit.Characters.ForEach(character => {
                var slotId = character.SlotID;
                originCharacterBySlot.Add(slotId, character);
            });

            this.Characters.ForEach(character => {
                var slotId = character.SlotID;
                var originCharacter = originCharacterBySlot[slotId];
                character.TakeOverFromCharacter(originCharacter);
            });

            var skillEffects = originUnit.SkillEffects;
            if (skillEffects != null) {
                // Every effect is removed from the origin, but it is added to this unit only when
                // ChangeSkillEffect returns true.
                skillEffects.ForEach(skillEffect => {
                    var changeSkillEffectResult = skillEffect.ChangeSkillEffect(originUnit, this);
                    if (changeSkillEffectResult) {
                        this.AddSkillEffect(skillEffect);
                    }
                    originUnit.RemoveSkillEffect(skillEffect);
                });
            }
        }
        #endregion

        #region Save & Load
        public override void LoadSaveData(System.Collections.Generic.Dictionary<string, object> saveData) {
            base.LoadSaveData(saveData);

            // A missing key defaults to spawned, which matches ToSaveData writing the flag only
            // for hidden units. Parsing goes through ToString, so either a bool or a
            // "True"/"False" string loads.
            if(saveData.ContainsKey("IsSpawned")) {
                this.IsSpawned = bool.Parse(saveData["IsSpawned"].ToString());
            } else {
                this.IsSpawned = true;
            }

            // Once the unit is spawned, its UnitSpawnStandby component is destroyed.
            var spawnStandby = this.GetComponent<UnitSpawnStandby>();
            if(this.IsSpawned && spawnStandby != null) {
                UnityEngine.Object.Destroy(spawnStandby);
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> ToSaveData() {
            // The empty dictionary is immediately replaced, so the entries below are written into
            // the dictionary that the base returns.
            var returnValue = new System.Collections.Generic.Dictionary<string, object>();
            returnValue = base.ToSaveData();

            if (this.IsHidden) {
                returnValue["IsSpawned"] = this.IsSpawned;
            }

            return returnValue;
        }
        #endregion
    }
}
