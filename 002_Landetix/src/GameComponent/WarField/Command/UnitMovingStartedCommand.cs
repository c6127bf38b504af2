/*
 * Runs a unit's move as a coroutine. It clears selection for a human player, then either realigns
 * status icons or animates the unit leaving its area, and reveals the opponents there. It unlocks
 * input unless a current battle involves the user side. It finishes only once the animation
 * callbacks set the shared isDone flag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Command
{
    public class UnitMovingStartedCommand : CommandBase
    {
        public UnitMovingStartedCommand() :
            base()
        {
        }

        public override IEnumerator Execute()
        {
            // Exits without effect when no unit is moving, and again below when that unit has no
            // controller.
            var unit = WarField.CurrentMovingUnit;

            if (unit == null)
            {
                yield break;
            }

            var unitController = WarFieldController.GetUnitControllerByUnit(unit);

            if (unitController == null)
            {
                yield break;
            }

            var player = WarField.GetPlayerBySide(unit.Side);

            // Only a player that is not automatic gets its buttons disabled and area, route and
            // unit selection hidden.
            if (player.IsAuto == false)
            {
                WarFieldController.UIRootController.DisableButtons();

                WarFieldController.AreaSetController.HideSelectable();
                WarFieldController.ForEachAreaController((AreaController areaController) =>
                {
                    areaController.HideSelectable();

                    areaController.GetConnectedRouteControllers().ForEach((RouteController routeController) =>
                    {
                        routeController.HideSelectable();
                    });
                });
            }

            bool isDone = false;

            unitController.StartCoroutine(unitController.StartStatusIconFollowingBodyRoutine(() => {}));

            if (player.IsAuto == false)
            {
                WarFieldController.UnitSetController.HideCurrent(null);
                unitController.StartCoroutine(unitController.StopSelectable());
                unitController.DisableTouchingStatusIcon();
            }

            // Opponents are taken from LastArea, the area the unit is leaving, and their count
            // decides between Move and BackAfterBattle below.
            var opponentUnits = unit.LastArea.GetOpponentUnits(WarField.GetPlayerBySide(unit.Side));

            // Starts true so nothing is awaited when the unit stays put and no icon realignment is
            // needed.
            isDone = true;

            if (unit.CurrentArea == unit.LastArea)
            {
                if (player.IsAuto == false)
                {
                    var unitsOnSameArea = unit.CurrentArea.GetUnitsAlive();

                    // Icons realign only if another live unit in the same area can still move; a
                    // lone unit skips this.
                    if (unitsOnSameArea.Count > 1)
                    {
                        var unitsCanMove = unitsOnSameArea.FindAll((IUnit eachUnit) => { 
                            return ((eachUnit != unit) && (eachUnit.CanMove()));
                        });

                        if (unitsCanMove.Count > 0)
                        {
                            isDone = false;

                            unitController.StartCoroutine(unitController.AlignStatusIcons(() =>
                            {
                                isDone = true;
                            }));
                        }
                    }
                }

            }
            else
            {
                Debug.Log("OnUnitMovingStarted");

                isDone = false;

                // With no opponents in the area left the unit plays Move, otherwise
                // BackAfterBattle; either callback sets isDone.
                if (opponentUnits.Count == 0)
                {
                    unitController.StartCoroutine(unitController.Move(() =>
                    {
                        isDone = true;
                    }));
                }
                else
                {
                    unitController.StartCoroutine(unitController.BackAfterBattle(() =>
                    {
                        isDone = true;
                    }));
                }
            }

            // For a user-side unit the first opponent is dropped from the list to reveal, so three
            // opponents leave two to appear.
            if ((unit.Side == Side.User) && (opponentUnits.Count > 0))
            {
                opponentUnits.RemoveAt(0);
            }

            if (opponentUnits.Count > 0)
            {
                var opponentUnitControllers = new List<UnitController>();

                opponentUnits.ForEach((IUnit opponentUnit) => 
                {
                    opponentUnitControllers.Add(WarFieldController.GetUnitControllerByUnit(opponentUnit));
                });

                var isAppearingDone = false;

                WarFieldController.AppearUnits(opponentUnitControllers, 0, () => { isAppearingDone = true; });

                // Blocks until AppearUnits reports completion through its callback.
                while (isAppearingDone == false)
                {
                    yield return null;
                }
            }

            bool unlockInput = true;

            var battle = WarField.CurrentBattle;
            if (battle != null)
            {
                // Input stays locked when either side of the current battle belongs to the user.
                if ((battle.AttackingUnit.Side == Side.User) || (battle.DefendingUnit.Side == Side.User))
                {
                    unlockInput = false;
                }
            }

            if (unlockInput == true)
            {
                WarFieldController.UIRootController.UnlockInput();
            }

            // Input may already be unlocked here while the move or icon animation is still
            // running.
            while (isDone == false)
            {
                yield return null;
            }

            yield break;
        }
    }
}
