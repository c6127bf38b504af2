/*
 * Win condition that is never met: both descriptions are empty strings and the end-of-action check
 * always returns false without changing any state.
 */
using System;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class NullWinCondition : WinConditionBase
	{
		public NullWinCondition(IPlayer player, IWarField warField) : base(player, warField)
		{
		}

		public override string Description
		{
			get
			{
				return String.Empty;
			}
		}

		public override string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return String.Empty;
			}
		}

		public override bool ProcessEndingOfUnitAction()
		{
			// なにもしない
			return false;
		}
	}
}
