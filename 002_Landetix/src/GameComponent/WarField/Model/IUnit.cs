/*
 * A unit on the war field. It holds a list of characters with one main character, its side, its
 * current and last areas, move counts and a move tactic, abnormal state attacks, and active and
 * expired skill effects. Like IPlayer it offers phase coroutines and save data. It adds movement,
 * respawn, life recovery, area effects and occupation.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.Unit.MoveTactic;
using Landetix.Model.Character.Trait;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model
{
    public interface IUnit
    {
        List<ICharacter> Characters { get; }
        bool IsRare { get; }
        bool IsMainUnit { get; }
        ICharacter MainCharacter { get; }

        string Name { get; }
        byte UnitID { get; }
        uint Side { get; }
        IArea CurrentArea { get; }
        IArea LastArea { get; }
        /// <summary>
        /// MoveCount is read next to MaxMoveCount; AddMaxMoveCount and ChangeMaxMoveCount both take
        /// a uint and work on the limit.
        /// </summary>
        uint MoveCount { get; }
        uint MaxMoveCount { get; }
        List<AbnormalStateID> AbnormalStateAttacks { get; }
        IMoveTactic MoveTactic { get; }
        List<ISkillEffect> SkillEffects { get; }
        List<ISkillEffect> ExpiredSkillEffects { get; }

        GameObject GetGameObject();
        void PostInitialize(IWarField warField, IPlayer player, IDeck deck, WarFieldChainData chainData);

        IEnumerator ProcessEndingOfRound();
        IEnumerator ProcessBeginningOfTurn();
        IEnumerator ProcessEndingOfTurn();
        IEnumerator ProcessMainOfUnitAction();
        IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit);
        IEnumerator MovingUnitStopped(bool isCurrentMovingUnitMovingBack);
        void AddMaxMoveCount(uint count);
        void ChangeMaxMoveCount(uint count);
        void ChangeMoveTactic(IMoveTactic moveTactic);
        uint TotalMaxLife();
        uint TotalRemainingLife();
        /// <summary>
        /// A separate reading from TotalRemainingLife; IWarFieldScore.WinBattle likewise takes a
        /// last life for each unit.
        /// </summary>
        uint LastTotalRemainingLife();
        bool IsAlive();
        bool IsAnyKilled();
        /// <summary>
        /// Takes a float rate and returns a uint; RecoverLifeRoutine takes the same kind of rate
        /// but is stepped as a coroutine.
        /// </summary>
        uint RecoverLife(float rate);
        IEnumerator RecoverLifeRoutine(float lifeRecoveryRate);
        /// <summary>
        /// The flag says whether the move count should also be reset.
        /// </summary>
        IEnumerator RecoverEmptyLife(bool resetMoveCount);
        List<IArea> GetCurrentSelectableAreas();
        bool CanMove();
        /// <summary>
        /// MoveTo and MoveBack return a bool, so the caller learns whether the move took place;
        /// MoveBack takes no target area.
        /// </summary>
        bool MoveTo(IArea area);
        bool MoveBack();
        /// <summary>
        /// Respawn has two steps: list the target areas, then select one of them.
        /// </summary>
        List<IArea> GetRespawnTargetAreas();
        void SelectRespawnArea(IArea area);
        void AddSkillEffect(ISkillEffect skillEffect);
        IEnumerator ApplyAreaEffect();
        /// <summary>
        /// Receives the defeated unit and whether the unit is arriving rather than already present.
        /// </summary>
        IEnumerator OccupyCurrentArea(IUnit defeatedUnit, bool isArriving);
        /// <summary>
        /// Adds a helper character for a byte slot ID and returns that character.
        /// </summary>
        ICharacter AddHelperCharacter(byte slotID);
        void UpdateCharacterTypeEffects(bool isCheckAlive);
        string ToStatusString();

        void LoadSaveData(Dictionary<string, object> saveData);
        Dictionary<string, object> ToSaveData();
    }
}
