/*
 * Realigns unit status icons on the war field. It stops unless WarFieldController.IsAligningUnits
 * is set and there is a current player. For each area holding more than one living unit, it
 * collects the first unit's controller when the current player is automatic or has none of those
 * units. All collected controllers align in parallel, and the command waits for every callback
 * before setting WarFieldController.IsBackKeyAcceptable.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Landetix.Model.Inventory;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Controller;
using Landetix.Model.Item;
using Landetix.Model.NPCWarField;





namespace Landetix.GameComponent.NPCWarField.Command
{
    public class AlignUnitsCommand : CommandBase
    {
        public AlignUnitsCommand()
        {
        }

        public override IEnumerator Execute()
        {
            // 外から止める。
            if (WarFieldController.IsAligningUnits == false)
            {
                yield break;
            }

            List<UnitController> unitControllers = new List<UnitController>();

            IPlayer currentPlayer = WarField.GetCurrentPlayer();

            if (currentPlayer == null)
            {
                yield break;
            }

            foreach (var area in WarField.Areas)
            {
                List<IUnit> unitsAlive = area.GetUnitsAlive();

                bool shouldAlign = false;

                if (unitsAlive.Count > 1)
                {
                    if (currentPlayer.IsAuto)
                    {
                        shouldAlign = true;
                    }
                    else
                    {
                        // If a manually controlled player has their own unit in the area, that
                        // area is not aligned.
                        IUnit currentPlayerUnit = unitsAlive.Find(u => u.Side == currentPlayer.Side);

                        if (currentPlayerUnit == null)
                        {
                            shouldAlign = true;
                        }
                    }
                }

                if (shouldAlign)
                {
                    UnitController uc = WarFieldController.GetUnitControllerByUnit(unitsAlive[0]);

                    // Only controllers whose status icon is active in the hierarchy are aligned.
                    if (uc.StatusIcon.activeInHierarchy == true)
                    {
                        unitControllers.Add(uc);
                    }
                }
            }

            // Counter shared with the callbacks: each finished alignment decrements it, and an
            // empty list skips the wait.
            int remaining = unitControllers.Count;
            foreach (UnitController uc in unitControllers)
            {
                // Runs on the unit's own controller, so the alignments proceed side by side.
                uc.StartCoroutine(uc.AlignStatusIcons(() => { --remaining; }));
            }
            while (remaining > 0)
            {
                yield return null;
            }

            // Reached only after all alignments finish; the early exits above leave the flag as it
            // was.
            WarFieldController.IsBackKeyAcceptable = true;

            yield break;
        }
    }
}
