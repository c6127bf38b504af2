/*
 * The war field as a whole. It holds identity, difficulty and weather, camera and stage layout,
 * round counters, players, areas and a path finder, plus the moving unit and the current battle.
 * Update and Run drive it, and a command dispatcher is set up and torn down by explicit calls.
 * Save data comes in from a session entry and goes out as a dictionary or through Save. The other
 * members look up areas and players by ID or side and advance battles and rounds.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.GameComponent.WarField.Model.Battle;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.Model.Battle;
using Landetix.Model.CutScene;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;
using Object = System.Object;
using Math = System.Math;

namespace Landetix.GameComponent.WarField.Model
{
    public interface IWarField
    {
        CommandDispatcher CommandDispatcher { get; }
        uint ID { get; }
        string Title { get; }
        IWarFieldScenario Scenario { get; }
        uint Difficulty { get; }
        byte Weather { get; }
        bool IsAlreadyCleared { get; }
        uint TerrainID { get; }
        float TerrainScale { get; }
        Vector3 CameraPosition { get; }
        Vector3 CameraRotation { get; }
        float FieldOfView { get; }
        Vector2 StagePosition { get; }
        Vector2 StageSize { get; }
        /// <summary>
        /// CurrentRound and RemainingRound are separate counters; ExtendRound takes the number of
        /// rounds to add.
        /// </summary>
        uint CurrentRound { get; }
        uint RemainingRound { get; }
        List<IPlayer> Players { get; }
        List<IArea> Areas { get; }
        AreaPathFinder AreaPathFinder { get; }
        IPlayer WinnerPlayer { get; }
        /// <summary>
        /// The moving unit and its moving-back flag are set together through SetMovingUnit.
        /// </summary>
        IUnit CurrentMovingUnit { get; }
        bool IsCurrentMovingUnitMovingBack { get; }
        Battle.Battle CurrentBattle { get; }
        /// <summary>
        /// The attacking and defending units are set together through SetUnitsInBattle.
        /// </summary>
        IUnit AttackingUnit { get; }
        IUnit DefendingUnit { get; }
        /// <summary>
        /// These flags tell the caller which stage the field is in: before the first round, main of
        /// a unit action, main of a battle, or ending of a battle.
        /// </summary>
        bool IsBeforeFirstRound { get; }
        bool IsMainOfUnitAction { get; }
        bool IsMainOfBattle { get; }
        bool IsEndingOfBattle { get; }
        bool IsExpired { get; }
        bool IsRetired { get; }
        long CreatedAt { get; }


        GameObject GetGameObject();
        /// <summary>
        /// Receives the chain data, while the PostInitialize methods of IPlayer and IUnit receive
        /// this field itself.
        /// </summary>
        void PostInitialize(WarFieldChainData chainData);
        void InitializeCommandDispatcher();
        void FinalizeCommandDispatcher();
        void Update();
        void Run();
        void InitializePlayerCharacterTypeEffects();
        void UpdateUnitAlignmentIndex();
        /// <summary>
        /// Side-based lookups cover the objective area, home area, player, opponents and initial
        /// action count.
        /// </summary>
        IArea GetObjectiveAreaBySide(uint side);
        uint GetInitialActionCountPerTurn(uint side);
        IArea GetInitialAreaOfUserUnit(IUnit unit);
        IArea GetAreaByID(uint id);
        IArea GetHomeAreaBySide(uint side);
        IPlayer GetPlayerBySide(uint side);
        List<IPlayer> GetOpponentPlayersBySide(uint side);
        IPlayer GetCurrentPlayer();
        List<IPlayer> GetPlayersReady();
        void SetMovingUnit(IUnit unit, bool isMovingBack);
        bool ChangeCurrentUnit();
        bool RestartUnitAction();
        void SetUnitsInBattle(IUnit attackingUnit, IUnit defendingUnit);
        /// <summary>
        /// Takes the BattleResult of the battle between the units set by SetUnitsInBattle.
        /// </summary>
        void FinishBattle(BattleResult battleResult);
        /// <summary>
        /// Serial battle is answered with a bool and its area is set separately;
        /// RestartBattleAfterContinue resumes a battle.
        /// </summary>
        void SelectSerialBattleChoice(bool selectBattle);
        void SetAreaInSerialBattle(IArea area);
        void RestartBattleAfterContinue();
        void SetWinnerPlayer(IPlayer player);
        void ExtendRound(uint extend);
        bool ValidateTime();
        /// <summary>
        /// isExpired defaults to false; IRetireChainHandler.Execute takes a flag of the same name.
        /// </summary>
        bool Retire(bool isExpired = false);
        void DropLoot(ICharacter character, ILootModel loot);
        /// <summary>
        /// Cut scenes are found by event type, with an optional predicate over event master
        /// entries.
        /// </summary>
        List<ICutScene> GetCutScenes(WarFieldEventType eventType, Func<WarFieldEventMasterEntry, bool> filter = null);


        /// <summary>
        /// Logging and status text for the field, its areas and its units.
        /// </summary>
        void LogStatus();
        string ToStatusString();
        void LogAreaStatus();
        void LogUnitStatus();

        /// <summary>
        /// Loads from a session entry but saves to a dictionary, so input and output differ in
        /// type; Save returns an IWaitObject for callers to wait on.
        /// </summary>
        void LoadSaveData(UserWarFieldSessionDataEntry session);
        Dictionary<string, object> ToSaveData();
        IWaitObject Save();

        /// <summary>
        /// Debug text that can be read, appended to and cleared.
        /// </summary>
        string DebugString { get; }
        void AppendDebugString(string str);
        void ClearDebugString();
    }
}
