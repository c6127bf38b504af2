/*
 * An active skill effect. It has its owning player and skill, the units it affects, and optional
 * coroutines to run before and after Invoke. Targeting is by unit or by area, each with a Requires
 * check, a list of choices and a select call. Area choices map each area to the units on it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    public interface ISkillEffect
    {
        uint ID { get; }
        IPlayer Player { get; }
        ISkill Skill { get; }
        bool IsCompleted { get; }
        List<IUnit> EffectedUnits { get; }
        IEnumerator OnBeginInvoke { get; set; } // Nullable
        IEnumerator OnEndInvoke { get; set; } // Nullable

        IEnumerator Invoke();

        IEnumerator ProcessEndingOfRound(IUnit unit);
        IEnumerator ProcessBeginningOfTurn(IUnit unit);
        IEnumerator ProcessEndingOfTurn(IUnit unit);

        bool CanInvoke();

        bool RequiresTargetUnit();
        List<IUnit> GetSelectableTargetUnit();
        bool SelectTargetUnit(IUnit unit);

        bool RequiresTargetArea();
        Dictionary<IArea, List<IUnit>> GetSelectableTargetArea();
        bool SelectTargetArea(IArea area);

        bool ChangeSkillEffect(IUnit originUnit, IUnit targetUnit);

        void LoadSaveData(Dictionary<string, object> saveData);
        Dictionary<string, object> ToSaveData();
    }
}
