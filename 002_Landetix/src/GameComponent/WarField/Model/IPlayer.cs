/*
 * Contract for one side in a war field. It covers the side's deck and skills, per-turn action
 * counts, win conditions, loot and field events, plus save and load. The phase coroutines follow
 * the round, turn, unit action and battle phases named in CommandType. PostInitialize receives the
 * war field and chain data after the player exists. Skill use is spread over CanSelectSkill,
 * PrepareSkill (with a callback for a failed selection), SelectSkill, InvokeSkill and CancelSkill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model
{
    public interface IPlayer
    {
        /// <summary>
        /// Side is the uint key that IWarField.GetPlayerBySide and GetOpponentPlayersBySide look
        /// players up by.
        /// </summary>
        uint Side { get; }
        IPlayer MasterPlayer { get; }
        List<ISkill> Skills { get; }
        IDeck Deck { get; }
        /// <summary>
        /// The per-turn action budget. CurrentActionCount and RemainingActionCount report its use,
        /// and AddActionCountPerTurn and ChangeActionCountPerTurn each take a uint count.
        /// </summary>
        uint ActionCountPerTurn { get; }
        uint CurrentActionCount { get; }
        IWinCondition WinCondition { get; }
        IWinCondition PrimaryWinCondition { get; }
        /// <summary>
        /// These are nested string lists, the same shape as IWinCondition.Descriptions and
        /// DescriptionsAsDefeatConditionOfOpponents.
        /// </summary>
        List<List<string>> WinConditionDescriptions { get; }
        List<List<string>> WinConditionDescriptionsAsDefeatConditionOfOpponents { get; }
        IUnit SpawningReinforcementUnit { get; }
        IUnit DisappearedUnit { get; }
        WarFieldEventMasterEntry HandlingWarFieldEventMaster { get; }
        ISkillEffect CurrentSkillEffect { get; }
        bool IsAuto { get; }
        /// <summary>
        /// The only settable property in this contract.
        /// </summary>
        bool SkipBattleEnabled { get; set; }

        GameObject GetGameObject();
        void PostInitialize(IWarField warField, WarFieldChainData chainData);

        /// <summary>
        /// Each phase step returns an IEnumerator so a caller can step it as a coroutine. Round and
        /// unit action endings each have a Process step and a separate Finish step.
        /// </summary>
        IEnumerator ProcessBeginningOfRound();
        IEnumerator ProcessEndingOfRound();
        IEnumerator FinishEndingOfRound();
        IEnumerator ProcessBeginningOfTurn();
        IEnumerator ProcessEndingOfTurn();
        IEnumerator ProcessBeginningOfUnitAction();
        IEnumerator ProcessMainOfUnitAction();
        IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);
        IEnumerator FinishEndingOfUnitAction();
        IEnumerator ProcessEndingOfBattle();
        IEnumerator MovingUnitStopped(bool isCurrentMovingUnitMovingBack);
        IEnumerator SpawnReinforcementsOnOccupyArea(IArea area);
        /// <summary>
        /// Reinforcements can come from three sources: an occupied area, a changed enemy unit
        /// together with its event master, or a special area being turned off.
        /// </summary>
        IEnumerator SpawnReinforcementsOnChangeUnit(IUnit originEnemyUnit, IUnit changedEnemyUnit, WarFieldEventMasterEntry eventMaster);
        IEnumerator SpawnReinforcementsOnTurnOffSpecialArea(WarFieldEventMasterEntry eventMaster);
        uint RemainingActionCount();
        void AddActionCountPerTurn(uint count);
        void ChangeActionCountPerTurn(uint count);
        /// <summary>
        /// Loot is queried by a uint loot type, either as a count or as the list of loot models.
        /// </summary>
        uint GetDroppedLootCount(uint lootType);
        List<ILootModel> GetDroppedLoots(uint lootType);
        IUnit SelectFirstOrderOpponentUnit(IArea area);
        bool CanSelectSkill(ISkill skill);
        /// <summary>
        /// Returns the prepared effect and receives a callback for the case where selection fails.
        /// </summary>
        ISkillEffect PrepareSkill(ISkill skill, Action<ISkillEffect> onSelectFailed);
        bool SelectSkill(ISkillEffect skillEffect);
        bool CancelSkill();
        bool InvokeSkill();
        void RemoveActiveSkillEffect(ISkillEffect skillEffect);
        ISkillEffect GetActiveSkillEffectByID(uint skillEffectID);
        bool StartAuto();
        bool StopAuto();
        void UpdateCharacterTypeEffects(bool isCheckAlive);
        void RecoverEmptyLife(IUnit unit);
        void ExtendRound();
        void DropLoot(ILootModel loot);

        /// <summary>
        /// Field events can be found by event type, by trigger group, or by trigger group plus
        /// trigger side.
        /// </summary>
        List<WarFieldEventMasterEntry> GetWarFieldEvents(WarFieldEventType warFieldEventType);
        List<WarFieldEventMasterEntry> GetWarFieldEventsByTriggerGroup(uint triggerGroup);
        WarFieldEventMasterEntry GetWarFieldEventByTriggerGroupAndTriggerSide(uint triggerGroup, uint triggerSide);
        /// <summary>
        /// Process counts are kept per event master ID, so each event's count can be read and
        /// incremented on its own.
        /// </summary>
        uint GetWarFieldEventProcessCount(uint warFieldEventMasterID);
        void IncrementWarFieldEventProcessCount(uint warFieldEventMasterID);

        /// <summary>
        /// Loading takes, and saving returns, the same string-keyed dictionary shape.
        /// </summary>
        void LoadSaveData(Dictionary<string, object> saveData);
        Dictionary<string, object> ToSaveData();
    }
}
