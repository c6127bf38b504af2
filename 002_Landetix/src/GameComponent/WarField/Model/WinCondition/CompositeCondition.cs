/*
 * Combines several win conditions as an OR of AND groups: the outer list holds alternatives, and
 * each inner list holds conditions that must all be satisfied together. The round and unit-action
 * hooks pass the event to every condition of each group in order and stop at the first group whose
 * conditions are all satisfied. When that happens the composite marks itself satisfied, and the
 * hooks report true only that one time. Descriptions and the type check follow the same nested
 * shape.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.WinCondition
{
    public class CompositeCondition : WinConditionBase
    {
        /// <summary>
        /// Group order matters, because it sets both the evaluation order and which condition
        /// PrimaryCondition returns.
        /// </summary>
        private List<List<IWinCondition>> winConditions;

        public CompositeCondition(IPlayer player, IWarField warField, List<List<IWinCondition>> winConditions)
            : base(player, warField)
        {
            this.winConditions = winConditions;
        }

        public override IWinCondition PrimaryCondition
        {
            get
            {
                // Indexing throws ArgumentOutOfRangeException when the outer list or the first
                // group is empty.
                return this.winConditions[0][0];
            }
        }

        public override List<List<string>> Descriptions
        {
            get
            {
                // One inner string list per AND group, in the same order as the conditions, so
                // callers can render the OR/AND structure.
                List<List<string>> descriptions = new List<List<string>>();

                this.winConditions.ForEach(delegate(List<IWinCondition> andConditions)
                {
                    List<string> andDescriptions = new List<string>();

                    andConditions.ForEach(delegate(IWinCondition condition)
                    {
                        andDescriptions.Add(condition.Description);
                    });

                    descriptions.Add(andDescriptions);
                });

                return descriptions;
            }
        }

        public override List<List<string>> DescriptionsAsDefeatConditionOfOpponents
        {
            get
            {
                // Same shape as Descriptions, but built from each condition's wording for when it
                // is read as the opponents' defeat condition.
                List<List<string>> descriptions = new List<List<string>>();

                this.winConditions.ForEach(delegate(List<IWinCondition> andConditions)
                {
                    List<string> andDescriptions = new List<string>();

                    andConditions.ForEach(delegate(IWinCondition condition)
                    {
                        andDescriptions.Add(condition.DescriptionAsDefeatConditionOfOpponents);
                    });

                    descriptions.Add(andDescriptions);
                });

                return descriptions;
            }
        }

        /// <summary>
        /// Returns true when some AND group is made of exactly the types in typeSet: the group size
        /// must equal the set size, every type must be in the set, and no type may repeat. Example:
        /// the set {A, B} matches the group [B, A] but not [A, A] or [A, B, C]. Types are compared
        /// exactly, so a subclass does not match its base type.
        /// </summary>
        public override bool ContainsTypeCombination(HashSet<Type> typeSet)
        {
            foreach (List<IWinCondition> winConditions in this.winConditions)
            {
                if (typeSet.Count != winConditions.Count)
                {
                    continue;
                }

                bool isMatched = true;
                HashSet<Type> addedTypeSet = new HashSet<Type>();
                foreach (IWinCondition condition in winConditions)
                {
                    Type type = condition.GetType();

                    if ((!typeSet.Contains(type)) || addedTypeSet.Contains(type))
                    {
                        isMatched = false;
                        break;
                    }

                    addedTypeSet.Add(type);
                }

                if (isMatched)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool ProcessEndingOfRound()
        {
            // Once the composite is satisfied these hooks return false and no longer forward
            // events, so true comes only from the call that first completes a group.
            if (this.IsSatisfied)
            {
                return false;
            }

            bool isSatisfyingAtLeastOnce = this.IsSatisfyAction(delegate(IWinCondition condition)
            {
                condition.ProcessEndingOfRound();
            });

            if (isSatisfyingAtLeastOnce)
            {
                this.IsSatisfied = true;
                return true;
            }
            
            return false;
        }

        public override bool FinishEndingOfRound()
        {
            if (this.IsSatisfied)
            {
                return false;
            }

            bool isSatisfyingAtLeastOnce = this.IsSatisfyAction(delegate(IWinCondition condition)
            {
                condition.FinishEndingOfRound();
            });

            if (isSatisfyingAtLeastOnce)
            {
                this.IsSatisfied = true;
                return true;
            }
            
            return false;
        }

        public override bool ProcessEndingOfUnitAction()
        {
            if (this.IsSatisfied)
            {
                return false;
            }

            bool isSatisfyingAtLeastOnce = this.IsSatisfyAction(delegate(IWinCondition condition)
            {
                condition.ProcessEndingOfUnitAction();
            });

            if (isSatisfyingAtLeastOnce)
            {
                this.IsSatisfied = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The action runs on every condition of a group even after one of them fails, because
        /// ForEach does not stop early. The loop stops after the first fully satisfied group, so
        /// later groups do not receive that event. An empty group counts as satisfied, and an empty
        /// outer list is never satisfied.
        /// </summary>
        private bool IsSatisfyAction(Action<IWinCondition> action)
        {
            bool isSatisfyingAtLeastOnce = false;

            foreach (List<IWinCondition> andConditions in this.winConditions)
            {
                bool areAndConditionsSatisfied = true;
                andConditions.ForEach(delegate(IWinCondition condition)
                {
                    action(condition);

                    if (!condition.IsSatisfied)
                    {
                        areAndConditionsSatisfied = false;
                    }
                });

                if (areAndConditionsSatisfied)
                {
                    isSatisfyingAtLeastOnce = true;
                    break;
                }
            }

            return isSatisfyingAtLeastOnce;
        }
    }
}
