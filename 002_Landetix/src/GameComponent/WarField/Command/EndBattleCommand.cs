/*
 * Runs after a battle in which the attacking unit has died; if the attacker is still alive, it
 * ends at once. It brings back into view the opponent units in the attacker's area, except the
 * defender. If the player for side 1u is the current player and has a dead unit from this fight,
 * it shows that unit's empty-life recovery prompt. It waits until the appearing animation and the
 * prompt have both finished.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command
{
	public class EndBattleCommand : CommandBase
	{
		public EndBattleCommand () { }

		public override IEnumerator Execute ()
		{
			IUnit attackingUnit = WarField.AttackingUnit;
			if (attackingUnit.IsAlive ())
				yield break;

			IUnit defendingUnit = WarField.DefendingUnit;

			var attackingPlayer = WarField.GetPlayerBySide (attackingUnit.Side);

			List<IUnit> opponentUnits = attackingUnit.CurrentArea.GetOpponentUnits (attackingPlayer);
			List<UnitController> opponentUnitControllers = new List<UnitController> ();
			opponentUnits.ForEach (opponentUnit => {
				if (opponentUnit != defendingUnit)
					opponentUnitControllers.Add (WarFieldController.GetUnitControllerByUnit (opponentUnit));
			});
			bool waitAppearing = true;
			WarFieldController.AppearUnits (opponentUnitControllers, 0, () => { waitAppearing = false; });

			bool waitRecoverEmptyButton = false;
			var player = WarField.GetPlayerBySide (1u);
			if (player == WarField.GetCurrentPlayer ()) {
				IUnit deadUnit = null;
				if (attackingUnit.Side == player.Side && !attackingUnit.IsAlive ()) {
					deadUnit = attackingUnit;
				}
				// When both units are on that side and dead, the defender wins because it is
				// checked last.
				if (defendingUnit.Side == player.Side && !defendingUnit.IsAlive ()) {
					deadUnit = defendingUnit;
				}
				if (deadUnit != null) {
					waitRecoverEmptyButton = true;
					WarFieldController.UIRootController.ShowRecoverEmptyLife (deadUnit, () => { waitRecoverEmptyButton = false; });
				}
			}

			while (waitAppearing || waitRecoverEmptyButton)
				yield return null;
		}
	}
}
