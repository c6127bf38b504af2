/*
 * Gives tactics that chase the opposing side two ways to pick a next area; both take the second
 * entry of a shortest path from the path finder as the single step to make. The opponent players
 * are fetched once in the constructor and kept for the tactic's lifetime.
 * SelectClosestOpponentArea steps toward the nearest opponent unit and breaks ties at random.
 * SelectAreaByPrioritizedUnitIDs steps toward the first listed living unit and falls back to the
 * unit's current area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    public abstract class MoveTowardOpponentTacticBase : MoveTacticBase
    {
        protected List<IPlayer> opponentPlayers;

        public MoveTowardOpponentTacticBase(IUnit unit, IWarField warField, WarFieldEventMasterEntry warFieldEventMaster) : base(unit, warField, warFieldEventMaster)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        public MoveTowardOpponentTacticBase(IUnit unit, IWarField warField, EnemyUnit enemyUnit) : base(unit, warField, enemyUnit)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        public MoveTowardOpponentTacticBase(IUnit unit, IWarField warField, IArea targetArea) : base(unit, warField, targetArea)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        protected virtual IArea SelectClosestOpponentArea()
        {
            int minDistance = int.MaxValue;
            var closestOpponentAreas = new List<IArea>();
            foreach (var opponentPlayer in opponentPlayers)
            {
                opponentPlayer.Deck.UnitsOnAnyArea().ForEach((opponentUnit) =>
                {
                    var shortestPath = pathFinder.FindShortestPath(unit.CurrentArea, opponentUnit.CurrentArea);
                    // A path of one or no areas means the opponent shares the unit's area or there
                    // is no next area to step into, so that opponent is skipped.
                    if (shortestPath.Count <= 1) return;

                    // Paths include both endpoints, so Count is the distance plus one. For
                    // example, path [A, B, C] gives Count 3 and candidate B, and a later path with
                    // Count 2 replaces the list.
                    if (shortestPath.Count < minDistance)
                    {
                        minDistance = shortestPath.Count;
                        closestOpponentAreas = new List<IArea> { shortestPath[1] }; // path list index starts at 0
                    }
                    else if (shortestPath.Count == minDistance)
                    {
                        // Opponents reached through the same first step each add it again, which
                        // weights the random choice toward that step.
                        closestOpponentAreas.Add(shortestPath[1]);
                    }
                });
            }

            if (closestOpponentAreas.Count > 0)
            {
                return closestOpponentAreas[UnityEngine.Random.Range(0, closestOpponentAreas.Count)];
            }

            return null;
        }

        protected IArea SelectAreaByPrioritizedUnitIDs(List<byte> unitIDs)
        {
            uint targetSide = unit.Side == Side.Enemy ? Side.User : Side.Enemy;
            var opponentPlayer = opponentPlayers.Find((player) => player.Side == targetSide);
            if (opponentPlayer == null)
            {
                return unit.CurrentArea;
            }

            var unitByUnitID = new Dictionary<byte, IUnit>();
            // Inside this lambda, unit is the opponent unit; Add throws if two living, placed
            // opponents share a UnitID.
            opponentPlayer.Deck.Units.ForEach((unit) =>
            {
                if (unit.IsAlive() && unit.CurrentArea != null)
                {
                    unitByUnitID.Add(unit.UnitID, unit);
                }
            });

            IUnit targetUnit = null;
            // The earliest match wins: with unitIDs [3, 1] and living IDs {1, 2}, the target is
            // unit 1.
            foreach (var unitID in unitIDs)
            {
                if (unitByUnitID.ContainsKey(unitID))
                {
                    targetUnit = unitByUnitID[unitID];
                    break;
                }
            }

            if (targetUnit == null && unitByUnitID.Count > 0)
            {
                var availableUnitIDs = new List<byte>(unitByUnitID.Keys);
                targetUnit = unitByUnitID[availableUnitIDs[0]];
            }

            if (targetUnit == null)
            {
                return unit.CurrentArea;
            }

            var shortestPath = pathFinder.FindShortestPath(unit.CurrentArea, targetUnit.CurrentArea);
            if (shortestPath.Count <= 1)
            {
                return unit.CurrentArea;
            }

            return shortestPath[1];
        }
    }
}
