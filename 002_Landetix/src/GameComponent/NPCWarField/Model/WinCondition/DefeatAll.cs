/*
 * Win condition met once no opponent of the owning player's side has a unit left in any area,
 * checked after each unit action.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class DefeatAll : WinConditionBase
	{
		public DefeatAll(IPlayer player, IWarField warField) : base(player, warField)
		{
		}

		public override string Description
		{
			get
			{
				return TeldaRel.Localize.Text.Get("war_field.win_condition.defeat_all");
			}
		}

		public override string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return TeldaRel.Localize.Text.Get("war_field.win_condition.defeat_all.as_defeat_condition");
			}
		}

		public override bool ProcessEndingOfUnitAction()
		{
			// Stops once the field has a winner or this condition already fired, so true is
			// returned only once.
			if (WarField.WinnerPlayer != null)
				return false;
			if (IsSatisfied)
				return false;

			// Keeps opponents holding any unit; opponents with 0 and 3 units leave one, so not yet
			// satisfied.
			List<IPlayer> otherPlayers = WarField.GetOpponentPlayersBySide(Player.Side).FindAll(player =>
				player.Deck.UnitsOnAnyArea().Count > 0);

			if (otherPlayers.Count == 0)
			{
				IsSatisfied = true;
				return true;
			}
			return false;
		}
	}
}
