/*
 * Resolves how one battle on the war field looks once it is over. Each combatant either appears or
 * has its life text refreshed, dead ones play their death, and the coroutine waits on counters
 * that completion callbacks decrement until all of those animations end. It then collects win and
 * lose cut scenes for any non-user combatant, stops background talk before playing them, and
 * refreshes the HUD. When a user attacker stands in an area with no opponent left alive, the
 * routes between that area and a user-owned neighbour run their occupation routine. If that area
 * is also the end area, the attacker's leave animation runs before the command ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.CutScene;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.NPCWarField.Command.PlayerCommand
{
	using Unit = Landetix.GameComponent.NPCWarField.Model.Unit;

	public class WinOrLoseBattleCommand : PlayerCommandBase
	{
		
		public override IEnumerator Execute()
		{
			var warField = WarField;
			var attackingUnit = warField.AttackingUnit;
			var defendingUnit = warField.DefendingUnit;
			
			var attackingUnitController = WarFieldController.GetUnitControllerByUnit(attackingUnit);
			var defendingUnitController = WarFieldController.GetUnitControllerByUnit(defendingUnit);
			
			var attackingUnitIsDead = !attackingUnit.IsAlive();
			var defendingUnitIsDead = !defendingUnit.IsAlive();

			var userPlayer = WarField.GetPlayerBySide(WarFieldSide.User);
			var unitsAlive = userPlayer.Deck.UnitsOnAnyArea();
			// Each counter goes up before an animation starts and down in that animation's
			// completion callback. The wait loop further down exits only when both counters are
			// back to zero, so the appear and die animations of both units run at the same time.
			var appearingCount = 0;
			var dyingCount = 0;

			if (!defendingUnitController.HasAppeared)
			{
				appearingCount += 1;
				WarFieldController.StartCoroutine(defendingUnitController.AppearDefendingUnit(() => {
					appearingCount -= 1;
				}));
			}
			else
			{
				defendingUnitController.UpdateLifeText();
			}
			if (defendingUnitIsDead)
			{
				var defendAgainAfterRecover = false;
				// A user-side defender dying while the user deck has no unit on any area keeps the
				// attacker from advancing; e.g. unitsAlive.Count 0 with a user defender gives
				// advanceAttackingUnit false.
				if (unitsAlive.Count == 0 && defendingUnit.Side == userPlayer.Side)
				{
					defendAgainAfterRecover = true;
				}

				var advanceAttackingUnit = defendAgainAfterRecover ? false : true;
				dyingCount += 1;
				defendingUnitController.Die(attackingUnitController, advanceAttackingUnit, () =>
				{
					dyingCount -= 1;
				});
			}
			if (!attackingUnitController.HasAppeared)
			{
				appearingCount += 1;
				WarFieldController.StartCoroutine(attackingUnitController.AppearAttackingUnit(() => {
					appearingCount -= 1;
				}));
			}
			else
			{
				attackingUnitController.UpdateLifeText();
				
			}
			if (attackingUnitIsDead)
			{
				dyingCount += 1;
				// The dead attacker's Die call passes true for advancing unconditionally, unlike
				// the defender case above.
				attackingUnitController.Die(defendingUnitController, true, () =>
				{
					dyingCount -= 1;
				});
			}
			// Cut scenes are gathered only after this loop, so none starts while an appear or
			// death animation is still running.
			while (appearingCount > 0 || dyingCount > 0)
			{
				yield return null;
			}
			
			var cutScenes = new List<ICutScene>();
			var defendingNonUserUnit = defendingUnit as Unit.NonUserBase;
			var attackingNonUserUnit = attackingUnit as Unit.NonUserBase;
			// When the attacker is dead, WinBattle entries are matched to a non-user attacker's
			// enemy unit ID and LoseBattle entries to a non-user defender's. The dead-defender
			// branch below swaps the two types, and if both units died both sets are added,
			// attacker branch first.
			if (attackingUnitIsDead)
			{
				if (attackingNonUserUnit != null)
				{
					cutScenes.AddRange(WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.WinBattle, (WarFieldEventMasterEntry eventMaster) => eventMaster.WarFieldEnemyUnitID == attackingNonUserUnit.EnemeyUnitID));
				}
				if (defendingNonUserUnit != null)
				{
					cutScenes.AddRange(WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.LoseBattle, (WarFieldEventMasterEntry eventMaster) => eventMaster.WarFieldEnemyUnitID == defendingNonUserUnit.EnemeyUnitID));
				}
			}
			if (defendingUnitIsDead)
			{
				if (attackingNonUserUnit != null)
				{
					cutScenes.AddRange(WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.LoseBattle, (WarFieldEventMasterEntry eventMaster) => eventMaster.WarFieldEnemyUnitID == attackingNonUserUnit.EnemeyUnitID));
				}
				if (defendingNonUserUnit != null)
				{
					cutScenes.AddRange(WarField.NPCCutScenes.GetCutScenes(WarFieldEventType.WinBattle, (WarFieldEventMasterEntry eventMaster) => eventMaster.WarFieldEnemyUnitID == defendingNonUserUnit.EnemeyUnitID));
				}
			}
			
			if (cutScenes.Count > 0)
			{
				// Background character talk has to finish stopping before the cut scenes play;
				// Stop's callback clears the flag.
				var isStoppingTalk = true;
				WarFieldController.GetComponent<BackgroundCharacterTalkController>().Stop(() =>
				{
					isStoppingTalk = false;
				});
				while (isStoppingTalk)
				{
					yield return null;
				}
				
				var isPlayingCutScene = true;
				WarFieldController.PlayCutScene(cutScenes, () => {
					isPlayingCutScene = false;
				});
				while (isPlayingCutScene)
				{
					yield return null;
				}
			}

		WarFieldController.UIRootController.NPCHudController.UpdateView();

		// This stays null when the attacking unit has no current area; the checks below test
		// that before they read it.
		var others = (attackingUnit != null && attackingUnit.CurrentArea != null) ? attackingUnit.CurrentArea.GetOpponentAliveUnits(WarFieldController.WarField.GetPlayerBySide(WarFieldSide.User)) : null;

		// others.Count == 0 means the attacker's area holds no alive opponent of the user player,
		// so the area counts as cleared.
		if (attackingUnit != null && attackingUnit.CurrentArea != null && attackingUnit.Side == WarFieldSide.User && others.Count == 0)
		{
			// Ends as the ID of the last connected area, in ConnectedAreas order, that the user
			// owns; if no connected area is user-owned it stays 0.
			uint lastClearedAreaID = 0;
			var targetAreaController = WarFieldController.GetAreaControllerByAreaID(attackingUnit.CurrentArea.ID);

			targetAreaController.Area.ConnectedAreas.ForEach(new Action<IArea>(area => {
				if (area.CurrentOwnerSide == WarFieldSide.User)
				{
					lastClearedAreaID = area.ID;
				}
			}));

			// クリアしたエリアに繋がったRouteControllerに対してコマンドを発行する
			int waitCount = 0;
			// A route runs its occupation routine only if it joins the cleared area and
			// lastClearedAreaID, in either direction; waitCount tracks the running routines until
			// all have called back.
			targetAreaController.GetConnectedRouteControllers().ForEach(new Action<RouteController>(rc => {
				if ((rc.SourceAreaController.Area.ID == lastClearedAreaID && rc.DestinationAreaController.Area.ID == targetAreaController.Area.ID) ||
					(rc.DestinationAreaController.Area.ID == lastClearedAreaID && rc.SourceAreaController.Area.ID == targetAreaController.Area.ID))
				{
					waitCount += 1;
					rc.OccupationRoutine(() => {
						waitCount -= 1;
					});
				}
			}));

			while (waitCount > 0)
			{
				yield return null;
			}
		}

		// Same clearance test as above plus the area being the war field's end area; the leave
		// animation starts only after the route occupation has finished.
		if (attackingUnit != null && attackingUnit.CurrentArea != null && attackingUnit.Side == WarFieldSide.User && WarField.EndArea != null && attackingUnit.CurrentArea.ID == WarField.EndArea.ID && others.Count == 0)
		{
			var isDone = false;
			var uc = WarFieldController.GetUnitControllerByUnit(attackingUnit);
			WarFieldController.StartCoroutine(uc.LeaveUnit(() => { isDone = true; }));
			while (!isDone)
			{
				yield return null;
			}
		}
	}
	}
}
