/*
 * Drives one NPC war field play session as a Unity component, using gameObject, StartCoroutine and
 * GetComponent, through four nested state machines: overall, turn, unit action and battle. Each
 * phase sets its state and steps every player's matching routine. It then dispatches a command,
 * and that command's completion callback starts a Finish coroutine, which picks the next phase
 * from the Can predicates. Save serializes states, players, areas, battle and cut scenes into a
 * session entry kept in HeapManager. LoadSaveData restores them, and GetResumeRoutine chooses
 * where play re-enters. The call order is Initialize, then PostInitialize (which builds the
 * command dispatcher), then Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Model.Algorithm;
using Landetix.GameComponent.NPCWarField.Model.Battle;
using Landetix.GameComponent.NPCWarField.Model.Character;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.GameComponent.NPCWarField.Model.Friend;
using Landetix.GameComponent.NPCWarField.Controller;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Model.Battle;
using Landetix.Model.NPCWarField;
using Landetix.Model.Scenario;
using Landetix.Model.WarField.Loot;
using Landetix.Model.Friend;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Localize;
using Landetix.Model;
using Landetix.Model.Deck;
using User = Landetix.GameComponent.NPCWarField.Model.Unit.User;

namespace Landetix.GameComponent.NPCWarField.Model
{
    using BattleResult = Landetix.Model.Battle.BattleResult;
    /// <summary>
    /// Serves both the NPC war field interface and the shared war field model base. Callers outside
    /// this class drive it through public entry points such as ExecuteBattle, FinishBattle,
    /// SetMovingUnit and RetireBattle.
    /// </summary>
    public class WarField : global::Landetix.GameComponent.NPCWarField.Model.ModelBase, IWarField, global::Landetix.GameComponent.WarField.Model.IModelBase
    {
        /// <summary>
        /// Overall lifecycle. ToSaveData stores the value as an int and LoadSaveData casts it back,
        /// so reordering members of this or the other three state enums changes how existing saved
        /// sessions are read.
        /// </summary>
        public enum State
        {
            Null,
            Initialized,
            Main,
            Finalizing,
            Finalized
        }
        
        /// <summary>
        /// Battle is set by ProcessBeginningOfBattle for the duration of a battle.
        /// FinishEndingOfBattle returns it to Main, and FinishEndingOfTurn resets it to Null so the
        /// next turn can begin.
        /// </summary>
        public enum TurnState
        {
            Null,
            Beginning,
            Main,
            Battle,
            Ending
        }

        /// <summary>
        /// Null means no unit action is running. CanBeginUnitAction requires Null, and
        /// CanEndUnitAction requires Main.
        /// </summary>
        public enum UnitActionState
        {
            Null,
            Beginning,
            Main,
            Ending
        }
        
        /// <summary>
        /// Main and Ending are exposed through IsMainOfBattle and IsEndingOfBattle.
        /// GetResumeRoutine also reads them to re-enter a battle that a saved session left in
        /// progress.
        /// </summary>
        public enum BattleState
        {
            Null,
            Beginning,
            Main,
            Ending
        }

        
        private State CurrentState { get; set; }
        private TurnState CurrentTurnState { get; set; }
        private UnitActionState CurrentUnitActionState { get; set; }
        private BattleState CurrentBattleState { get; set; }
        
        /// <summary>
        /// Set by ShutdownEventPlayIfClosed once the event has closed. After that,
        /// UpdateUnitAlignmentIndex returns immediately.
        /// </summary>
        private bool IsShutdown { get; set; }
        
        private UserModel userModel;
        
        private UserNPCWarFieldModel userNPCWarFieldModel;
        
        private WarFieldMasterEntry warFieldMaster;
        private NPCWarFieldMasterEntry npcWarFieldMaster;
        
        private List<IPlayer> players;
        /// <summary>
        /// Keyed by each player's Side. Initialize fills it with Dictionary.Add, so two players on
        /// the same side throw ArgumentException. Lookups through GetPlayerBySide throw
        /// KeyNotFoundException for an unknown side.
        /// </summary>
        private Dictionary<uint, IPlayer> playerBySide;
        private List<uint> Sides { get; set; }
        
        /// <summary>
        /// Built in Initialize for exactly two sides: the list for side 1 holds the side 2 player,
        /// and the list for side 2 holds the side 1 player.
        /// </summary>
        private Dictionary<uint, List<IPlayer>> opponentPlayersBySide;

        /// <summary>
        /// True from RetireBattle until its command finishes. During that window,
        /// RestartBattleAfterContinue does not restart the battle.
        /// </summary>
        private bool isRetiring;
        private bool isShowingCapacityOver;
        private bool isShowingAutoBanishment;
        
        /// <summary>
        /// Created in InitializeCommandDispatcher and advanced from Update each frame once
        /// CurrentState has left Null.
        /// </summary>
        private CommandInvoker CommandInvoker { get; set; }
        public CommandDispatcher CommandDispatcher { get; private set; }
        
        public uint ID { get; protected set; }
        
        public Landetix.Model.NPCWarField.Range Range { get; protected set; }
        
        public string Title
        {
            get
            {
                return warFieldMaster.Title;
            }
        }
        
        public ScenarioModel Scenario { get; private set; }
        
        public uint Difficulty { get { return warFieldMaster.Difficulty; } }
        
        public byte Weather { get { return warFieldMaster.Weather; } }
        
        public uint TerrainID { get { return warFieldMaster.TerrainID; } }
        /// <summary>
        /// Fixed values, not read from master data.
        /// </summary>
        public float TerrainScale { get { return 100f; } }
        public float FieldOfView { get { return 0f; } }

        /// <summary>
        /// Returns a fresh copy, so callers that add or remove entries do not change the internal
        /// list.
        /// </summary>
        public List<IPlayer> Players { get { return new List<IPlayer>(players); } }
        public List<IArea> Areas { get { return NPCAreas.Areas; } }

        public AreaPathFinder AreaPathFinder { get; protected set; }

        public IPlayer WinnerPlayer { get; protected set; }
        
        public IUnit CurrentMovingUnit { get; private set; }
        
        public Battle.Battle CurrentBattle { get; private set; }
        /// <summary>
        /// Both of these unit accessors yield null whenever no battle is set.
        /// </summary>
        public IUnit AttackingUnit { get { return CurrentBattle == null ? null : CurrentBattle.AttackingUnit; } }
        public IUnit DefendingUnit { get { return CurrentBattle == null ? null : CurrentBattle.DefendingUnit; } }
        public bool IsMainOfBattle { get { return CurrentBattleState == BattleState.Main; } }
        public bool IsEndingOfBattle { get { return CurrentBattleState == BattleState.Ending; } }

        public long CreatedAt { get; private set; }

        public UserDeckModel CurrentBattleDeck { get; private set; }
        public FriendCharacterModel SelectedHelper { get; private set; }
        public uint UseBattlePower { get; private set; }

        /// <summary>
        /// These are the only battle point amounts ExecuteBattle accepts outside replay. For
        /// example, 1 or 3 is stored in UseBattlePower, while 2 throws.
        /// </summary>
        public static readonly int MiniUseBP = 1;
        public static readonly int FullUseBP = 3;

        /// <summary>
        /// Null until SetEnemyUnitIdMap assigns it.
        /// </summary>
        public Dictionary<int, uint> EnemyUnitIdMap { get; private set; }

        public IArea StartArea { get; set; }
        public IArea EndArea { get; set; }

        public bool IsReplayBattle { get; set; }
        
        public UserNPCWarFieldModel UserNPCWarFieldModel
        {
            get
            {
                return userNPCWarFieldModel;
            }
        }
        
        public NPCAreas NPCAreas { get; private set; }
        
        public NPCCutScenes NPCCutScenes { get; private set; }

        /// <summary>
        /// Stores the master data and derives ID and Range from it. It resets three of the states
        /// to Null, loads the scenario, builds the side lookups, and attaches the NPCAreas and
        /// NPCCutScenes components. Players on side 1 and side 2 must both be present, or the
        /// lookups below throw.
        /// </summary>
        public void Initialize(List<IPlayer> players, List<IArea> areas, List<ILootModel> reservedLoots, UserModel userModel, UserNPCWarFieldModel userNPCWarFieldModel, WarFieldMasterEntry warFieldMaster, NPCWarFieldMasterEntry npcWarFieldMaster, List<WarFieldEventMasterEntry> warFieldEventMasters)
        {
            this.userModel = userModel;
            this.userNPCWarFieldModel = userNPCWarFieldModel;
            this.warFieldMaster = warFieldMaster;
            this.npcWarFieldMaster = npcWarFieldMaster;
            ID = warFieldMaster.ID;
            // The master value is cast directly into the Range enum.
            Range = (Landetix.Model.NPCWarField.Range)this.npcWarFieldMaster.Range;
            
            CurrentState = State.Null;
            CurrentTurnState = TurnState.Null;
            CurrentUnitActionState = UnitActionState.Null;
            
            var scenarioModel = new ScenarioModelBuilder().BuildByScenarioID(warFieldMaster.ScenarioID);
            Scenario = scenarioModel;

            Debug.Log(warFieldMaster);
            Debug.Log(scenarioModel);

            this.players = new List<IPlayer>();
            playerBySide = new Dictionary<uint, IPlayer>();
            Sides = new List<uint>();
            // Entries are copied into a new internal list, so the caller's list is not shared.
            players.ForEach(player =>
            {
                this.players.Add(player);
                playerBySide.Add(player.Side, player);
                Sides.Add(player.Side);
            });

            opponentPlayersBySide = new Dictionary<uint, List<IPlayer>>();
            // Side 1 is treated as the attacker and side 2 as the defender. GetCurrentPlayer also
            // always returns side 1, so every turn belongs to the side 1 player.
            IPlayer attackPlayer = playerBySide[1u];
            IPlayer defencePlayer = playerBySide[2u];
            opponentPlayersBySide.Add(attackPlayer.Side, new List<IPlayer>(){defencePlayer});
            opponentPlayersBySide.Add(defencePlayer.Side, new List<IPlayer>(){attackPlayer});
            
            // Areas live in the NPCAreas component on this game object, and the Areas property
            // reads them from there.
            NPCAreas = gameObject.AddComponent<NPCAreas>();
            NPCAreas.Initialize(areas);
            
            NPCCutScenes = gameObject.AddComponent<NPCCutScenes>();
            NPCCutScenes.Initialize(warFieldEventMasters);
        }
        
        /// <summary>
        /// Must follow Initialize because it uses NPCAreas. Areas are post-initialized before the
        /// path finder is built from them and before the players post-initialize. Update only
        /// begins ticking the command invoker once the state is non-Null, and
        /// InitializeCommandDispatcher runs in this same call, so the invoker exists before Update
        /// first uses it.
        /// </summary>
        public void PostInitialize()
        {
            NPCAreas.PostInitialize(this);
            AreaPathFinder = new AreaPathFinder(NPCAreas.Areas);

            players.ForEach(player =>
            {
                player.PostInitialize(this);
            });
            
            CurrentState = State.Initialized;
            
            InitializeCommandDispatcher();
        }

        public void InitializeCommandDispatcher()
        {
            // The dispatcher lives on a child game object of this object, so it is destroyed along
            // with this object.
            var dispatcherObject = new UnityEngine.GameObject("CommandDispatcher");
            dispatcherObject.transform.parent = gameObject.transform;
            CommandInvoker = dispatcherObject.AddComponent<CommandInvoker>();
            CommandInvoker.Initialize();
            // The invoker is handed to the dispatcher here. FinalizeCommandDispatcher later
            // re-initializes it with null.
            CommandDispatcher = dispatcherObject.AddComponent<CommandDispatcher>();
            CommandDispatcher.Initialize(CommandInvoker);
        }

        public void FinalizeCommandDispatcher()
        {
            CommandDispatcher.Initialize(null);
        }
        
        /// <summary>
        /// CurrentState is Null both before PostInitialize and after finalization, because
        /// FinishFinalizing sets Null. In both cases the invoker is not ticked.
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
        /// Entry point once initialization, and optionally LoadSaveData, are done. It dispatches
        /// BeginMain and then re-enters play through the resume logic.
        /// </summary>
        public void Run()
        {
            StartCoroutine(ProcessBeginningOfMain());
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

        private IEnumerator FinishBeginningOfMain()
        {
            Debug.Log("FinishBeginningOfMain");
            // A state restored as Finalizing or Finalized is kept so that resuming continues
            // finalization instead of re-entering Main.
            if (CurrentState != State.Finalizing && CurrentState != State.Finalized)
            {
                CurrentState = State.Main;
            }
            StartCoroutine(ResumeMain());
            yield break;
        }

        /// <summary>
        /// When no resume case matches, play cannot continue, and FatalError is dispatched instead.
        /// </summary>
        private IEnumerator ResumeMain()
        {
            Debug.Log("ResumeMain");
            IEnumerator routine = GetResumeRoutine();
            if (routine == null)
            {
                Debug.Log("Resume failed:" + CurrentUnitActionState);
                Debug.Log("Invalid state on resume");
                CommandDispatcher.Dispatch(CommandType.FatalError, this);
                yield break;
            }
            StartCoroutine(routine);
        }

        /// <summary>
        /// Returns the first case that matches, in this order: a pending battle result in
        /// HeapManager, a turn that can begin, a battle in Main, a battle in Ending, Finalizing,
        /// Finalized, then a unit action in Main that can either start a battle or end. Otherwise
        /// it returns null. For example, right after Initialize every state is Null and there is no
        /// winner, so ProcessBeginningOfTurn is returned. The method itself is not an iterator, so
        /// CanResume can call it and discard the result without running any chosen routine.
        /// </summary>
        private IEnumerator GetResumeRoutine()
        {
            Debug.Log("GetResumeRoutine");
            var battleResultObject = HeapManager.Get("NPCWarField.BattleResult");
            IEnumerator routine = null;
            // A stored battle result takes priority over every state check, so a finished battle
            // is applied before turn logic. FinishMainOfBattle removes the key.
            if (battleResultObject != null) // Finish Battle
            {
                Debug.Log("Resume FinishBattle");
                routine = DefaultRoutine(() => 
                {
                    FinishBattle(battleResultObject as BattleResult);
                });
            }
            else if (CanBeginTurn())
            {
                Debug.Log("Resume ProcessBeginningOfTurn");
                routine = ProcessBeginningOfTurn();
            }
            else if (CurrentBattleState == BattleState.Main) // Battle
            {
                Debug.Log("Resume ProcessMainOfBattle");
                routine = ProcessMainOfBattle();
            }
            else if (CurrentBattleState == BattleState.Ending) // Battle ending
            {
                Debug.Log("Resume ProcessEndingOfBattle");
                routine = ProcessEndingOfBattle();
            }
            else if (CurrentState == State.Finalizing) // finalizing
            {
                Debug.Log("Resume Finalizing");
                routine = DefaultRoutine(() =>
                {
                    CommandDispatcher.Dispatch(CommandType.Finalize, this, () =>
                    {
                        StartCoroutine(FinishFinalizing()); 
                    });
                });
            }
            else if (CurrentState == State.Finalized) // finalized
            {
                Debug.Log("Resume Finalized");
                routine = DefaultRoutine(() =>
                {
                    CurrentState = State.Null;
                    CommandDispatcher.Dispatch(CommandType.Finalized, this);
                });
            }
            else if (CurrentUnitActionState == UnitActionState.Main) // MyTurn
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

            return routine;
        }
        
        /// <summary>
        /// Wraps an action as a coroutine body. Because this is an iterator, the action runs on the
        /// first MoveNext when StartCoroutine starts it, not when GetResumeRoutine creates it.
        /// </summary>
        private IEnumerator DefaultRoutine(Action action)
        {
            action();
            yield break;
        }
        
        /// <summary>
        /// Save throws unless this holds, so any state that gets saved is one the resume logic can
        /// pick up again.
        /// </summary>
        private bool CanResume()
        {
            return GetResumeRoutine() != null;
        }

        /// <summary>
        /// Sets Finalizing before saving, so a reloaded session resumes in the finalizing branch of
        /// GetResumeRoutine. The Finalize command then leads to FinishFinalizing.
        /// </summary>
        private IEnumerator ProcessFinalizing()
        {
            Debug.Log("ProcessFinalizing");
            CurrentState = State.Finalizing;
            Save(); 
            CommandDispatcher.Dispatch(CommandType.Finalize, this, () =>
            {
                StartCoroutine(FinishFinalizing()); 
            });
            yield break;
        }
        
        /// <summary>
        /// Setting Null stops Update from ticking the command invoker. Finalized is then announced
        /// to listeners.
        /// </summary>
        private IEnumerator FinishFinalizing()
        {
            Debug.Log("FinishFinalizing");
            Debug.Log("finalized ******************************");
            CurrentState = State.Null;
            CommandDispatcher.Dispatch(CommandType.Finalized, this);
            yield break;
        }

        /// <summary>
        /// The turn loop continues only while the turn state is Null and there is no winner. When a
        /// winner exists, FinishEndingOfTurn finalizes instead.
        /// </summary>
        private bool CanBeginTurn()
        {
            if (CurrentTurnState != TurnState.Null)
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
        /// Only the current (side 1) player runs its turn-beginning routine. The nested enumerator
        /// is stepped once per frame by hand, so values it yields are not interpreted as Unity wait
        /// instructions. The same pattern is used by the other player loops in this class.
        /// </summary>
        private IEnumerator ProcessBeginningOfTurn()
        {
            Debug.Log("ProcessBeginningOfTurn");
            CurrentTurnState = TurnState.Beginning;

            IPlayer player = GetCurrentPlayer();
            IEnumerator playerRoutine = player.ProcessBeginningOfTurn();
            while (playerRoutine.MoveNext()) yield return null;
            
            Debug.Log("begin turn *****************************");
            CommandDispatcher.Dispatch(CommandType.BeginTurn, this, () =>
            {
                StartCoroutine(FinishBeginningOfTurn());
            });
            yield break;
        }

        /// <summary>
        /// Moves to Main, then starts a unit action if one is possible, or otherwise ends the turn
        /// automatically when CanEndTurn allows it.
        /// </summary>
        private IEnumerator FinishBeginningOfTurn()
        {
            Debug.Log("FinishBeginningOfTurn");
            CurrentTurnState = TurnState.Main;
            if (CanBeginUnitAction())
            {
                StartCoroutine(ProcessBeginningOfUnitAction());
            }
            else if (CanEndTurn()) // Auto End Turn
            {
                StartCoroutine(ProcessEndingOfTurn());
            }

            yield break;
        }
        
        /// <summary>
        /// True when the turn is in Main and any of these holds: a winner exists, the current
        /// player has no actions left, or the deck offers no unit to act. For example, with 2
        /// remaining actions but no selectable unit, the turn ends.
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
            IPlayer player = GetCurrentPlayer();
            if (player.RemainingActionCount() > 0 && player.Deck.SelectUnitForAction() != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every player finishes its ending routine, in list order, before EndTurn is dispatched.
        /// </summary>
        private IEnumerator ProcessEndingOfTurn()
        {
            Debug.Log("ProcessEndingOfTurn");
            CurrentTurnState = TurnState.Ending;
            foreach (var player in players)
            {
                var playerRoutine = player.ProcessEndingOfTurn();
                while (playerRoutine.MoveNext()) yield return null;
            }
            CommandDispatcher.Dispatch(CommandType.EndTurn, this, () =>
            {
                StartCoroutine(FinishEndingOfTurn());
            });
            yield break;
        }

        /// <summary>
        /// The turn state is reset to Null before the check because CanBeginTurn requires Null.
        /// Turns keep repeating until a winner is set, and then finalization starts.
        /// </summary>
        private IEnumerator FinishEndingOfTurn()
        {
            Debug.Log("FinishEndingOfTurn");
            CurrentTurnState = TurnState.Null;
            if (CanBeginTurn())
            {
                StartCoroutine(ProcessBeginningOfTurn());
            }
            else
            {
                StartCoroutine(ProcessFinalizing());
            }
            yield break;
        }
        
        /// <summary>
        /// Needs all of these: an idle unit action state, remaining actions, a selectable unit, no
        /// unit moving, no battle set and no winner.
        /// </summary>
        private bool CanBeginUnitAction()
        {
            if (CurrentUnitActionState != UnitActionState.Null)
            {
                return false;
            }
            IPlayer player = GetCurrentPlayer();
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
                IEnumerator playerRoutine = player.ProcessBeginningOfUnitAction();
                while (playerRoutine.MoveNext()) yield return null;
            }

            Debug.Log("begin unit action *****************************");
            CommandDispatcher.Dispatch(CommandType.BeginUnitAction, this, () =>
            {
                StartCoroutine(FinishBeginningOfUnitAction());
            });
            yield break;
        }

        private IEnumerator FinishBeginningOfUnitAction()
        {
            Debug.Log("FinishBeginningOfUnitAction");
            CurrentUnitActionState = UnitActionState.Main;
            
            StartCoroutine(ProcessMainOfUnitAction());

            yield break;
        }

        /// <summary>
        /// True while the unit action state is Null or Main, and false only during the Beginning
        /// and Ending transitions.
        /// </summary>
        public bool CanTapNextBattle()
        {
            if (CurrentUnitActionState == UnitActionState.Beginning || CurrentUnitActionState == UnitActionState.Ending)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// Reads the current unit's area directly, so the current player's deck must have a current
        /// unit. If that area holds living opponents, the first one becomes the defender and a
        /// battle begins at once, skipping the players' main routines. Otherwise the routine stops
        /// while a move or battle is pending, and if neither is pending it steps every player's
        /// main routine.
        /// </summary>
        private IEnumerator ProcessMainOfUnitAction()
        {
            Debug.Log("ProcessMainOfUnitAction");
            
            IPlayer currentPlayer = GetCurrentPlayer();
            IUnit currentUnit = currentPlayer.Deck.CurrentUnit;
            List<IUnit> opponentUnits = currentUnit.CurrentArea.GetOpponentAliveUnits(currentPlayer);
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
                IEnumerator playerRoutine = player.ProcessMainOfUnitAction();
                while (playerRoutine.MoveNext()) yield return null;
            }

            yield break;
        }

        /// <summary>
        /// A unit action can end only from Main, with no unit moving and no battle set.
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
            return true;
        }
        
        /// <summary>
        /// The current unit is read once and passed to every player's ending routine before
        /// EndUnitAction is dispatched.
        /// </summary>
        private IEnumerator ProcessEndingOfUnitAction()
        {
            Debug.Log("ProcessEndingOfUnitAction");
            CurrentUnitActionState = UnitActionState.Ending;
            
            IUnit currentUnit = GetCurrentPlayer().Deck.CurrentUnit;
            foreach (var player in players)
            {
                IEnumerator playerRoutine = player.ProcessEndingOfUnitAction(currentUnit);
                while (playerRoutine.MoveNext()) yield return null;
            }

            CommandDispatcher.Dispatch(CommandType.EndUnitAction, this, () =>
            {
                StartCoroutine(FinishEndingOfUnitAction());
            });
            yield break;
        }

        /// <summary>
        /// After resetting to Null, the next step is chosen in this order: another unit action, a
        /// pending battle, the end of the turn, or otherwise a return to the main unit action
        /// phase.
        /// </summary>
        private IEnumerator FinishEndingOfUnitAction()
        {
            Debug.Log("FinishEndingOfUnitAction");
            CurrentUnitActionState = UnitActionState.Null;
            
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
        /// A battle must already be set, either through SetUnitsInBattle or loaded save data, with
        /// the battle state Null and no unit moving.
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
        /// The attacking unit normally strikes first. When the defender is on the user side and the
        /// battle has already been fought at least once (BattleCount greater than 0), the defender
        /// strikes first. For example, a user unit defending with BattleCount 1 opens the battle.
        /// </summary>
        private IEnumerator ProcessBeginningOfBattle()
        {
            Debug.Log("ProcessBeginningOfBattle");
            CurrentTurnState = TurnState.Battle;
            CurrentBattleState = BattleState.Beginning;
            
            IUnit firstAttackUnit = CurrentBattle.AttackingUnit;
            IUnit defendingUnit = CurrentBattle.DefendingUnit;
            if (defendingUnit.Side == WarFieldSide.User && CurrentBattle.BattleCount > 0)
            {
                firstAttackUnit = defendingUnit;
            }
            CurrentBattle.FirstAttackUnit = firstAttackUnit;
            
            Debug.Log("begin battle *****************************");
            CommandDispatcher.Dispatch(CommandType.BeginBattle, this, () =>
            {
                StartCoroutine(FinishBeginningOfBattle());
            });

            yield break;
        }
        
        private IEnumerator FinishBeginningOfBattle()
        {
            Debug.Log("FinishBeginningOfBattle");
            CurrentBattleState = BattleState.Main;
            
            StartCoroutine(ProcessMainOfBattle());
            
            yield break;
        }
        
        /// <summary>
        /// Clears any earlier result and dispatches Battle with no completion callback. Flow
        /// continues only when FinishBattle is called with a result, either directly or through a
        /// result found in HeapManager on resume. RestartBattle reuses this routine.
        /// </summary>
        public IEnumerator ProcessMainOfBattle()
        {
            Debug.Log("ProcessMainOfBattle");
            
            CurrentBattle.ClearBattleResult();
            CommandDispatcher.Dispatch(CommandType.Battle, this);

            yield break;
        }
        
        /// <summary>
        /// A replay is recognized by a BattleInitParam stored in HeapManager with IsReplay set. In
        /// a replay, the battle state stays as it is and no save happens. The stored result is
        /// removed in both cases, so a later resume does not apply it again.
        /// </summary>
        private IEnumerator FinishMainOfBattle()
        {
            Debug.Log("FinishMainOfBattle");
            var isReplayBattle = false;
            var replayParam = HeapManager.Get("NPCWarField.ForReplay.BattleInitParam") as BattleInitParam;
            if (replayParam != null && replayParam.IsReplay)
            {
                isReplayBattle = true;
            }

            if (!isReplayBattle)
            {
                Debug.Log("FinishMainOfBattle");
                CurrentBattleState = BattleState.Ending;
                // Saving while the battle state is Ending means a reloaded session re-enters
                // ProcessEndingOfBattle.
                Save();
            }
            HeapManager.Remove("NPCWarField.BattleResult");
            
            StartCoroutine(ProcessEndingOfBattle());
            
            yield break;
        }
        
        /// <summary>
        /// Every player runs its battle-ending routine first. Afterwards, a replay immediately
        /// executes the battle again with 0 points, which ExecuteBattle accepts because
        /// IsReplayBattle bypasses the point check. A normal battle proceeds to
        /// FinishEndingOfBattle.
        /// </summary>
        private IEnumerator ProcessEndingOfBattle()
        {
            Debug.Log("ProcessEndingOfBattle");
            
            foreach (var player in players)
            {
                IEnumerator playerRoutine = player.ProcessEndingOfBattle();
                while (playerRoutine.MoveNext()) yield return null;
            }
            
            Action onEndBattleCommandFinish = () =>
            {
                if (IsReplayBattle)
                {
                    ExecuteBattle(0);
                    return;
                }
                StartCoroutine(FinishEndingOfBattle());
            };
            
            CommandDispatcher.Dispatch(CommandType.EndBattle, this, onEndBattleCommandFinish);

            yield break;
        }

        /// <summary>
        /// Resets the battle state and returns the turn to Main. If the enemy won, a move back is
        /// queued for the attacking unit and runs after the save. Without a serial battle area the
        /// battle is cleared and the unit action ends. With a serial area, the battle is kept so
        /// the next fight can begin.
        /// </summary>
        private IEnumerator FinishEndingOfBattle()
        {
            Debug.Log("FinishEndingOfBattle");
            CurrentBattleState = BattleState.Null;
            CurrentTurnState = TurnState.Main;
            
            var isSerialBattleArea = true;
            if (CurrentBattle.SerialBattleArea == null)
            {
                isSerialBattleArea = false;
            }

            Action onSave = null;
            
            if (CurrentBattle.WonSide == WarFieldSide.Enemy)
            {
				// The unit is captured now because AttackingUnit reads CurrentBattle, which may be
				// set to null below before the queued action runs.
				IUnit _unit = AttackingUnit;
				onSave += () => 
				{
                	_unit.MoveBack();
				};
            }
            if (!isSerialBattleArea)
            {
                CurrentBattle = null;
            }
            // The true argument lets Save send the help reward when three battles have been won.
            // The returned wait object is not awaited here.
            Save(true);
            if (onSave != null)
            {
                onSave();
            }

            string guardKey = "NPCWarField.EndBattleCommand.WinThreeBattles";
            TouchGuardManager.UnguardAllIfNecessary(guardKey);

            if (!isSerialBattleArea && CanEndUnitAction())
            {
                StartCoroutine(ProcessEndingOfUnitAction());
            }

            // When a session exists and a battle is still pending, as with a kept serial battle,
            // the main unit action phase runs again and waits. That phase begins a battle if
            // opponents remain in the area.
            var session = new UserNPCWarFieldSessionModelBuilder().Build();
            if (session.HasSession && CanBeginBattle())
            {
                yield return StartCoroutine(ProcessMainOfUnitAction());
            }
            
            yield break;
        }

        /// <summary>
        /// Outside replay, the point amount must be MiniUseBP or FullUseBP and is stored in
        /// UseBattlePower. In replay the amount is ignored. The ExecuteBattle command is dispatched
        /// in both cases.
        /// </summary>
        public void ExecuteBattle(uint useBP)
        {
            Debug.Log("ExecuteBattle");
            if (IsReplayBattle)
            {
                Debug.Log("ReplayBattle");
            }
            else
            {
                Debug.Log("ExecuteBattle");
                if (useBP != MiniUseBP && useBP != FullUseBP)
                {
                    throw new Exception("invalid use battle point");
                }
                UseBattlePower = useBP;
            }
            
            CommandDispatcher.Dispatch(CommandType.ExecuteBattle, this);
        }
        
        public void RestartBattle()
        {
            StartCoroutine(ProcessMainOfBattle());
        }
        
        
        /// <summary>
        /// Marks the retirement as in progress. When the RetireBattle command completes,
        /// FinishRetireBattle clears the battle and moves the user deck's first unit back.
        /// </summary>
        public void RetireBattle()
        {
            Debug.Log("RetireBattle");
            isRetiring = true;
            CommandDispatcher.Dispatch(CommandType.RetireBattle, this, () =>
            {
                FinishRetireBattle();
            });
        }
        
        private void FinishRetireBattle()
        {
            CurrentBattle = null;
            CurrentBattleState = BattleState.Null;
            var player = GetPlayerBySide(WarFieldSide.User);
            var unit = player.Deck.Units[0];
            unit.MoveBack();
            isRetiring = false;
        }
        
        public void EnterIntoBattle(Action onFinish)
        {
            Debug.Log("EnterIntoBattle");
            CommandDispatcher.Dispatch(CommandType.EnterIntoBattle, this, () =>
            {
                if (onFinish != null) onFinish();
            });
        }
        
        public void InitializePlayerCharacterTypeEffects()
        {
            foreach (var player in Players)
            {
                player.UpdateCharacterTypeEffects();
            }
        }
        
        /// <summary>
        /// Realigns units only when not shut down and when a unit action is in Main with no battle
        /// state, no battle set and no moving unit. Before dispatching AlignUnits, it checks
        /// whether the event has closed.
        /// </summary>
        public void UpdateUnitAlignmentIndex()
        {
            Debug.Log("UpdateUnitAlignmentIndex");
            if (IsShutdown)
            {
                return;
            }
            
            if (CurrentUnitActionState != UnitActionState.Main || CurrentBattleState != BattleState.Null || CurrentBattle != null || CurrentMovingUnit != null)
            {
                return;
            }
            
            var playerTroops = players.Find(player =>
            {
                return false;
            });

            if (playerTroops == null)
            {
                bool isShutdown = ShutdownEventPlayIfClosed();
                NPCAreas.UpdateUnitAlignmentIndex();
                CommandDispatcher.Dispatch(CommandType.AlignUnits, this);
            }
        }
        
        /// <summary>
        /// For a scenario tied to an event whose schedule has closed, this removes the session
        /// entry from HeapManager if one exists, sets IsShutdown, opens the shutdown dialog and
        /// returns true. A scenario without an event entry returns false.
        /// </summary>
        public bool ShutdownEventPlayIfClosed()
        {
            
            var eventSchedule = GetCurrentEventSchedule();
            if (eventSchedule != null && eventSchedule.IsAfterClosed())
            {
                var session = new UserNPCWarFieldSessionModelBuilder().Build();
                if (session.HasSession)
                {
                    var sessions = (UserNPCWarFieldSessionData)HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString());
                    sessions.RemoveEntry(session.SessionData.ID.ToString());
                }
                IsShutdown = true;
                ShowShutdownDialog();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the scenario has no event master entry.
        /// </summary>
        private EventSchedule GetCurrentEventSchedule()
        {
            var eventMaster = TeldaRel.Transaction.Dao.GetInstance<EventNPCWarFieldMaster>();
            EventNPCWarFieldMasterEntry eventMasterEntry = eventMaster.FindByScenarioID(warFieldMaster.ScenarioID);
            if (eventMasterEntry == null) return null;
            
            return new EventScheduleBuilder().BuildByEventID(eventMasterEntry.EventID);
        }
        
        /// <summary>
        /// Touch input stays guarded under this key until the OK button handler releases it and
        /// switches to the city scene.
        /// </summary>
        private void ShowShutdownDialog()
        {
            TouchGuardManager.GuardTouchManager("ShutdownNPCWarField");
            var dialog = AlertDialog.OpenOk(
                GetComponentInChildren<global::UIRoot>().transform,
                Text.Get("npc_war_field.shutdown.title"),
                Text.Get("npc_war_field.shutdown.message"),
                HandleClickShutdownDialogOkButton
            );

            dialog.GrayMask = true;
        }

        private void HandleClickShutdownDialogOkButton()
        {
            TouchGuardManager.UnguardTouchManager("ShutdownNPCWarField");
            SceneSwitcher.SwitchScene(Scenes.City);
        }
        
        /// <summary>
        /// Returns false without dispatching anything when the unit action cannot end. Otherwise
        /// the unit action ending runs after the RestartUnitAction command completes.
        /// </summary>
        public bool RestartUnitAction()
        {
            Debug.Log("RestartUnitAction");
            if (CanEndUnitAction())
            {
                CommandDispatcher.Dispatch(CommandType.RestartUnitAction, this, () =>
                {
                    StartCoroutine(ProcessEndingOfUnitAction());
                });
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Requires a battle to be set. It clears the moving unit, stores the result on the battle,
        /// and after SaveBattleResult completes continues in FinishMainOfBattle.
        /// </summary>
        public void FinishBattle(BattleResult battleResult)
        {
            Debug.Log("FinishBattle");
            CurrentMovingUnit = null;
            CurrentBattle.SetBattleResult(battleResult);
            CommandDispatcher.Dispatch(CommandType.SaveBattleResult, this, () =>
            {
                StartCoroutine(FinishMainOfBattle());
            });
        }
        
        /// <summary>
        /// Setting a serial battle area keeps CurrentBattle alive through FinishEndingOfBattle.
        /// </summary>
        public void SetAreaInSerialBattle(IArea area)
        {
            CurrentBattle.SerialBattleArea = area;
            CommandDispatcher.Dispatch(CommandType.SerialBattleChoiceRaised, this);
        }

        /// <summary>
        /// The stored result is removed first so a resume does not replay it. The battle then
        /// begins again unless a retirement is in progress.
        /// </summary>
        public void RestartBattleAfterContinue()
        {
            HeapManager.Remove("NPCWarField.BattleResult");
            if (!isRetiring)
            { 
                StartCoroutine(ProcessBeginningOfBattle());
            }
        }
        
        /// <summary>
        /// Makes the user side the winner and finalizes. Because ProcessFinalizing saves, the
        /// session result becomes Win.
        /// </summary>
        public bool ForcedToWin()
        {
            Debug.Log("ForcedToWin");
            SetWinnerPlayer(GetPlayerBySide(WarFieldSide.User));
            StartCoroutine(ProcessFinalizing());
            return true;
        }
        
        /// <summary>
        /// An area ID of 0 means the side has no objective, and null is returned. An ID that is
        /// missing from the area map logs a warning and also returns null.
        /// </summary>
        public IArea GetObjectiveAreaBySide(uint side)
        {
            uint areaID = warFieldMaster.GetObjectiveAreaIDBySide(side);
           
            if (areaID == 0)
            {
                return null;
            }
            
            if (!NPCAreas.AreaMap.ContainsKey(areaID))
            {
                Debug.LogWarning(string.Format("Area:{0} not exits", areaID));
                return null;
            }
            return NPCAreas.AreaMap[areaID];
        }
        
        /// <summary>
        /// A saved area ID greater than 0 overrides the master placement for every unit. Otherwise,
        /// when the master allows one user unit, unit 2 without its own placement (no record, or
        /// AreaID 0) falls back to unit 1's record. For example, with UserUnitMax 1 and unit 2 at
        /// AreaID 0, unit 1's area is returned.
        /// </summary>
        public IArea GetInitialAreaOfUserUnit(IUnit unit)
        {
            byte unitID = unit.UnitID;
            
            if (warFieldMaster.UserUnitMax == 1 && unit.UnitID == 2)
            {
                WarFieldMasterEntry.Unit subCaptain = warFieldMaster.GetUnit(unit.UnitID);
                if (subCaptain == null || subCaptain.AreaID == 0)
                {
                    unitID = 1;
                }
            }
            
            if (userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID > 0)
            {
                return NPCAreas.AreaMap[userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID];
            }
            else
            {
                WarFieldMasterEntry.Unit unitRecord = warFieldMaster.GetUnit(unitID);
                if (unitRecord == null)
                {
                    return null;
                }
                
                if (!NPCAreas.AreaMap.ContainsKey(unitRecord.AreaID))
                {
                    Debug.LogWarning(string.Format("Area:{0} not exits", unitRecord.AreaID));
                    return null;
                }
                return NPCAreas.AreaMap[unitRecord.AreaID];
            }
        }

        public IPlayer GetPlayerBySide(uint side)
        {
            return playerBySide[side];
        }
        
        public List<IPlayer> GetOpponentPlayersBySide(uint side)
        {
            return new List<IPlayer>(opponentPlayersBySide[side]);
        }
        
        /// <summary>
        /// The current player is always the side 1 player.
        /// </summary>
        public IPlayer GetCurrentPlayer()
        {
            return playerBySide[1u];
        }

        /// <summary>
        /// Starts from the saved area, or otherwise StartArea, and returns 0 when neither exists.
        /// The ForEach overwrites the result each time, so the last enemy-owned connected area
        /// wins. For example, connections A(Enemy), B(User), C(Enemy) give C's ID, and no
        /// enemy-owned connection gives 0.
        /// </summary>
        public uint GetNextAreaID()
        {
            IArea currentArea = null;
            if (userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID > 0)
            {
                currentArea = NPCAreas.GetAreaByID(userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID);
            }

            if (currentArea == null && StartArea != null)
            {
                currentArea = StartArea;
            }

            if (currentArea == null)
            {
                return 0;
            }

            uint nextAreaID = 0;
            currentArea.ConnectedAreas.ForEach(connectedArea =>
            {
                if (connectedArea.CurrentOwnerSide == WarFieldSide.Enemy)
                {
                    nextAreaID = connectedArea.ID;
                }
            });

            return nextAreaID;
        }
        
        /// <summary>
        /// Looks up the war field and its event entry from master data held in HeapManager. It
        /// throws when the scenario has no event entry, and otherwise returns the event's ClosedAt
        /// time.
        /// </summary>
        private long GetExpiredAt()
        {
            var warFields = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
            var warFieldMaster = (WarFieldMasterEntry)warFields.GetEntry(ID.ToString());
            var eventNPCWarFields = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
            EventNPCWarFieldMasterEntry eventNPCWarField = eventNPCWarFields.FindByScenarioID(warFieldMaster.ScenarioID);
            if ( eventNPCWarField == null)
            {
                throw new Exception(string.Format("No MasterData found."));
            }
            
            var eventSchedule = new EventScheduleBuilder().BuildByEventID(eventNPCWarField.EventID);
            return eventSchedule.ClosedAt;
        }

        /// <summary>
        /// If either unit is null the battle is cleared. Otherwise a new battle is created between
        /// the two units.
        /// </summary>
        public void SetUnitsInBattle(IUnit attackingUnit, IUnit defendingUnit)
        {
            Debug.Log("SetUnitsInBattle");
            if (attackingUnit == null || defendingUnit == null)
            {
                CurrentBattle = null;
            }
            else
            {
                CurrentBattle = new Battle.Battle();
                CurrentBattle.Initialzie(attackingUnit, defendingUnit);
            }
        }

        public void SetEnemyUnitIdMap(Dictionary<int, uint> enemyUnitIdMap)
        {
            EnemyUnitIdMap = enemyUnitIdMap;
        }

        public void SetWinnerPlayer(IPlayer player)
        {
            WinnerPlayer = player;
        }
        
        public void SetCurrentBattleDeck(UserDeckModel userDeckModel)
        {
            CurrentBattleDeck = userDeckModel;
        }
        
        /// <summary>
        /// Rebuilds the attacking unit's characters from the current battle deck. It takes deck
        /// character entries that match the deck ID and the NPC battle unit ID and have a non-zero
        /// character ID, then builds them against all user characters through the factory.
        /// CurrentBattleDeck must be set and the attacking unit must be a User.
        /// </summary>
        public void UpdateAttackingUnit()
        {
            if (AttackingUnit == null)
            {
                throw new Exception("AttackingUnit is null");
            }

            var user = AttackingUnit as User;
            var deckID = CurrentBattleDeck.DeckID;
            var userDeckCharacters = (UserDeckCharacterData)HeapManager.Get(typeof(UserDeckCharacterData).ToString());
            var userDeckCharacterMaster =
                userDeckCharacters.GetAllMatchedEntry<UserDeckCharacterDataEntry>(each =>
                    each.DeckID.Equals(deckID) && each.UnitID == NPCBattlePlayerController.NPCBattleUnitID && each.UserCharacterID != 0
                    );
            
            var userCharacters = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
            var userCharacterMaster = userCharacters.Entries<UserCharacterDataEntry>();

            var factory = new CharacterFactory();
            ICharacter[] characters = factory.CreateUsers(userDeckCharacterMaster, userCharacterMaster).ToArray();
            user.UpdateUnit(new List<ICharacter>(characters));
        }
        
        public void SetSelectedHelper(FriendCharacterModel characterModel)
        {
            SelectedHelper = characterModel;
        }
        
        /// <summary>
        /// Movement runs as a chain: UnitMovingStarted, then every player's MovingUnitStopped
        /// routine, then UnitMovingStopped, and finally FinishMovingUnitStopped.
        /// </summary>
        public void SetMovingUnit(IUnit unit)
        {
            Debug.Log("SetMovingUnit");
            CurrentMovingUnit = unit;
            CommandDispatcher.Dispatch(CommandType.UnitMovingStarted, this, () =>
            {
                StartCoroutine(MovingUnitStopped());
            });
        }

        private IEnumerator MovingUnitStopped()
        {
            Debug.Log("MovingUnitStopped");
            foreach (var player in players)
            {
                IEnumerator playerRoutine = player.MovingUnitStopped();
                while (playerRoutine.MoveNext()) yield return null;
            }
            
            CommandDispatcher.Dispatch(CommandType.UnitMovingStopped, this, () =>
            {
                StartCoroutine(FinishMovingUnitStopped());
            });
            yield break;
        }
        
        /// <summary>
        /// The moving unit is cleared before saving and before the checks, because both
        /// CanEndUnitAction and CanBeginBattle require that no unit is moving.
        /// </summary>
        private IEnumerator FinishMovingUnitStopped()
        {
            Debug.Log("FinishMovingUnitStopped");
            CurrentMovingUnit = null;
            Save();
            if (CanEndUnitAction())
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
        
        /// <summary>
        /// Must follow Initialize because it uses the players, NPCAreas and the side lookup. States
        /// are parsed from the string form of the stored ints. Each player loads the entry under
        /// its side key, and a save with more player keys than players throws once the matching
        /// entries are loaded.
        /// </summary>
        public void LoadSaveData(UserNPCWarFieldSessionDataEntry session)
        {
            var entry = session.SaveData;
            CreatedAt = session.CreatedAt;
            CurrentState = (WarField.State)int.Parse((entry["CurrentState"].ToString()));
            CurrentTurnState = (WarField.TurnState)int.Parse((entry["CurrentTurnState"].ToString()));
            CurrentUnitActionState = (WarField.UnitActionState)int.Parse((entry["CurrentUnitActionState"].ToString()));
            CurrentBattleState = (WarField.BattleState)int.Parse((entry["CurrentBattleState"].ToString()));

            {
                var playerDict = entry["PlayerMap"] as Dictionary<string, object>;

                players.ForEach(player =>
                {
                    var key = player.Side.ToString();
                    if (playerDict.ContainsKey(key))
                    {
                        player.LoadSaveData(playerDict[key] as Dictionary<string, object>);
                    }
                });

                if (players.Count < playerDict.Keys.Count)
                {
                    throw new Exception(string.Format("Invalid session. Inconsistent Player count."));
                }
            }
            
            var areaMap = entry["AreaMap"] as Dictionary<string, object>;
            NPCAreas.LoadSaveData(areaMap);

            var deckMap = new Dictionary<uint, Dictionary<byte, IUnit>>();
            foreach (var pair in playerBySide)
            {
                var unitByUnitID = new Dictionary<byte, IUnit>();
                pair.Value.Deck.Units.ForEach(unit =>
                {
                    unitByUnitID.Add(unit.UnitID, unit);    
                });
                deckMap.Add(pair.Key, unitByUnitID);
            }

            // A missing CurrentBattle key means no battle was in progress, matching ToSaveData,
            // which omits the key when there is no battle.
            if (entry.ContainsKey("CurrentBattle"))
            {
                CurrentBattle = new Battle.Battle();
                CurrentBattle.LoadSaveData(entry["CurrentBattle"] as Dictionary<string, object>, this);
            }
            else
            {
                CurrentBattle = null;
            }

            if (entry.ContainsKey("CutScenes"))
            {
                var cutSceneIDs = entry["CutScenes"] as List<object>;
                NPCCutScenes.LoadSaveData(cutSceneIDs);
            }

            // The stored winner side must exist in the side lookup, or the indexer throws.
            if (entry.ContainsKey("WinnerPlayerSide"))
            {
                WinnerPlayer = playerBySide[uint.Parse(entry["WinnerPlayerSide"].ToString())];
            }
            else
            {
                WinnerPlayer = null;
            }

            if (entry.ContainsKey("CharacterTalk"))
            {
                var characterTalk = GetComponent<CharacterTalk>();
                if (characterTalk != null)
                {
                    characterTalk.LoadSaveData(entry["CharacterTalk"] as Dictionary<string, object>);
                }
            }            
        }

        /// <summary>
        /// Produces the dictionary that LoadSaveData reads back. CurrentBattle, WinnerPlayerSide
        /// and CharacterTalk are written only when present, and LoadSaveData treats a missing key
        /// as absent.
        /// </summary>
        public Dictionary<string, object> ToSaveData()
        {
            var entry = new Dictionary<string, object>();
            entry.Add("CurrentState", (int)CurrentState);
            entry.Add("CurrentTurnState", (int)CurrentTurnState);
            entry.Add("CurrentUnitActionState", (int)CurrentUnitActionState);
            entry.Add("CurrentBattleState", (int)CurrentBattleState);
            
            var playerDict = new Dictionary<string, object>();
            players.ForEach(player =>
            {
                playerDict.Add(player.Side.ToString(), player.ToSaveData());
            });
            entry.Add("PlayerMap", playerDict);
            entry.Add("AreaMap", NPCAreas.ToSaveData());
            
            if (CurrentBattle != null)
            {
                entry.Add("CurrentBattle", CurrentBattle.ToSaveData());
            }

            // Cut scenes are always written, so a session saved here always carries the CutScenes
            // key.
            entry["CutScenes"] = NPCCutScenes.ToSaveData();
            entry.Add("ID", ID);

            if (WinnerPlayer != null)
            {
                entry.Add("WinnerPlayerSide", WinnerPlayer.Side);
            }

            var characterTalk = GetComponent<CharacterTalk>();
            if (characterTalk != null)
            {
                entry.Add("CharacterTalk", characterTalk.ToSaveData());
            }
            
            return entry;
        }
        
        /// <summary>
        /// Saves without the three-battle help reward path.
        /// </summary>
        public IWaitObject Save()
        {
            return Save(false);
        }
        
        /// <summary>
        /// Throws when the current state could not be resumed. The first save creates a session
        /// entry with Continue and Unconsumed status, the user's current deck, the same created and
        /// updated time, and an expiry taken from the event's close time. Later saves refresh
        /// UpdatedAt and fill ExpiredAt only if it is still 0. The Result field follows
        /// WinnerPlayer.
        /// </summary>
        private IWaitObject Save(bool sendHelpRewardIfWonThreeBattles)
        {
            Debug.Log("Save");
            if (!CanResume())
            {
                throw new Exception("cannot save current status");
            }
            var sessions = (UserNPCWarFieldSessionData)HeapManager.Get(typeof(UserNPCWarFieldSessionData).ToString());
            var session = sessions != null ? sessions.Entries<UserNPCWarFieldSessionDataEntry>() : null;
            UserNPCWarFieldSessionDataEntry sessionEntry;
            if (session == null || session.Count == 0)
            {
                sessionEntry = new UserNPCWarFieldSessionDataEntry();
                sessionEntry.WarFieldID = ID;
                sessionEntry.FinishStatus = UserNPCWarFieldSessionDataEntry.FinishStatusType.Continue;
                sessionEntry.BattleStatus = UserNPCWarFieldSessionDataEntry.BattleStatusType.Unconsumed;
                sessionEntry.BattleDeckID = userModel.CurrentDeckID;
                sessionEntry.CreatedAt = DateUtil.UnixTime();
                sessionEntry.UpdatedAt = sessionEntry.CreatedAt;
                sessionEntry.ExpiredAt = GetExpiredAt();
                
                sessions.InsertEntry(sessionEntry);
            }
            else
            {
                // Only the first stored session entry is updated.
                sessionEntry = session[0];
                sessionEntry.UpdatedAt = DateUtil.UnixTime();
                if (sessionEntry.ExpiredAt == 0)
                {
                    sessionEntry.ExpiredAt = GetExpiredAt();
                }
            }
            
            CreatedAt = sessionEntry.CreatedAt;

            if (WinnerPlayer == null)
            {
                sessionEntry.Result = UserNPCWarFieldSessionDataEntry.ResultType.Playing;
            }
            else if (WinnerPlayer.Side == WarFieldSide.User)
            {
                sessionEntry.Result = UserNPCWarFieldSessionDataEntry.ResultType.Win;
            }
            else
            {
                sessionEntry.Result = UserNPCWarFieldSessionDataEntry.ResultType.Lose;
            }
            
            sessionEntry.SaveData = ToSaveData();
            Debug.Log(string.Format("Save WarField\n{0}", sessionEntry.ToString()));

            // When asked and three battles have been won, the help reward sender returns the wait
            // object. Otherwise it comes from writing dirty data through HeapManager.
            if (sendHelpRewardIfWonThreeBattles && NPCHelpRewardSender.CheckIfWonThreeBattles())
            {
                return NPCHelpRewardSender.Send(sessionEntry);
            }
            else
            {
                return HeapManager.UpdateDirtyDao();
            }
        }

        /// <summary>
        /// Clears the battle and its state without dispatching any command.
        /// </summary>
        public void ClearBattle()
        {
            CurrentBattleState = BattleState.Null;
            CurrentBattle = null;
        }
    }
}
