/*
 * Combines win conditions as alternatives made of all-required groups: the outer list holds the
 * groups, and the composite is met once every condition in any one group is met. The description
 * lists keep the same group shape. Type matching compares a set of condition types against each
 * group. Each end of a unit action is passed to every child before the groups are checked.
 */
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class CompositeCondition : WinConditionBase
	{
		private List<List<IWinCondition>> winConditions;

		public CompositeCondition(IPlayer player, IWarField warField, List<List<IWinCondition>> winConditions) : base(player, warField)
		{
			this.winConditions = winConditions;
		}

		public override IWinCondition PrimaryCondition
		{
			get
			{
				// Needs at least one group holding at least one condition, and returns the first
				// condition of the first group.
				return winConditions[0][0];
			}
		}

		public override List<List<string>> Descriptions
		{
			get
			{
				List<List<string>> descriptions = new List<List<string>>();

                winConditions.ForEach(delegate (List<IWinCondition> andConditions)
                {
                    List<string> andDescriptions = new List<string>();
					andConditions.ForEach(delegate (IWinCondition condition)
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
				List<List<string>> descriptions = new List<List<string>>();

                winConditions.ForEach(delegate (List<IWinCondition> andConditions)
				{
					List<string> andDescriptions = new List<string>();
					andConditions.ForEach(delegate (IWinCondition condition)
					{
						andDescriptions.Add(condition.DescriptionAsDefeatConditionOfOpponents);
					});
					descriptions.Add(andDescriptions);
				});

				return descriptions;
			}
		}

		public override bool ContainsTypeCombination(HashSet<Type> typeSet)
		{
			// True when some group has exactly typeSet.Count members whose types are all in the
			// set, with no type repeated. With {DefeatMainUnit, OccupyHomeArea}, the group
			// [OccupyHomeArea, DefeatMainUnit] matches, but [DefeatMainUnit, DefeatMainUnit] or
			// any three-member group does not.
			foreach (List<IWinCondition> andConditions in winConditions)
			{
				if (typeSet.Count != andConditions.Count)
				{
					continue;
				}

				bool isMatching = true;

                HashSet<Type> alreadyFoundTypes = new HashSet<Type>();
				foreach(IWinCondition condition in andConditions)
				{
					Type conditionType = condition.GetType();
					if (!typeSet.Contains(conditionType) || alreadyFoundTypes.Contains(conditionType))
					{
						isMatching = false;
						break;
					}
					alreadyFoundTypes.Add(conditionType);
				}

				if (isMatching)
				{
					return true;
				}
			}

			return false;
		}

		public override bool ProcessEndingOfUnitAction()
		{
			// Returns true only on the call where the composite first becomes satisfied; after
			// that it returns false and stops processing children.
			if (IsSatisfied)
			{
				return false;
			}

			bool isSatisfied = IsSatisfyAction(delegate (IWinCondition condition)
				{
					condition.ProcessEndingOfUnitAction();
				});

			if (isSatisfied)
			{
				IsSatisfied = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs the action on every condition in every group with no early exit, so every child is
		/// updated on each call. An empty group counts as satisfied.
		/// </summary>
		private bool IsSatisfyAction(Action<IWinCondition> action)
		{
			bool isSatisfied = false;

			this.winConditions.ForEach(delegate(List<IWinCondition> andConditions) {
				
				Boolean areAndConditionsSatisfied = true;
				andConditions.ForEach(delegate(IWinCondition condition) {

					action(condition);

					if (!condition.IsSatisfied)
					{
						areAndConditionsSatisfied = false;
					}

				});

				if (areAndConditionsSatisfied)
				{
					isSatisfied = true;
				}
			});

			return isSatisfied;
		}
	}
}
