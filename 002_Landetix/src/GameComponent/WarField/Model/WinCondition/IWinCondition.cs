/*
 * A win condition that may have a primary condition and can describe itself from both sides.
 * IsSatisfied gives the state, and the round and unit-action hooks each return a bool.
 * ContainsTypeCombination is checked against a set of types.
 */
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    public interface IWinCondition
    {
        IWinCondition PrimaryCondition { get; }
        string Description { get; }
        List<List<string>> Descriptions { get; }
        string DescriptionAsDefeatConditionOfOpponents { get; }
        List<List<string>> DescriptionsAsDefeatConditionOfOpponents { get; }
        bool IsSatisfied { get; }
        bool ContainsTypeCombination(HashSet<Type> typeSet);
        bool ProcessEndingOfRound();
        bool FinishEndingOfRound();
        bool ProcessEndingOfUnitAction();
    }
}
