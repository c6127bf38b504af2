/*
 * For a user-side attacker only, makes the first-order opponent in the attacker's current area
 * appear, waits for that to finish, then shows the serial battle choice dialog and waits until it
 * reports done. For other sides it ends at once.
 */
using System.Collections;
using UnityEngine;

using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command {
	/// <summary>
	/// 連続攻撃選択が発火した。
	/// </summary>
	public class SerialBattleChoiceRaisedCommand : CommandBase {
		public SerialBattleChoiceRaisedCommand() {
		}
		
		public override IEnumerator Execute() {
			var attackingUnit = WarField.AttackingUnit;
			var attackingPlayer = WarField.GetPlayerBySide(attackingUnit.Side);

			// A non-user attacker gets no dialog and no appearance.
			if (attackingPlayer.Side != Side.User) {
				yield break;
			}

			var nextOpponentUnit = attackingPlayer.SelectFirstOrderOpponentUnit(attackingUnit.CurrentArea);
			var nextOpponentUnitController = WarFieldController.GetUnitControllerByUnit(nextOpponentUnit);
			bool isDone = false;
			WarFieldController.StartCoroutine(nextOpponentUnitController.Appear(() => isDone = true));

			while (!isDone) {
				yield return null;
			}

			// The same flag is reset and reused, so the dialog wait starts only after the
			// appearance has completed.
			isDone = false;
			var serialBattleChoiceController = WarFieldController.UIRootController.SerialBattleChoiceController;
			// The dialog is shown over a background while the HUD and footer stay visible, using
			// the normal transition.
			serialBattleChoiceController.ShowBackgroundOnShow = true;
			serialBattleChoiceController.HideHudBeforeShow = false;
			serialBattleChoiceController.HideFooterBeforeShow = false;
			serialBattleChoiceController.DialogTransitionMode = DialogTransitionMode.Normal;

			serialBattleChoiceController.Show(() => isDone = true);

			while (!isDone) {
				yield return null;
			}
		}
	}
}
