/*
 * Runs one war-field session as a nested state machine of round, turn, unit action and battle,
 * driven by Unity coroutines. Initialize builds lookup tables from the players, areas and master
 * data, PostInitialize connects areas and players back to the field and creates the command
 * dispatcher, and Run starts the loop. Each phase has a Process coroutine that sets its Beginning
 * state, steps player routines and dispatches a command. That command's callback starts a Finish
 * coroutine, which sets the next state and uses the Can predicates to choose the following phase.
 * ToSaveData, Save and LoadSaveData persist these states, and ResumeMain continues from whatever
 * state was restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel.Transaction;
using TeldaRel;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.WarField.Model.Battle;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.GameComponent.WarField.Model.Version;
using Landetix.HadoopLogs;
using Landetix.Model.Battle;
using Landetix.Model.CutScene;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using Landetix.Model;
using User = Landetix.GameComponent.WarField.Model.Player.User;
using NonUserBase = Landetix.GameComponent.WarField.Model.Unit.NonUserBase;


namespace Landetix.GameComponent.WarField.Model
{
    using CutScene = Landetix.Model.WarField.CutScene;
    /// <summary>
    /// The class works as a Unity component, since it calls StartCoroutine, GetComponent and
    /// gameObject. In the five state enums below, each level's Null value means no phase of that
    /// level is in progress.
    /// </summary>
    public class WarField : ModelBase, IWarField
    {
        /// <summary>
        /// Lifecycle of the whole field. ToSaveData stores these values as ints and LoadSaveData
        /// casts them back, so reordering the members changes the meaning of stored sessions.
        /// </summary>
        public enum State
        {
            Null = 0,
            Initialized,
            Main,
            Finalizing,
            Finalized
        }

        /// <summary>
        /// Null between rounds. CanBeginRound requires Null and CanEndRound requires Main.
        /// </summary>
        public enum RoundState
        {
            Null = 0,
            Beginning,
            Main,
            Ending,
        }

        /// <summary>
        /// Battle replaces Main while a battle runs. FinishEndingOfBattle sets the state back to
        /// Main.
        /// </summary>
        public enum TurnState
        {
            Null = 0,
            Beginning,
            Main,
            Battle,
            Ending,
        }

        /// <summary>
        /// Main is the state in which the current unit may move or fight. CanEndUnitAction,
        /// UpdateUnitAlignmentIndex and ResumeMain all check for it.
        /// </summary>
        public enum UnitActionState
        {
            Null = 0,
            Beginning,
            Main,
            Ending,
        }

        /// <summary>
        /// Main lasts from the dispatched Battle command until FinishBattle supplies a result.
        /// Ending covers the players' end-of-battle routines.
        /// </summary>
        public enum BattleState
        {
            Null = 0,
            Beginning,
            Main,
            Ending,
        }

        /// <summary>
        /// Save format number, written under "Version". LoadSaveData runs SaveDataConverter when a
        /// stored number is lower than this one.
        /// </summary>
        private int version = 1;

        private UserModel userModel;
        private UserWarFieldModel userWarFieldModel;
        private WarFieldMasterEntry warFieldMaster;

        /// <summary>
        /// These five state fields are the only input ResumeMain uses to decide where play
        /// continues, so every phase change must update them before its dispatch.
        /// </summary>
        private State CurrentState { get; set; }
        private RoundState CurrentRoundState { get; set; }
        private TurnState CurrentTurnState { get; set; }
        private UnitActionState CurrentUnitActionState { get; set; }
        private BattleState CurrentBattleState { get; set; }

        /// <summary>
        /// Player sides in the order the players were passed to Initialize. Each round copies this
        /// order into playersWaitingTurn, so it fixes the turn order.
        /// </summary>
        private List<uint> Sides { get; set; }

        private List<IPlayer> players;
        private List<IArea> areas;

        /// <summary>
        /// Keyed by side. Initialize requires sides 1 and 2 and throws on a duplicate side.
        /// </summary>
        private Dictionary<uint, IPlayer> playerBySide;
        private Dictionary<uint, IArea> areaMap;
        /// <summary>
        /// Holds at most one area per side, taken from AreaType 1 or 2 in Initialize.
        /// </summary>
        private Dictionary<uint, IArea> homeAreaBySide;

        /// <summary>
        /// Queue of players still to take their turn this round. Index 0 is the current player, and
        /// FinishEndingOfTurn removes it.
        /// </summary>
        private List<IPlayer> playersWaitingTurn;
        /// <summary>
        /// Built once in Initialize. GetOpponentPlayersBySide hands out copies of these lists.
        /// </summary>
        private Dictionary<uint, List<IPlayer>> opponentPlayersBySide;

        private List<WarFieldEventMasterEntry> warFieldEventMasters;
        /// <summary>
        /// Keyed by cut-scene ID. GetCutScenes reads PlayCount from these objects, and ToSaveData
        /// and LoadSaveData persist them.
        /// </summary>
        private Dictionary<uint, ICutScene> cutSceneMap;

        /// <summary>
        /// Created in InitializeCommandDispatcher and ticked each frame by Update.
        /// </summary>
        private CommandInvoker CommandInvoker { get; set; }
        /// <summary>
        /// Phases only advance when the callback passed with a dispatched command runs. Those
        /// callbacks are what start the Finish coroutines.
        /// </summary>
        public CommandDispatcher CommandDispatcher { get; private set; }

        public uint ID { get; protected set; }
        public string Title { get { return warFieldMaster.Title; } }
        public IWarFieldScenario Scenario { get; private set; }
        public uint Difficulty { get { return warFieldMaster.Difficulty; } }
        public byte Weather { get { return warFieldMaster.Weather; } }
        public bool IsAlreadyCleared { get { return userWarFieldModel.IsCleared; } }

        public uint TerrainID { get { return warFieldMaster.TerrainID; } }
        public float TerrainScale { get { return 100f; } }
        public Vector3 CameraPosition { get; private set; }
        public Vector3 CameraRotation { get; private set; }
        public float FieldOfView { get { return 0f; } }

        public Vector2 StagePosition { get; private set; }
        public Vector2 StageSize { get; private set; }

        public uint CurrentRound { get; protected set; }
        /// <summary>
        /// The current round counts as remaining. With MaxRound 10 this gives 11 before the first
        /// round and 1 during round 10.
        /// </summary>
        public uint RemainingRound { get { return MaxRound - CurrentRound + 1; } }
        /// <summary>
        /// Each call returns a new list, so callers cannot resize or reorder the internal list. The
        /// player objects themselves are shared.
        /// </summary>
        public List<IPlayer> Players { get { return new List<IPlayer>(players); } }
        public List<IArea> Areas { get { return new List<IArea>(areas); } }
        /// <summary>
        /// Built in PostInitialize, after every area has had its own PostInitialize.
        /// </summary>
        public AreaPathFinder AreaPathFinder { get; protected set; }
        /// <summary>
        /// Set only through SetWinnerPlayer, LoadSaveData or Retire. Once set, CanBeginRound,
        /// CanBeginTurn and CanBeginUnitAction all refuse, while CanEndRound and CanEndTurn accept.
        /// </summary>
        public IPlayer WinnerPlayer { get; protected set; }
        /// <summary>
        /// A non-null value blocks starting a unit action, starting a battle and ending a unit
        /// action. FinishMovingUnitStopped and FinishBattle clear it.
        /// </summary>
        public IUnit CurrentMovingUnit { get; private set; }
        public bool IsCurrentMovingUnitMovingBack { get; private set; }

        /// <summary>
        /// Starts at the master's LimitTurn or at the chain's RemainingRound, and ExtendRound can
        /// raise it.
        /// </summary>
        private uint MaxRound { get; set; }

        public Battle.Battle CurrentBattle { get; private set; }
        /// <summary>
        /// Both properties return null when there is no battle, so callers such as DropLoot must
        /// only use them during a battle.
        /// </summary>
        public IUnit AttackingUnit { get { return CurrentBattle != null ? CurrentBattle.AttackingUnit : null; } }
        public IUnit DefendingUnit { get { return CurrentBattle != null ? CurrentBattle.DefendingUnit : null; } }

        /// <summary>
        /// True only before round 1 has begun, when nothing has incremented CurrentRound yet.
        /// </summary>
        public bool IsBeforeFirstRound { get { return (CurrentRound == 0) && (CurrentRoundState == RoundState.Null); } }
        public bool IsMainOfUnitAction { get { return CurrentUnitActionState == UnitActionState.Main; } }
        public bool IsMainOfBattle { get { return CurrentBattleState == BattleState.Main; } }
        public bool IsEndingOfBattle { get { return CurrentBattleState == BattleState.Ending; } }

        public bool IsExpired { get; private set; }
        /// <summary>
        /// IsRetired is set only by Retire when no winner existed yet. IsExpired records whether
        /// the retirement came from a failed time check.
        /// </summary>
        public bool IsRetired { get; private set; }
        /// <summary>
        /// Copied from the session entry in Save and LoadSaveData, and passed to EnemyBattleLog.
        /// </summary>
        public long CreatedAt { get; private set; }

        /// <summary>
        /// Must run before PostInitialize. It builds every lookup table but leaves CurrentState at
        /// Null, so Update does nothing yet. Sides 1 and 2 must both be present or the dictionary
        /// lookups throw; side 3 is optional.
        /// </summary>
        public void Initialize(List<IPlayer> players, List<IArea> areas, List<ILootModel> reservedLoots, UserModel userModel, UserWarFieldModel userWarFieldModel, WarFieldMasterEntry warFieldMaster, List<WarFieldEventMasterEntry> warFieldEventMasters)
        {
            this.userModel = userModel;
            this.userWarFieldModel = userWarFieldModel;
            this.warFieldMaster = warFieldMaster;
            this.warFieldEventMasters = warFieldEventMasters;
            ID = warFieldMaster.ID;

            CurrentState = State.Null;
            CurrentRoundState = RoundState.Null;
            CurrentTurnState = TurnState.Null;
            CurrentUnitActionState = UnitActionState.Null;

            IWarFieldScenario scenario = null;
            // A ScenarioID of 0, or a scenario that fails to build, both fall back to
            // NullWarFieldScenario, so Scenario is never null after this method.
            if (warFieldMaster.ScenarioID > 0)
            {
                var scenarioModel = new ScenarioModelBuilder().BuildByScenarioID(warFieldMaster.ScenarioID);
                if (scenarioModel != null)
                {
                    scenario = new WarFieldScenario(scenarioModel);
                }
            }
            if (scenario == null)
            {
                scenario = new NullWarFieldScenario();
            }
            Scenario = scenario;
            Debug.Log(warFieldMaster);
            Debug.Log(scenario);

            // These view and stage values are fixed in code and do not come from master data.
            CameraPosition = new Vector3(0f, 10f, 0f);
            CameraRotation = new Vector3(40f, 0f, 0f);
            StagePosition = new Vector2(0, 12f);
            StageSize = new Vector2(10f, 18f);

            this.players = new List<IPlayer>();
            playerBySide = new Dictionary<uint, IPlayer>();
            Sides = new List<uint>();
            // A duplicate side makes Dictionary.Add throw. The list order becomes the turn order
            // through Sides.
            players.ForEach((IPlayer player) =>
            {
                this.players.Add(player);
                playerBySide.Add(player.Side, player);
                Sides.Add(player.Side);
            });

            // Sides 1 and 2 oppose each other. A side 3 opposes only side 2, and side 2 gains it
            // as a second opponent, so sides 1 and 3 never treat each other as opponents.
            opponentPlayersBySide = new Dictionary<uint, List<IPlayer>>();
            var userPlayer = playerBySide[1u];
            var enemyPlayer = playerBySide[2u];
            IPlayer thirdPlayer = null;
            opponentPlayersBySide.Add(userPlayer.Side, new List<IPlayer>() {
                enemyPlayer
            });
            opponentPlayersBySide.Add(enemyPlayer.Side, new List<IPlayer>() {
                userPlayer
            });
            if (playerBySide.ContainsKey(3u))
            {
                thirdPlayer = playerBySide[3u];
                opponentPlayersBySide[enemyPlayer.Side].Add(thirdPlayer);
                opponentPlayersBySide.Add(thirdPlayer.Side, new List<IPlayer>() {
                    enemyPlayer
                });
            }

            playersWaitingTurn = new List<IPlayer>();

            this.areas = areas;
            var areaMap = new Dictionary<uint, IArea>();
            var homeAreaBySide = new Dictionary<uint, IArea>();
            // AreaType 1 marks side 1's home area and AreaType 2 marks side 2's. A second area of
            // either type makes Add throw. Every area, including those of other types, is indexed
            // by ID.
            this.areas.ForEach((IArea area) =>
            {
                areaMap.Add(area.ID, area);
                if (area.AreaType == 1u)
                {
                    homeAreaBySide.Add(userPlayer.Side, area);
                }
                else if (area.AreaType == 2u)
                {
                    homeAreaBySide.Add(enemyPlayer.Side, area);
                }
            });
            this.areaMap = areaMap;
            this.homeAreaBySide = homeAreaBySide;

            var cutSceneMap = new Dictionary<uint, ICutScene>();
            // Two cut scenes with the same ID make Add throw.
            CutScene.CreateMulti(warFieldEventMasters).ForEach((ICutScene cutScene) =>
            {
                cutSceneMap.Add(cutScene.ID, cutScene);
            });
            this.cutSceneMap = cutSceneMap;
        }

        /// <summary>
        /// Runs in this order: areas first, then the path finder is built over them, then players
        /// receive the field and the chain data. When chainData is given, its RemainingRound
        /// replaces the master's round limit.
        /// </summary>
        public void PostInitialize(Chain.WarFieldChainData chainData)
        {
            areas.ForEach ((IArea area) => {
                area.PostInitialize(this);
            });
            AreaPathFinder = new AreaPathFinder(areas);
            players.ForEach ((IPlayer player) => {
                player.PostInitialize(this, chainData);
            });

            MaxRound = warFieldMaster.LimitTurn;
            if (chainData != null)
            {
                MaxRound = chainData.RemainingRound;
            }
            // With CurrentRound at 0 and RoundState still Null, IsBeforeFirstRound is true.
            CurrentRound = 0;

            // From here Update starts ticking CommandInvoker. InitializeCommandDispatcher creates
            // that invoker before this method returns.
            CurrentState = State.Initialized;

            IsExpired = false;
            IsRetired = false;
            IsCurrentMovingUnitMovingBack = false;

            InitializeCommandDispatcher();

            LogAreaStatus();
        }

        /// <summary>
        /// Creates a child GameObject that holds both components and hands the invoker to the
        /// dispatcher. Calling this twice creates a second child object.
        /// </summary>
        public void InitializeCommandDispatcher()
        {
            var commandDispatcher = new GameObject("CommandDispatcher");
            commandDispatcher.transform.parent = gameObject.transform;

            CommandInvoker = commandDispatcher.AddComponent<CommandInvoker>();
            CommandInvoker.Initialize ();
            CommandDispatcher = commandDispatcher.AddComponent<CommandDispatcher>();
            CommandDispatcher.Initialize(CommandInvoker);
        }

        /// <summary>
        /// Re-initializes the dispatcher with no invoker. The GameObject and the CommandInvoker
        /// property are left in place.
        /// </summary>
        public void FinalizeCommandDispatcher()
        {
            CommandDispatcher.Initialize (null);
        }

        /// <summary>
        /// Does nothing until PostInitialize has moved CurrentState off Null.
        /// </summary>
        public virtual void Update()
        {
            if (CurrentState == State.Null)
            {
                return;
            }
            CommandInvoker.Update();
        }

        /// <summary>
        /// Starting point after initialization, for both new and loaded sessions. The BeginMain
        /// callback leads into ResumeMain, which picks the phase to continue from the current state
        /// fields.
        /// </summary>
        public void Run()
        {
            StartCoroutine(ProcessBeginningOfMain());
        }

        #region State Process

        /// <summary>
        /// Picks where to continue, in priority order: a pending battle result in HeapManager,
        /// Finalizing, Finalized, then the round, battle and unit-action checks. A new field has
        /// every state at Null, CurrentRound 0 and MaxRound at least 1, so CanBeginRound passes and
        /// round 1 starts.
        /// </summary>
        private IEnumerator ResumeMain()
        {
            Debug.Log("ResumeMain");

            // Stored under this key while a battle result is pending. FinishEndingOfBattle and
            // RestartBattleAfterContinue remove it.
            object battleResultObject = HeapManager.Get ("WarField.BattleResult");
            IEnumerator routine = null;

            if (battleResultObject != null)
            {
                Debug.Log("Resume FinishBattle");
                FinishBattle (battleResultObject as BattleResult);
                yield break;
            }
            if (CurrentState == State.Finalizing)
            {
                Debug.Log("Resume Finalizing");
                CommandDispatcher.Dispatch(CommandType.Finalize, this, () =>
                {
                    StartCoroutine(FinishFinalizing());
                });
                yield break;
            }
            if (CurrentState == State.Finalized)
            {
                Debug.Log("Resume Finalized");
                CommandDispatcher.Dispatch(CommandType.Finalized, this, null);
                yield break;
            }
            if (CanBeginRound())
            {
                Debug.Log("Resume ProcessBeginningOfRound");
                routine = ProcessBeginningOfRound();
            }
            else if (CanEndRound())
            {
                Debug.Log("Resume ProcessEndingOfRound");
                routine = ProcessEndingOfRound();
            }
            else if (CurrentBattleState == BattleState.Main)
            {
                Debug.Log("Resume ProcessMainOfBattle");
                routine = ProcessMainOfBattle();
            }
            else if (CurrentBattleState == BattleState.Ending)
            {
                Debug.Log("Resume ProcessEndingOfBattle");
                routine = ProcessEndingOfBattle();
            }
            else if (CurrentUnitActionState == UnitActionState.Main)
            {
                if (CanBeginBattle())
                {
                    Debug.Log("Resume ProcessBeginningOfBattle");
                    routine = ProcessBeginningOfBattle();
                }
                else if (CanEndUnitAction())
                {
                    Debug.Log("Resume ProcessEndingOfUnitAction");
                    routine = ProcessEndingOfUnitAction();
                }
            }

            if (routine == null)
            {
                Debug.Log("Resume failed:" + CurrentUnitActionState);
                Debug.Log ("Invalid state on resume");

                CommandDispatcher.Dispatch(CommandType.FatalError, this, null);

                yield break;
            }
            StartCoroutine (routine);
        }

        /// <summary>
        /// Iterates a copy of the players list and calls UpdateCharacterTypeEffects(false) on each
        /// player.
        /// </summary>
        public void InitializePlayerCharacterTypeEffects()
        {
            foreach (var player in Players)
            {
                player.UpdateCharacterTypeEffects(false);
            }
        }

        /// <summary>
        /// Acts only at an idle moment inside a unit action: turn and unit action at Main, no
        /// battle state or battle object, no moving unit, and no player with a skill effect in
        /// progress. Otherwise it returns without doing anything.
        /// </summary>
        public void UpdateUnitAlignmentIndex()
        {
            if (CurrentTurnState != TurnState.Main || CurrentUnitActionState != UnitActionState.Main || CurrentBattleState != BattleState.Null || CurrentBattle != null || CurrentMovingUnit != null)
            {
                return;
            }

            var player = players.Find((IPlayer p) => {
                return p.CurrentSkillEffect != null;
            });
            if (player != null)
            {
                return;
            }

            areas.ForEach((IArea area) =>
            {
                area.UpdateUnitAlignmentIndex();
            });

            CommandDispatcher.Dispatch(CommandType.AlignUnits, this, null);
        }

        private IEnumerator ProcessBeginningOfMain()
        {
            Debug.Log("ProcessBeginningOfMain");

            CommandDispatcher.Dispatch(CommandType.BeginMain, this, () =>
            {
                StartCoroutine(FinishBeginningOfMain());
            });

            yield break;
        }

        /// <summary>
        /// A loaded session may already be Finalizing or Finalized. Keeping those states lets
        /// ResumeMain finish them instead of reopening Main.
        /// </summary>
        private IEnumerator FinishBeginningOfMain()
        {
            Debug.Log("FinishBeginningOfMain");

            if (CurrentState != State.Finalizing && CurrentState != State.Finalized)
            {
                CurrentState = State.Main;
            }
            StartCoroutine(ResumeMain());

            yield break;
        }

        /// <summary>
        /// Computes end-of-field statistics for the side-1 player, saves, then dispatches Finalize,
        /// whose callback sets Finalized. The state changes before Save, so a session saved here
        /// resumes into the Finalizing branch of ResumeMain.
        /// </summary>
        private IEnumerator ProcessFinalizing()
        {
            Debug.Log("ProcessFinalizing");
            var userPlayer = playerBySide[1u] as User;

            CurrentState = State.Finalizing;

            var statistic = userPlayer.Statistic;
            // Counts side-1 units whose IsAlive is false, across the whole deck and not only units
            // on the field.
            statistic.DeadUnitCount = (uint)userPlayer.Deck.Units.FindAll((IUnit unit) => {
                return unit.IsAlive () == false;
            }).Count;
            statistic.TargetAreaCount = 0;
            statistic.OccupatedTargetAreaCount = 0;
            // Areas of type 1, 2 or 3 count as targets. For example, 5 such areas with 3 owned by
            // side 1 give TargetAreaCount 5 and OccupatedTargetAreaCount 3.
            areas.ForEach((IArea area) => {
                if (area.AreaType == 1u || area.AreaType == 2u || area.AreaType == 3u)
                {
                    statistic.TargetAreaCount++;
                    // Casting to object compares references, so any overloaded equality on the
                    // player types is bypassed.
                    if ((object)area.CurrentOwnerPlayer == (object)userPlayer)
                    {
                        statistic.OccupatedTargetAreaCount++;
                    }
                }
            });
            statistic.IsAlreadyCleared = IsAlreadyCleared;
            statistic.Luck = null;
            // Honor is recorded before any result is applied. Luck is reset to null first and then
            // recomputed by UpdateLuck.
            statistic.HonorBeforeResult = (uint?)userModel.Honor;
            if (WinnerPlayer != null)
            {
                statistic.WinnerSide = WinnerPlayer.Side;
            }
            else
            {
                statistic.WinnerSide = null;
            }
            statistic.UpdateLuck(playerBySide[1u] as User);
            statistic.RemainingRound = RemainingRound;
            players.ForEach((IPlayer player) => {
                statistic.UpdateRemainingUnitCount(player.Deck);
                statistic.UpdateRemainingLife(player.Deck);
                statistic.UpdateReinforcement(player.Deck);
            });
            statistic.ComplementVisitCount(areas);
            // Saving after the statistics are filled in lets Save copy them into the session
            // entry.
            Save();

            CommandDispatcher.Dispatch(CommandType.Finalize, this, () => {
                StartCoroutine(FinishFinalizing());
            });

            yield break;
        }

        private IEnumerator FinishFinalizing()
        {
            Debug.Log("FinishFinalizing");

            CurrentState = State.Finalized;

            CommandDispatcher.Dispatch(CommandType.Finalized, this, null);

            yield break;
        }

        /// <summary>
        /// For example, with MaxRound 3, rounds begin at CurrentRound 0, 1 and 2 (RemainingRound 4,
        /// 3 and 2). No round begins at CurrentRound 3 (RemainingRound 1), so exactly MaxRound
        /// rounds run.
        /// </summary>
        private bool CanBeginRound()
        {
            if (CurrentRoundState != RoundState.Null)
            {
                return false;
            }
            if (RemainingRound <= 1)
            {
                return false;
            }
            if (WinnerPlayer != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Increments CurrentRound and refills the queue from Sides before the players' round-start
        /// routines run. Players go in list order, and each one's routine finishes before the next
        /// player's starts.
        /// </summary>
        private IEnumerator ProcessBeginningOfRound()
        {
            Debug.Log("ProcessBeginningOfRound");

            CurrentRoundState = RoundState.Beginning;
            CurrentRound = CurrentRound + 1;

            playersWaitingTurn.Clear();
            Sides.ForEach((uint side) => {
                var player = GetPlayerBySide(side);
                playersWaitingTurn.Add(player);
            });

            foreach (var player in players)
            {
                var playerRoutine = player.ProcessBeginningOfRound();
                // Nested routines are stepped by hand, one MoveNext per frame. Anything the player
                // routine yields is discarded and replaced by a one-frame wait, so yield
                // instructions or nested enumerators it yields are not waited on.
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            CommandDispatcher.Dispatch(CommandType.BeginRound, this, () =>
            {
                StartCoroutine(FinishBeginningOfRound());
            });

            yield break;
        }

        /// <summary>
        /// Starts the first turn without checking CanBeginTurn. The queue was just refilled, so it
        /// holds at least sides 1 and 2.
        /// </summary>
        private IEnumerator FinishBeginningOfRound()
        {
            Debug.Log("FinishBeginningOfRound");

            CurrentRoundState = RoundState.Main;

            StartCoroutine(ProcessBeginningOfTurn());

            yield break;
        }

        /// <summary>
        /// A winner ends the round even while players are still queued. Otherwise every queued turn
        /// must be finished first.
        /// </summary>
        private bool CanEndRound()
        {
            if (CurrentRoundState != RoundState.Main)
            {
                return false;
            }
            if (WinnerPlayer != null)
            {
                return true;
            }
            if (playersWaitingTurn.Count > 0)
            {
                return false;
            }
            return true;
        }

        private IEnumerator ProcessEndingOfRound()
        {
            Debug.Log("ProcessEndingOfRound");
            CurrentRoundState = RoundState.Ending;

            foreach (var player in players)
            {
                var playerRoutine = player.ProcessEndingOfRound();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            CommandDispatcher.Dispatch(CommandType.EndRound, this, () =>
            {
                StartCoroutine(FinishEndingOfRound());
            });

            yield break;
        }

        /// <summary>
        /// RoundState is reset to Null first so CanBeginRound can pass. ExtendRound is read before
        /// the players' round-end routines. If they raise it (for example from 0 to 1), the field
        /// saves at once and checks the chain's time, retiring as expired if time has run out.
        /// Otherwise the next round starts, or finalizing begins when rounds are exhausted or a
        /// winner exists. A field that is already retired starts neither, because Retire has
        /// already started finalizing.
        /// </summary>
        private IEnumerator FinishEndingOfRound()
        {
            Debug.Log("FinishEndingOfRound");

            CurrentRoundState = RoundState.Null;

            var userPlayer = playerBySide[1u] as User;
            var statistic = userPlayer.Statistic;
            var extendRoundCount = statistic.ExtendRound;
            foreach (var player in players)
            {
                var playerRoutine = player.FinishEndingOfRound();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }
            if (extendRoundCount < statistic.ExtendRound)
            {
                Save();
                if (!ValidateTime())
                {
                    Retire(true);
                    yield break;
                }
            }

            if (CanBeginRound())
            {
                StartCoroutine(ProcessBeginningOfRound());
            }
            else if (!IsRetired)
            {
                StartCoroutine(ProcessFinalizing());
            }

            yield break;
        }

        /// <summary>
        /// Refuses when a turn is in progress, the queue is empty or a winner exists.
        /// </summary>
        private bool CanBeginTurn()
        {
            if (CurrentTurnState != TurnState.Null)
            {
                return false;
            }
            if (playersWaitingTurn.Count <= 0)
            {
                return false;
            }
            if (WinnerPlayer != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the round, unit-action and battle phases, only the current player's routine runs
        /// at the start of a turn.
        /// </summary>
        private IEnumerator ProcessBeginningOfTurn()
        {
            Debug.Log("ProcessBeginningOfTurn");

            CurrentTurnState = TurnState.Beginning;
            var player = GetCurrentPlayer();
            var playerRoutine = player.ProcessBeginningOfTurn();
            while (playerRoutine.MoveNext())
            {
                yield return null;
            }

            CommandDispatcher.Dispatch(CommandType.BeginTurn, this, () =>
            {
                StartCoroutine(FinishBeginningOfTurn());
            });

            yield break;
        }

        /// <summary>
        /// Checks run in order: a battle already set up (CurrentBattle non-null) runs before any
        /// unit action; failing both, the turn ends if it can. If none of these holds, nothing is
        /// started here.
        /// </summary>
        private IEnumerator FinishBeginningOfTurn()
        {
            Debug.Log("FinishBeginningOfTurn");

            CurrentTurnState = TurnState.Main;

            if (CanBeginBattle())
            {
                StartCoroutine(ProcessBeginningOfBattle());
            }
            else if (CanBeginUnitAction())
            {
                StartCoroutine(ProcessBeginningOfUnitAction());
            }
            else if (CanEndTurn())
            {
                StartCoroutine(ProcessEndingOfTurn());
            }

            yield break;
        }

        /// <summary>
        /// The turn goes on only while the current player has actions left and its deck can still
        /// select a unit. For example, 2 actions left but no selectable unit ends the turn.
        /// </summary>
        private bool CanEndTurn()
        {
            if (CurrentTurnState != TurnState.Main)
            {
                return false;
            }
            if (WinnerPlayer != null)
            {
                return true;
            }
            var player = GetCurrentPlayer();
            if (player.RemainingActionCount() > 0 && player.Deck.SelectUnitForAction() != null)
            {
                return false;
            }
            return true;
        }

        private IEnumerator ProcessEndingOfTurn()
        {
            Debug.Log("ProcessEndingOfTurn");

            CurrentTurnState = TurnState.Ending;
            foreach (var player in players)
            {
                var playerRoutine = player.ProcessEndingOfTurn();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            CommandDispatcher.Dispatch(CommandType.EndTurn, this, () =>
            {
                StartCoroutine(FinishEndingOfTurn());
            });

            yield break;
        }

        /// <summary>
        /// Removes the player whose turn just ended from the front of the queue, making the next
        /// side current. When the queue empties, or a winner exists, the round ends instead of
        /// starting another turn.
        /// </summary>
        private IEnumerator FinishEndingOfTurn()
        {
            Debug.Log("FinishEndingOfTurn");

            playersWaitingTurn.RemoveAt(0);

            CurrentTurnState = TurnState.Null;
            if (CanBeginTurn())
            {
                StartCoroutine(ProcessBeginningOfTurn());
            }
            else if (CanEndRound())
            {
                StartCoroutine(ProcessEndingOfRound());
            }

            yield break;
        }

        /// <summary>
        /// All of these must hold: no unit action running, actions remaining, a selectable unit,
        /// nothing moving, no battle and no winner.
        /// </summary>
        private bool CanBeginUnitAction()
        {
            if (CurrentUnitActionState != UnitActionState.Null)
            {
                return false;
            }
            var player = GetCurrentPlayer();
            if (player.RemainingActionCount() <= 0)
            {
                return false;
            }
            if (player.Deck.SelectUnitForAction() == null)
            {
                return false;
            }
            if (CurrentMovingUnit != null)
            {
                return false;
            }
            if (CurrentBattle != null)
            {
                return false;
            }
            if (WinnerPlayer != null)
            {
                return false;
            }
            return true;
        }

        private IEnumerator ProcessBeginningOfUnitAction()
        {
            Debug.Log("ProcessBeginningOfUnitAction");

            CurrentUnitActionState = UnitActionState.Beginning;
            foreach (var player in players)
            {
                var playerRoutine = player.ProcessBeginningOfUnitAction();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            // Logging happens after every player's start routine, so the logged state already
            // includes their changes.
            LogStatus();
            LogUnitStatus();

            CommandDispatcher.Dispatch(CommandType.BeginUnitAction, this, () =>
            {
                StartCoroutine(FinishBeginningOfUnitAction());
            });

            yield break;
        }

        private IEnumerator FinishBeginningOfUnitAction()
        {
            Debug.Log("FinishBeginningOfUnitAction");

            // Main has to be set before ProcessMainOfUnitAction runs, because CanEndUnitAction and
            // the resume logic test for it.
            CurrentUnitActionState = UnitActionState.Main;
            StartCoroutine(ProcessMainOfUnitAction());

            yield break;
        }

        /// <summary>
        /// If the current unit already shares its area with an opponent, a battle starts against
        /// the first opponent returned and the player routines are skipped. Otherwise, with nothing
        /// moving and no battle, every player's main routine runs. After that, progress comes from
        /// calls such as SetMovingUnit, ChangeCurrentUnit, RestartUnitAction or SetUnitsInBattle.
        /// </summary>
        private IEnumerator ProcessMainOfUnitAction()
        {
            var currentPlayer = GetCurrentPlayer();
            var currentUnit = currentPlayer.Deck.CurrentUnit;
            var opponentUnits = currentUnit.CurrentArea.GetOpponentUnits(currentPlayer);
            if (opponentUnits.Count > 0)
            {
                SetUnitsInBattle(currentUnit, opponentUnits[0]);
                StartCoroutine(ProcessBeginningOfBattle());
                yield break;
            }

            if (CurrentMovingUnit != null)
            {
                yield break;
            }
            if (CurrentBattle != null)
            {
                yield break;
            }

            foreach (var player in players)
            {
                var playerRoutine = player.ProcessMainOfUnitAction();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            yield break;
        }

        /// <summary>
        /// Besides requiring Main, nothing may be moving, no battle may exist and the current
        /// player may not have a skill effect in progress.
        /// </summary>
        private bool CanEndUnitAction()
        {
            if (CurrentUnitActionState != UnitActionState.Main)
            {
                return false;
            }
            if (CurrentMovingUnit != null)
            {
                return false;
            }
            if (CurrentBattle != null)
            {
                return false;
            }

            var currentPlayer = GetCurrentPlayer ();
            if (currentPlayer.CurrentSkillEffect != null)
            {
                return false;
            }

            return true;
        }

        private IEnumerator ProcessEndingOfUnitAction()
        {
            Debug.Log("ProcessEndingOfUnitAction");

            CurrentUnitActionState = UnitActionState.Ending;
            // The unit is captured before the player routines run, so every player is told about
            // the same unit even if the deck's current unit changes during them.
            IUnit usedUnit = GetCurrentPlayer().Deck.CurrentUnit;
            foreach (var player in players)
            {
                var playerRoutine = player.ProcessEndingOfUnitAction(usedUnit);
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            CommandDispatcher.Dispatch(CommandType.EndUnitAction, this, () =>
            {
                StartCoroutine(FinishEndingOfUnitAction());
            });

            yield break;
        }

        /// <summary>
        /// After resetting the state and running each player's finishing routine, it tries in
        /// order: another unit action, a pending battle, the end of the turn. If none applies, it
        /// falls back to ProcessMainOfUnitAction.
        /// </summary>
        private IEnumerator FinishEndingOfUnitAction()
        {
            Debug.Log("FinishEndingOfUnitAction");

            CurrentUnitActionState = UnitActionState.Null;

            foreach (var player in players)
            {
                var playerRoutine = player.FinishEndingOfUnitAction();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            if (CanBeginUnitAction())
            {
                StartCoroutine(ProcessBeginningOfUnitAction());
            }
            else if (CanBeginBattle())
            {
                StartCoroutine(ProcessBeginningOfBattle());
            }
            else if (CanEndTurn())
            {
                StartCoroutine(ProcessEndingOfTurn());
            }
            else
            {
                StartCoroutine(ProcessMainOfUnitAction());
            }

            yield break;
        }

        /// <summary>
        /// Requires a battle object set by SetUnitsInBattle, no battle phase already running and no
        /// unit still moving.
        /// </summary>
        private bool CanBeginBattle()
        {
            if (CurrentBattleState != BattleState.Null)
            {
                return false;
            }
            if (CurrentBattle == null)
            {
                return false;
            }
            if (CurrentMovingUnit != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets TurnState to Battle and picks who strikes first. Normally the attacker does. A
        /// side-User defender goes first on any repeat of the same battle (BattleCount above 0), or
        /// on the first exchange when it carries a ForceFirstAttackEffect. A non-User defender
        /// never goes first here.
        /// </summary>
        private IEnumerator ProcessBeginningOfBattle()
        {
            Debug.Log("ProcessBeginningOfBattle");

            CurrentTurnState = TurnState.Battle;
            CurrentBattleState = BattleState.Beginning;

            var firstAttackUnit = CurrentBattle.AttackingUnit;
            var defendingUnit = CurrentBattle.DefendingUnit;
            if (defendingUnit.Side == Side.User)
            {
                if (CurrentBattle.BattleCount > 0)
                {
                    firstAttackUnit = defendingUnit;
                }
                else
                {
                    var firstAttackEffectType = typeof(ForceFirstAttackEffect);
                    // Compares exact types, so a subclass of ForceFirstAttackEffect does not
                    // count.
                    var firstAttackEffect = defendingUnit.SkillEffects.Find((ISkillEffect skillEffect) => {
                        return skillEffect.GetType() == firstAttackEffectType;
                    });
                    if (firstAttackEffect != null)
                    {
                        firstAttackUnit = defendingUnit;
                    }
                }
            }

            CurrentBattle.FirstAttackUnit = firstAttackUnit;
            CommandDispatcher.Dispatch(CommandType.BeginBattle, this, () =>
            {
                StartCoroutine(FinishBeginningOfBattle());
            });

            yield break;
        }

        /// <summary>
        /// The battle state is saved as Main before the exchange. If the chain's time has run out,
        /// the field retires as expired instead of fighting.
        /// </summary>
        private IEnumerator FinishBeginningOfBattle()
        {
            Debug.Log("FinishBeginningOfBattle");

            CurrentBattleState = BattleState.Main;

            Save();
            if (!ValidateTime())
            {
                Retire(true);
                yield break;
            }

            StartCoroutine(ProcessMainOfBattle());

            yield break;
        }

        /// <summary>
        /// BattleCount is incremented before the dispatch, so after the first exchange it is 1, and
        /// a later ProcessBeginningOfBattle on the same battle lets a User defender strike first.
        /// No callback is passed; the battle only continues when FinishBattle is called with a
        /// result.
        /// </summary>
        private IEnumerator ProcessMainOfBattle()
        {
            Debug.Log("ProcessMainOfBattle");

            CurrentBattle.IncrementBattleCount();
            CurrentBattle.ClearBattleResult();

            CommandDispatcher.Dispatch(CommandType.Battle, this, null);

            yield break;
        }

        /// <summary>
        /// Saves with BattleState Ending and the result attached, then checks the time again before
        /// the end-of-battle routines.
        /// </summary>
        private IEnumerator FinishMainOfBattle()
        {
            Debug.Log("FinishMainOfBattle");

            CurrentBattleState = BattleState.Ending;

            Save();
            if (!ValidateTime())
            {
                Retire(true);
                yield break;
            }

            StartCoroutine(ProcessEndingOfBattle());

            yield break;
        }

        /// <summary>
        /// When side User takes part, it snapshots every User unit's total remaining life before
        /// the players' end-of-battle routines, then sends EnemyBattleLog with the fighting User
        /// unit's life afterwards. The enemy ID and main-unit flag stay 0 and false when the enemy
        /// unit is not a NonUserBase.
        /// </summary>
        private IEnumerator ProcessEndingOfBattle()
        {
            var userPlayer = GetPlayerBySide(Side.User);
            var attackingUnit = CurrentBattle.AttackingUnit;
            var defendingUnit = CurrentBattle.DefendingUnit;
            var shouldOutputLog = false;
            IUnit userUnit = null;
            Dictionary<byte, uint> lifeByUnitID = null;
            uint unitLifeAfterBattle = 0;
            uint enemyID = 0;
            bool isMainUnit = false;
            if (attackingUnit.Side == Side.User || defendingUnit.Side == Side.User)
            {
                shouldOutputLog = true;

                NonUserBase enemyUnit = null;
                if (attackingUnit.Side == Side.User)
                {
                    userUnit = attackingUnit;
                    enemyUnit = defendingUnit as NonUserBase;
                }
                else
                {
                    userUnit = defendingUnit;
                    enemyUnit = attackingUnit as NonUserBase;
                }
                if(enemyUnit != null)
                {
                    enemyID = enemyUnit.EnemeyUnitID;
                    isMainUnit = enemyUnit.IsMainUnit;
                }

                lifeByUnitID = new Dictionary<byte, uint>();
                userPlayer.Deck.Units.ForEach((IUnit unit) => {
                    lifeByUnitID[unit.UnitID] = unit.TotalRemainingLife();
                });
            }

            Debug.Log("ProcessEndingOfBattle");
            foreach (var player in players)
            {
                var playerRoutine = player.ProcessEndingOfBattle();
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            if (shouldOutputLog && userUnit != null)
            {
                unitLifeAfterBattle = userUnit.TotalRemainingLife();
                EnemyBattleLog.Send(CreatedAt, this.ID, this.Scenario.ID, userUnit.UnitID, lifeByUnitID, unitLifeAfterBattle, enemyID, isMainUnit, this.IsAlreadyCleared, this.CurrentBattle.EnemyBattleLog);
            }

            // ユーザーのユニットが戦場に一体もおらず、GemHandlerがある場合はFinishEndingOfBattleを処理しない。
            var gemHandler = userPlayer.GetGameObject().GetComponent<GemHandler>();
            // When this condition fails, CurrentBattle is kept and BattleState stays Ending, since
            // nothing else is started here.
            if (userPlayer.Deck.UnitsOnAnyArea().Count > 0 || gemHandler == null)
            {
                CommandDispatcher.Dispatch(CommandType.EndBattle, this, () =>
                {
                    StartCoroutine(FinishEndingOfBattle());
                });
            }

            yield break;
        }

        /// <summary>
        /// Removes the stored battle result and returns TurnState to Main. Without a serial battle
        /// area, the battle is dropped and the flow continues to the next unit action, the end of
        /// the unit action, or the end of the turn, the last only when nothing moves. With a serial
        /// area the battle is kept: a non-User attacker automatically continues, while for a User
        /// attacker nothing starts until SelectSerialBattleChoice is called.
        /// </summary>
        private IEnumerator FinishEndingOfBattle()
        {
            Debug.Log("FinishEndingOfBattle");

            CurrentBattleState = BattleState.Null;
            CurrentTurnState = TurnState.Main;

            HeapManager.Remove ("WarField.BattleResult");

            if (CurrentBattle.SerialBattleArea == null)
            {
                CurrentBattle = null;
                if (CanBeginUnitAction())
                {
                    StartCoroutine(ProcessBeginningOfUnitAction());
                }
                else if (CanEndUnitAction())
                {
                    StartCoroutine(ProcessEndingOfUnitAction());
                }
                else if (CanEndTurn() && CurrentMovingUnit == null)
                {
                    StartCoroutine(ProcessEndingOfTurn());
                }
            }
            else if (AttackingUnit.Side != Side.User)
            {
                SelectSerialBattleChoice(true);
            }

            yield break;
        }
        #endregion

        /// <summary>
        /// Returns null when the master defines no objectives, when the side has none, or when the
        /// configured area ID is not on this field. The last case also logs a warning.
        /// </summary>
        public IArea GetObjectiveAreaBySide(uint side)
        {
            if (warFieldMaster.ObjectiveAreaID == null)
            {
                return null;
            }
            if (warFieldMaster.ObjectiveAreaID.ContainsKey(side))
            {
                var areaID = warFieldMaster.ObjectiveAreaID[side];
                if (!areaMap.ContainsKey (areaID)) {
                    Debug.LogWarning(string.Format("Area:{0} not exits", areaID));
                    return null;
                }

                return areaMap[areaID];
            }

            return null;
        }

        /// <summary>
        /// Sides missing from the master get 0 actions per turn.
        /// </summary>
        public uint GetInitialActionCountPerTurn(uint side)
        {
            if (warFieldMaster.ActionCountPerTurn.ContainsKey(side))
            {
                return warFieldMaster.ActionCountPerTurn[side];
            }
            return 0;
        }

        /// <summary>
        /// When the field allows a single user unit and unit 2 has no master entry or AreaID 0,
        /// unit 2 starts in unit 1's area. For example, UserUnitMax 1 with unit 2 at AreaID 0
        /// returns unit 1's area. An unknown area returns null with a warning.
        /// </summary>
        public IArea GetInitialAreaOfUserUnit(IUnit unit)
        {
            var unitID = unit.UnitID;
            if (warFieldMaster.UserUnitMax == 1 && unit.UnitID == 2)
            {
                var unit2Master = warFieldMaster.GetUnit (unit.UnitID);
                if (unit2Master == null || unit2Master.AreaID == 0)
                {
                    unitID = 1;
                }
            }
            var unitMaster = warFieldMaster.GetUnit (unitID);
            if (unitMaster == null)
            {
                return null;
            }

            if (!areaMap.ContainsKey (unitMaster.AreaID)) {
                Debug.LogWarning(string.Format("Area:{0} not exits", unitMaster.AreaID));
                return null;
            }
            return areaMap [unitMaster.AreaID];
        }

        /// <summary>
        /// An unknown ID logs a warning and then the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public IArea GetAreaByID(uint id)
        {
            if (!areaMap.ContainsKey (id)) {
                Debug.LogWarning(string.Format("Area:{0} not exits", id));
            }
            return areaMap[id];
        }

        public IArea GetHomeAreaBySide(uint side)
        {
            return homeAreaBySide.ContainsKey(side) ? homeAreaBySide[side] : null;
        }

        /// <summary>
        /// The indexer throws for a side that was not passed to Initialize.
        /// </summary>
        public IPlayer GetPlayerBySide(uint side)
        {
            return playerBySide[side];
        }

        public List<IPlayer> GetOpponentPlayersBySide(uint side)
        {
            return new List<IPlayer>(opponentPlayersBySide [side]);
        }

        /// <summary>
        /// Returns null when the queue is empty, which is the case between rounds or after every
        /// turn of the round has ended.
        /// </summary>
        public IPlayer GetCurrentPlayer()
        {
            return playersWaitingTurn.Count > 0 ? playersWaitingTurn[0] : null;
        }

        /// <summary>
        /// Returns a copy of the queue in turn order, with the current player first.
        /// </summary>
        public List<IPlayer> GetPlayersReady()
        {
            return new List<IPlayer>(playersWaitingTurn);
        }

        /// <summary>
        /// Marks the unit as moving until the UnitMovingStarted callback leads through
        /// MovingUnitStopped to FinishMovingUnitStopped. Meanwhile unit actions and battles cannot
        /// start and the unit action cannot end.
        /// </summary>
        public void SetMovingUnit(IUnit unit, bool isMovingBack)
        {
            CurrentMovingUnit = unit;
            IsCurrentMovingUnitMovingBack = isMovingBack;
            CommandDispatcher.Dispatch(CommandType.UnitMovingStarted, this, () => {
                StartCoroutine(MovingUnitStopped());
            });
        }

        // ユニットの移動が終わったら呼ばれる
        private IEnumerator MovingUnitStopped()
        {
            // Each player learns whether the move was a retreat before FinishMovingUnitStopped
            // clears the flags.
            foreach (var player in players)
            {
                var playerRoutine = player.MovingUnitStopped(IsCurrentMovingUnitMovingBack);
                while (playerRoutine.MoveNext())
                {
                    yield return null;
                }
            }

            CommandDispatcher.Dispatch(CommandType.UnitMovingStopped, this, () => {
                StartCoroutine (FinishMovingUnitStopped ());
            });

            yield break;
        }

        /// <summary>
        /// The moving flags are cleared first so the checks below see nothing moving. A battle set
        /// up by the move makes CanEndUnitAction fail, so that battle begins. If the unit action
        /// can neither end nor enter a battle, the main phase runs again.
        /// </summary>
        private IEnumerator FinishMovingUnitStopped()
        {
            CurrentMovingUnit = null;
            IsCurrentMovingUnitMovingBack = false;
            if (CanEndUnitAction ())
            {
                StartCoroutine(ProcessEndingOfUnitAction());
            }
            else if (CanBeginBattle())
            {
                StartCoroutine(ProcessBeginningOfBattle());
            }
            else
            {
                StartCoroutine(ProcessMainOfUnitAction());
            }

            yield break;
        }

        // 次の移動ユニットを決定する
        public bool ChangeCurrentUnit()
        {
            Debug.Log("ChangeCurrentUnit");

            if (CanEndUnitAction())
            {
                // 一旦待機にした後に、すぐに移動を指示すると待機先に移動してしまう為、ここでステータスを遅延させる
                CommandDispatcher.Dispatch(CommandType.ChangingCurrentUnit, this, () => {
                    StartCoroutine (FinishChangingCurrentUnit ());
                });

                return true;
            }
            return false;
        }

        /// <summary>
        /// The current unit is postponed before the unit action ends, so ProcessEndingOfUnitAction
        /// already sees the deck's next unit as current.
        /// </summary>
        private IEnumerator FinishChangingCurrentUnit()
        {
            Debug.Log("FinishChangingCurrentUnit");

            var player = GetCurrentPlayer();
            player.Deck.PostponeCurrentUnit();

            StartCoroutine(ProcessEndingOfUnitAction());

            yield break;
        }

        // ユニットの移動を再開する
        public bool RestartUnitAction()
        {
            Debug.Log("RestartUnitAction");

            if (CanEndUnitAction())
            {
                CommandDispatcher.Dispatch(CommandType.RestartUnitAction, this, () => {
                    StartCoroutine (ProcessEndingOfUnitAction ());
                });

                return true;
            }
            return false;
        }

        /// <summary>
        /// Passing null for either unit clears the battle. Any earlier battle object is replaced,
        /// so its serial area and positions are lost unless copied, as SelectSerialBattleChoice
        /// does.
        /// </summary>
        public void SetUnitsInBattle(IUnit attackingUnit, IUnit defendingUnit)
        {
            Debug.Log("SetUnitsInBattle");

            if (attackingUnit == null || defendingUnit== null)
            {
                CurrentBattle = null;
            }
            else
            {
                CurrentBattle = new Battle.Battle();
                CurrentBattle.Initialzie(attackingUnit, defendingUnit);
            }
        }

        /// <summary>
        /// Receives the outcome of the dispatched Battle command. ResumeMain also calls it when a
        /// result is found in HeapManager.
        /// </summary>
        public void FinishBattle(BattleResult battleResult)
        {
            Debug.Log("FinishBattle");

            // 攻撃終了時に初めて攻撃者が移動するケースが存在するため
            CurrentMovingUnit = null;
            IsCurrentMovingUnitMovingBack = false;

            CurrentBattle.SetBattleResult(battleResult);
            StartCoroutine(FinishMainOfBattle());
        }

        /// <summary>
        /// Does nothing without a serial battle area. Choosing to battle pairs the attacking side's
        /// first buddy in that area with the opponent its player selects, keeping the previous stop
        /// and contact positions. Declining drops the battle and moves that buddy back. The area
        /// must hold at least one buddy, since index 0 is read directly.
        /// </summary>
        public void SelectSerialBattleChoice(bool selectBattle)
        {
            if (CurrentBattle.SerialBattleArea == null)
            {
                return;
            }
            var attackingPlayer = GetPlayerBySide(CurrentBattle.AttackingUnit.Side);
            var serialBattleArea = CurrentBattle.SerialBattleArea;
            var userUnits = serialBattleArea.GetBuddyUnits(attackingPlayer);
            if (selectBattle)
            {
                var oppenent = attackingPlayer.SelectFirstOrderOpponentUnit(serialBattleArea);
                var backupAttackingUnitStopPosition = CurrentBattle.AttackingUnitStopPosition;
                var backupContactPosition = CurrentBattle.ContactPosition;
                SetUnitsInBattle(userUnits[0], oppenent);
                CurrentBattle.AttackingUnitStopPosition = backupAttackingUnitStopPosition;
                CurrentBattle.ContactPosition = backupContactPosition;

                StartCoroutine(ProcessBeginningOfBattle());
            }
            else
            {
                CurrentBattle = null;
                userUnits[0].MoveBack();
            }
        }

        /// <summary>
        /// Requires an existing battle. The SerialBattleChoiceRaised command is dispatched without
        /// a callback.
        /// </summary>
        public void SetAreaInSerialBattle(IArea area)
        {
            CurrentBattle.SerialBattleArea = area;
            CommandDispatcher.Dispatch(CommandType.SerialBattleChoiceRaised, this, null);
        }

        /// <summary>
        /// Clears any stored result so a later resume does not finish the old exchange. It then
        /// restarts the battle from its beginning, keeping BattleCount.
        /// </summary>
        public void RestartBattleAfterContinue()
        {
            HeapManager.Remove("WarField.BattleResult");
            StartCoroutine(ProcessBeginningOfBattle());
        }

        /// <summary>
        /// Only the first winner is kept, so later calls, including the one from Retire, cannot
        /// overwrite it.
        /// </summary>
        public void SetWinnerPlayer(IPlayer player)
        {
            if (WinnerPlayer == null)
            {
                WinnerPlayer = player;
            }
        }

        /// <summary>
        /// Raises the round limit. For example, extending MaxRound 10 by 2 gives RemainingRound 3
        /// instead of 1 during round 10.
        /// </summary>
        public void ExtendRound(uint extend)
        {
            MaxRound += extend;
        }

        // チェイン全体の残り時間が尽きれば戦場終了
        public bool ValidateTime()
        {
            // Without a WarFieldChain component on the same object, this check always passes.
            var chain = GetComponent<Chain.WarFieldChain>();
            if (chain != null)
            {
                return chain.ValidateTime ();
            }
            return true;
        }

        /// <summary>
        /// Can end the field at any point. It clears the battle state, and only when no winner
        /// exists yet makes side Enemy the winner and marks the field retired. isExpired is
        /// recorded either way, and the method always returns true.
        /// </summary>
        public bool Retire(bool isExpired = false)
        {
            Debug.Log("Retire");

            CurrentBattleState = BattleState.Null;

            if (WinnerPlayer == null)
            {
                SetWinnerPlayer(GetPlayerBySide(Side.Enemy));
                IsRetired = true;
            }
            IsExpired = isExpired;
            StartCoroutine(ProcessFinalizing());
            return true;
        }

        /// <summary>
        /// The loot goes to the side fighting the character. If the character belongs to the
        /// attacking side, the defender's player receives it, otherwise the attacker's player does.
        /// A current battle is required.
        /// </summary>
        public void DropLoot(ICharacter character, ILootModel loot)
        {
            uint fieldSide = this.AttackingUnit.Side;
            if (AttackingUnit.Side == character.Side)
            {
                fieldSide = this.DefendingUnit.Side;
            }
            GetPlayerBySide(fieldSide).DropLoot(loot);
        }

        /// <summary>
        /// Filters event masters by type and by the optional extra filter, then maps them to cut
        /// scenes by CutSceneID, skipping IDs with no scene. Two matching masters that point at the
        /// same unplayed scene add it twice.
        /// </summary>
        public List<ICutScene> GetCutScenes(WarFieldEventType eventType, Func<WarFieldEventMasterEntry, bool> filter = null)
        {
            var eventMatchedMasters = warFieldEventMasters;
            if (filter == null)
            {
                filter = (WarFieldEventMasterEntry master) => true;
            }
            eventMatchedMasters = warFieldEventMasters.FindAll((WarFieldEventMasterEntry master) => {
                if (master.Type != (uint)eventType)
                {
                    return false;
                }
                return filter(master);
            });
            var cutScenes = new List<ICutScene> ();
            eventMatchedMasters.ForEach((WarFieldEventMasterEntry warFieldEventMaster) => {
                if (cutSceneMap.ContainsKey(warFieldEventMaster.CutSceneID))
                {
                    var cutScene = cutSceneMap[warFieldEventMaster.CutSceneID];
                    // 何度もシーンは見せない。
                    if (cutScene.PlayCount == 0)
                    {
                        cutScenes.Add(cutScene);
                    }
                }
            });

            return cutScenes;
        }

        //== デバッグ用ログ出力 ==//

        public void LogStatus()
        {
            Debug.Log("Status: " + ToStatusString());
        }

        /// <summary>
        /// The side column is empty when no player is current.
        /// </summary>
        public string ToStatusString()
        {
            var player = GetCurrentPlayer();
            var str = string.Format ("{{ Round={0}, RemainingRound={1}, Side={2}, State={3}, RoundState={4}, TurnState={5}, UnitActionState={6}, BattleState={7} }}",
                CurrentRound, RemainingRound, player == null ? string.Empty : player.Side.ToString(), CurrentState, CurrentRoundState, CurrentTurnState, CurrentUnitActionState, CurrentBattleState);

            return str;
        }

        public void LogAreaStatus()
        {
            Debug.Log(Area.ToStatusString(areas));
        }

        public void LogUnitStatus()
        {
            // Collects the status of every unit in every player's deck, not only the units on the
            // field, and logs them one per line.
            var unitStatuses = new List<string> ();
            players.ForEach((IPlayer player) => {
                player.Deck.Units.ForEach((IUnit unit) => {
                    unitStatuses.Add(unit.ToStatusString());
                });
            });
            var workStr = string.Join (",\n", unitStatuses.ToArray ());

            Debug.Log(workStr);
        }

        // ==== セーブ処理 ==== //

        public void LoadSaveData(UserWarFieldSessionDataEntry session)
        {
            // Applies a saved session to a field already initialized with the same players and
            // areas. Old save versions are converted first, then the saved values overwrite the
            // states, players, areas, turn queue, battle, rounds, winner, moving unit, flags, talk
            // and cut-scene play state. Players and areas missing from the save keep their current
            // state; extra saved entries throw.
            Dictionary<string, object> saveData = session.SaveData;

            CreatedAt = session.CreatedAt;

            // Only a lower stored version is converted. An equal or higher version is read as it
            // is.
            int saveVersion = int.Parse(saveData["Version"].ToString());
            if (saveVersion < version)
            {
                var converter = new SaveDataConverter(this, saveVersion, version);
                if (converter.Process(saveData))
                {
                    Debug.Log(string.Format("Succeeded to convert version of saveData from {0} to {1}", saveVersion, version));
                }
                else
                {
                    var errorMessage = string.Format("Failed to convert version of saveData from {0} to {1}", saveVersion, version);
                    throw new Exception(errorMessage);
                }
            }

            // These casts do not check that the stored int is a defined member of the enum.
            CurrentState = (State)int.Parse(saveData["CurrentState"].ToString());
            CurrentRoundState = (RoundState)int.Parse(saveData["CurrentRoundState"].ToString());
            CurrentTurnState = (TurnState)int.Parse(saveData["CurrentTurnState"].ToString());
            CurrentUnitActionState = (UnitActionState)int.Parse(saveData["CurrentUnitActionState"].ToString());
            CurrentBattleState = (BattleState)int.Parse(saveData["CurrentBattleState"].ToString());

            var playerDict = saveData["PlayerMap"] as Dictionary<string, object>;
            players.ForEach((IPlayer player) =>
            {
                var key = player.Side.ToString();
                if (playerDict.ContainsKey(key))
                {
                    player.LoadSaveData (playerDict [key] as Dictionary<string, object>);

                    var user = player as User;
                    if (user != null)
                    {
                        user.Statistic.LoadSaveData (session.Statistic);
                    }
                }
            });
            // For example, 2 players with 3 saved sides throws, while 3 players with 2 saved sides
            // is accepted.
            if (players.Count < playerDict.Keys.Count)
            {
                throw new Exception(string.Format("Invalid session. Inconsistent Player count."));
            }

            var areaDict = saveData["AreaMap"] as Dictionary<string, object>;
            areas.ForEach((IArea area) => {
                var key = area.ID.ToString ();
                if (areaDict.ContainsKey(key))
                {
                    area.LoadSaveData (areaDict [key] as Dictionary<string, object>);
                }
            });
            if (areas.Count < areaDict.Keys.Count)
            {
                throw new Exception(string.Format("Invalid session. Inconsistent Area count."));
            }

            // Sides not present on this field are skipped, so the queue may come out shorter than
            // the one saved.
            playersWaitingTurn = new List<IPlayer>();
            (saveData["PlayerSidesWaitingTurn"] as List<object>).ForEach((object sideObj) =>
            {
                var side = uint.Parse (sideObj.ToString ());
                if (playerBySide.ContainsKey(side))
                {
                    playersWaitingTurn.Add (playerBySide [side]);
                }
            });

            // Maps side and UnitID to a unit so CurrentMovingUnit can be resolved. Two units with
            // the same UnitID in one deck make Add throw.
            var unitMapBySide = new Dictionary<uint, Dictionary<byte, IUnit>>();
            foreach (var kv in playerBySide)
            {
                var unitByUnitID = new Dictionary<byte, IUnit>();
                kv.Value.Deck.Units.ForEach((IUnit unit) =>
                {
                    unitByUnitID.Add(unit.UnitID, unit);
                });
                unitMapBySide.Add(kv.Key, unitByUnitID);
            }

            if (saveData.ContainsKey("CurrentBattle"))
            {
                // The field itself is passed so the loaded battle can resolve its units and areas.
                CurrentBattle = new Battle.Battle();
                CurrentBattle.LoadSaveData(saveData["CurrentBattle"] as Dictionary<string, object>, this);
            }
            else
            {
                CurrentBattle = null;
            }

            CurrentRound = uint.Parse(saveData["CurrentRound"].ToString());
            MaxRound = uint.Parse(saveData["MaxRound"].ToString());
            if (saveData.ContainsKey("WinnerPlayerSide"))
            {
                // The saved winner side must exist on this field, or the indexer throws.
                WinnerPlayer = playerBySide[uint.Parse(saveData["WinnerPlayerSide"].ToString())];
            }
            else
            {
                WinnerPlayer = null;
            }

            if (saveData.ContainsKey("CurrentMovingUnit"))
            {
                var unitDict = saveData["CurrentMovingUnit"] as Dictionary<string, object>;
                var side = uint.Parse(unitDict["Side"].ToString());
                var unitID = byte.Parse(unitDict["UnitID"].ToString());
                if (!unitMapBySide.ContainsKey(side) || !unitMapBySide[side].ContainsKey(unitID))
                {
                    throw new Exception(string.Format("Invalid session. Unit not exists. Side:{0} UnitID:{1}", side, unitID));
                }
                var unit = unitMapBySide[side][unitID];
                CurrentMovingUnit = unit;
            }
            else
            {
                CurrentMovingUnit = null;
            }

            // A missing key means false, which matches ToSaveData writing the key only when the
            // flag is true.
            if (saveData.ContainsKey("IsCurrentMovingUnitMovingBack"))
            {
                IsCurrentMovingUnitMovingBack = bool.Parse(saveData["IsCurrentMovingUnitMovingBack"].ToString());
            }
            else
            {
                IsCurrentMovingUnitMovingBack = false;
            }

            // IsRetired must be present. IsExpired is optional and keeps its current value when
            // absent.
            IsRetired = bool.Parse (saveData ["IsRetired"].ToString ());
            if (saveData.ContainsKey ("IsExpired")) {
                IsExpired = bool.Parse (saveData ["IsExpired"].ToString ());
            }

            if (saveData.ContainsKey ("CharacterTalk")) {
                var crt = GetComponent<Model.Character.CharacterTalk>();
                if (crt != null)
                {
                    crt.LoadSaveData(saveData ["CharacterTalk"] as Dictionary<string, object>);
                }
            }

            // Cut-scene IDs no longer present on this field are skipped.
            if (saveData.ContainsKey("CutScenes"))
            {
                var cutScenes = saveData["CutScenes"] as List<object>;
                cutScenes.ForEach((object cutSceneObj) =>
                {
                    var cutSceneDict = cutSceneObj as Dictionary<string, object>;
                    var cutSceneID = uint.Parse(cutSceneDict["ID"].ToString());
                    if (cutSceneMap.ContainsKey(cutSceneID))
                    {
                        cutSceneMap[cutSceneID].LoadSaveData(cutSceneDict);
                    }
                });
            }
        }

        /// <summary>
        /// Builds the dictionary that LoadSaveData reads back. The keys CurrentBattle,
        /// WinnerPlayerSide, CurrentMovingUnit, IsCurrentMovingUnitMovingBack and CharacterTalk are
        /// written only when set, and LoadSaveData treats a missing key as null or false, or skips
        /// it.
        /// </summary>
        public Dictionary<string, object> ToSaveData()
        {
            var saveData = new Dictionary<string, object>();
            saveData.Add("Version", this.version);
            saveData.Add("CurrentState", (int)this.CurrentState);
            saveData.Add("CurrentRoundState", (int)this.CurrentRoundState);
            saveData.Add("CurrentTurnState", (int)this.CurrentTurnState);
            saveData.Add("CurrentUnitActionState", (int)this.CurrentUnitActionState);
            saveData.Add("CurrentBattleState", (int)this.CurrentBattleState);

            var playerDict = new Dictionary<string, object>();
            this.players.ForEach((IPlayer player) =>
            {
                // Side and area ID keys are stored as strings because LoadSaveData looks them up
                // with ToString.
                playerDict.Add(player.Side.ToString(), player.ToSaveData());
            });
            saveData.Add("PlayerMap", playerDict);

            var areaDict = new Dictionary<string, object>();
            this.areas.ForEach((IArea area) =>
            {
                areaDict.Add(area.ID.ToString(), area.ToSaveData());
            });
            saveData.Add("AreaMap", areaDict);

            var playerSidesWaitingTurn = new List<object>();
            this.playersWaitingTurn.ForEach((IPlayer player) => { 
                playerSidesWaitingTurn.Add (player.Side);
            });
            saveData.Add("PlayerSidesWaitingTurn", playerSidesWaitingTurn);

            if (this.CurrentBattle != null)
            {
                saveData.Add("CurrentBattle", this.CurrentBattle.ToSaveData());
            }

            var cutScenes = new List<object>();
            foreach (var kv in cutSceneMap)
            {
                cutScenes.Add(kv.Value.ToSaveData());
            }
            saveData["CutScenes"] = cutScenes;

            saveData.Add("ID", this.ID);
            saveData.Add("CurrentRound", this.CurrentRound);
            saveData.Add("MaxRound", this.MaxRound);
            if (this.WinnerPlayer != null)
            {
                saveData.Add("WinnerPlayerSide", this.WinnerPlayer.Side);
            }
            if (this.CurrentMovingUnit != null)
            {
                // The moving unit is stored by side and UnitID, and LoadSaveData resolves it back
                // through its unit map.
                saveData.Add("CurrentMovingUnit", new Dictionary<string, object>() {
                    {
                        "Side", this.CurrentMovingUnit.Side
                    },
                    {
                        "UnitID", this.CurrentMovingUnit.UnitID
                    }
                });
            }
            if (IsCurrentMovingUnitMovingBack)
            {
                saveData.Add("IsCurrentMovingUnitMovingBack", IsCurrentMovingUnitMovingBack);
            }
            saveData.Add("IsRetired", IsRetired);
            saveData.Add("IsExpired", IsExpired);

            var crt = GetComponent<Model.Character.CharacterTalk>();
            if (crt != null)
            {
                saveData.Add ("CharacterTalk", crt.ToSaveData ());
            }

            return saveData;
        }

        /// <summary>
        /// With no sessions stored, or when the first one is marked Discarded, every entry is
        /// cleared and a new session entry is created. Only in that case are the start and opening
        /// analytics sent and the skip flag consumed. Otherwise the first entry is updated in
        /// place.
        /// </summary>
        public IWaitObject Save()
        {
            // The session container comes from HeapManager by type name. With no container,
            // sessions is null and the new-entry branch is taken.
            var session = HeapManager.Get(typeof(UserWarFieldSessionData).ToString()) as UserWarFieldSessionData;
            var sessions = session != null ? session.Entries<UserWarFieldSessionDataEntry>() : null;
            UserWarFieldSessionDataEntry entry;
            var userPlayer = GetPlayerBySide(Side.User);
            var isFirstSave = false;
            if (sessions == null || sessions.Count == 0 || sessions[0].FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.Discarded)
            {
                if (session != null)
                {
                    session.RemoveMatchedEntries<UserWarFieldSessionDataEntry> ((UserWarFieldSessionDataEntry sessionEntry) => {
                        return true;
                    });
                }
                entry = new UserWarFieldSessionDataEntry();
                entry.WarFieldID = ID;
                entry.FinishStatus = UserWarFieldSessionDataEntry.FinishStatusType.UnFinished;
                entry.CreatedAt = DateUtil.UnixTime ();
                entry.UpdatedAt = entry.CreatedAt;

                // Helper characters are recorded only when a new entry is created, not on later
                // saves.
                var helperCharacters = userPlayer.GetGameObject().GetComponentsInChildren<UserHelperCharacter>();
                var helperCharacterDataList = new List<Dictionary<string, object>>();
                foreach (var character in helperCharacters)
                {
                    helperCharacterDataList.Add(character.ToSaveData());
                }
                entry.HelperCharacterDataList = helperCharacterDataList;

                session.InsertEntry(entry);

                // クエスト開始ログ送信
                QuestStartLog.Send(this, entry, warFieldMaster, userWarFieldModel.IsCleared);
                string opKey = "WarField.IsSkipOpening";
                object isSkipObject = HeapManager.Get(opKey);
                int isSkip = isSkipObject != null ? int.Parse(isSkipObject.ToString()) : 0;
                ScenarioOpeningLog.Send(isSkip, entry, warFieldMaster, userWarFieldModel.IsCleared);
                HeapManager.Remove(opKey);
                isFirstSave = true;
            }
            else
            {
                entry = sessions[0];
                entry.UpdatedAt = DateUtil.UnixTime ();
            }
            // Taking CreatedAt from the entry gives every battle log of one session the same
            // creation time.
            CreatedAt = entry.CreatedAt;

            // Resultのセット
            if (WinnerPlayer == null)
            {
                entry.Result = UserWarFieldSessionDataEntry.ResultType.Unfinished;
            }
            else if (IsRetired)
            {
                entry.Result = UserWarFieldSessionDataEntry.ResultType.Retired;
            }
            else if (WinnerPlayer.Side == Side.User)
            {
                entry.Result = UserWarFieldSessionDataEntry.ResultType.Win;
            }
            else
            {
                entry.Result = UserWarFieldSessionDataEntry.ResultType.Lose;
            }
            entry.SaveData = ToSaveData();
            //プレイヤーの持ち物が確定してないと、初期Rarityの取得が出来ないので、先にsaveDataを保存する。
            var statistic = (userPlayer as User).Statistic;
            // The initial maximum rarity is captured only on the save that created the entry.
            if (isFirstSave)
            {
                statistic.InitializeMaxRarity(userPlayer.Deck);
            }
            entry.Statistic = statistic.ToSaveData();
            Debug.Log(string.Format("Save WarField\n{0}", entry));

            // Flushes the changed data. Callers in this class ignore the returned wait object.
            return HeapManager.UpdateDirtyDao (false, null, true);
        }
        // ==== セーブ処理 ここまで==// 

        //== デバッグ用セリフ出力 ==//

        private List<string> debugStrings = new List<string> ();

        /// <summary>
        /// Joins the collected strings with single spaces, giving an empty string when none have
        /// been added.
        /// </summary>
        public string DebugString
        {
            get {
                return string.Join(" ", debugStrings.ToArray());
            }
        }

        public void AppendDebugString(string str)
        {
            debugStrings.Add(str);
        }

        public void ClearDebugString()
        {
            // Assigns a new list instead of clearing the old one.
            debugStrings = new List<string> ();
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the inherited GetGameObject.
        /// </summary>
        UnityEngine.GameObject IWarField.GetGameObject()
        {
            return GetGameObject();
        }
    }
}
