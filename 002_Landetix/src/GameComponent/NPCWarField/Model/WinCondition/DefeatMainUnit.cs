/*
 * A win condition that is met once every opposing player's main unit is dead. The targets are
 * gathered once in the constructor: it takes the first unit with IsMainUnit from each opponent's
 * deck and skips opponents that have none.
 */
using System.Collections.Generic;
using TeldaRel.Localize;

namespace Landetix.GameComponent.NPCWarField.Model.WinCondition
{
	public class DefeatMainUnit : WinConditionBase
	{
		private List<IUnit> targetUnits;

		public DefeatMainUnit(IPlayer player, IWarField warField) : base(player, warField)
		{
			List<IPlayer> opponentPlayers = WarField.GetOpponentPlayersBySide(player.Side);
			List<IUnit> targetUnits = new List<IUnit> ();

			opponentPlayers.ForEach (delegate(IPlayer opponentPlayer) {
				IUnit targetUnit = opponentPlayer.Deck.Units.Find(delegate(IUnit unit) {
					return unit.IsMainUnit;
				});
				if (targetUnit != null)
				{
					targetUnits.Add (targetUnit);
				}
			});
			this.targetUnits = targetUnits;
		}

		public override string Description
		{
			get
			{
				return Text.Get("war_field.win_condition.defeat_main_unit");
			}
		}

		public override string DescriptionAsDefeatConditionOfOpponents
		{
			get
			{
				return Text.Get("war_field.win_condition.defeat_main_unit.as_defeat_condition");
			}
		}

		/// <summary>
		/// Returns true only on the call that first finds no target alive. It returns false once a
		/// winner exists, after the condition is satisfied, or when no target was found at
		/// construction.
		/// </summary>
		public override bool ProcessEndingOfUnitAction()
		{
			if (WarField.WinnerPlayer != null)
			{
				return false;
			}

			if (IsSatisfied)
			{
				return false;
			}

			if (targetUnits.Count == 0)
			{
				return false;
			}

			IUnit mainUnit = targetUnits.Find(delegate(IUnit unit) {
				return unit.IsAlive();
			});

			if (mainUnit == null)
			{
				IsSatisfied = true;
				return true;
			}

			return false;
		}
	}
}
