/*
 * Shared defaults for a single win condition. The condition is its own primary condition, and its
 * descriptions are wrapped as one group holding one entry. It matches only a type set that names
 * exactly its own type.
 */
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public abstract class WinConditionBase : IWinCondition
	{
		protected IWarField WarField { get; set; }
		protected IPlayer Player { get; set; }
		/// <summary>
		/// Only subclasses set this; the composite, main-unit and area checks read it so that each
		/// reports true only once.
		/// </summary>
		public bool IsSatisfied { get; protected set; }

		public WinConditionBase(IPlayer player, IWarField warField)
		{
			Player = player;
			WarField = warField;
		}

		public virtual IWinCondition PrimaryCondition
		{
			get
			{
				return this;
			}
		}

		public virtual string Description
		{
			get
			{
				return null;
			}
		}

		public virtual List<List<string>> Descriptions
		{
			get
			{
				return new List<List<string>> { new List<string> { Description } };
			}
		}

		public virtual string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return null;
			}
		}

		public virtual List<List<string>> DescriptionsAsDefeatConditionOfOpponents
		{
			get
			{
				return new List<List<string>> { new List<string> { DescriptionAsDefeatConditionOfOpponents } };
			}
		}

		public virtual bool ContainsTypeCombination(HashSet<Type> typeSet)
		{
			return typeSet.Count == 1 && typeSet.Contains (this.GetType ());
		}

		/// <summary>
		/// By default the condition never becomes satisfied.
		/// </summary>
		public virtual bool ProcessEndingOfUnitAction()
		{
			return false;
		}
	}
}
