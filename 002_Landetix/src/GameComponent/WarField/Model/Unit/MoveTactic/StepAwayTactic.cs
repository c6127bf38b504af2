/*
 * Moves a unit away from its opponents, choosing in a fixed order. If every neighbouring area is
 * held by an opponent, it attacks one with 70% probability; otherwise it stays with 40%
 * probability; otherwise it goes to the neighbour with the greatest summed path length to all
 * opponent units. Only if that finds nothing does it pick a random neighbour. The rates are
 * static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    /// <summary>
    /// 退いて戦い、孤立したら相手のエリアを選択する移動戦術
    /// </summary>
    public class StepAwayTactic : MoveTacticBase
    {
        protected List<IPlayer> opponentPlayers;

        public StepAwayTactic(IUnit unit, IWarField warField, WarFieldEventMasterEntry warFieldEventMaster) : base(unit, warField, warFieldEventMaster)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        public StepAwayTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit) : base(unit, warField, enemyUnit)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        public StepAwayTactic(IUnit unit, IWarField warField, IArea targetArea) : base(unit, warField, targetArea)
        {
            this.opponentPlayers = warField.GetOpponentPlayersBySide(unit.Side);
        }

        #region Static Variables

        private static float stayRate = 0.4f;
        private static float attackIfCorneredRate = 0.7f;

        #endregion

        public override IArea SelectArea()
        {
            // 孤立したら相手のエリアを選択
            var opponentAreaIfCornered = SelectOpponentAreaIfCornered();
            if (opponentAreaIfCornered != null) return opponentAreaIfCornered;

            // stayRateの確率で待機
            float poss = UnityEngine.Random.Range(0f, 1f);
            // Range(0f, 1f) can return 1, which is never below stayRate; a draw of 0.3 stays and a
            // draw of 0.5 goes on.
            if (poss < stayRate) return unit.CurrentArea;

            // 相手から一番遠いエリアを選択
            var furthestFromOpponentArea = SelectFurthestFromOpponentArea();
            if (furthestFromOpponentArea != null) return furthestFromOpponentArea;

            var connectedAreas = unit.CurrentArea.ConnectedAreas;
            // Reached only when SelectFurthestFromOpponentArea found no candidate; with no
            // neighbours the unit stays.
            if (connectedAreas.Count == 0) return unit.CurrentArea;

            return connectedAreas[UnityEngine.Random.Range(0, connectedAreas.Count)];
        }

        private IArea SelectOpponentAreaIfCornered()
        {
            var opponentSides = new HashSet<uint>();
            foreach (var player in opponentPlayers)
            {
                opponentSides.Add(player.Side);
            }

            var opponentAreas = new List<IArea>();
            foreach (var connectedArea in unit.CurrentArea.ConnectedAreas)
            {
                // Only the first unit in a neighbouring area decides its side, so the area counts
                // as an opponent's when that unit's side is among the opponent players' sides.
                if (connectedArea.CurrentUnits.Count > 0 && opponentSides.Contains(connectedArea.CurrentUnits[0].Side))
                {
                    opponentAreas.Add(connectedArea);
                }
            }

            // Cornered means every neighbour is an opponent's area; the Count > 0 guard keeps an
            // area with no neighbours from counting as cornered.
            if(opponentAreas.Count > 0 && unit.CurrentArea.ConnectedAreas.Count == opponentAreas.Count)
            {
                // すべてのエリアが相手のエリアだったら
                float poss = UnityEngine.Random.Range(0f, 1f);
                if (poss < attackIfCorneredRate)
                {
                    return opponentAreas[UnityEngine.Random.Range(0, opponentAreas.Count)];
                }
            }

            return null;
        }

        private IArea SelectFurthestFromOpponentArea()
        {
            // Starting at 0 means a neighbour whose total is 0 ties with the initial value and is
            // kept, so any neighbour with a non-negative total can become a candidate.
            int maxAccumDistance = 0;
            var furthestFromOpponentAreas = new List<IArea>();

            foreach (IArea area in unit.CurrentArea.ConnectedAreas)
            {
                int accumDistance = 0;

                foreach (var opponentPlayer in opponentPlayers)
                {
                    opponentPlayer.Deck.UnitsOnAnyArea().ForEach((opponentUnit) =>
                    {
                        var shortestPath = pathFinder.FindShortestPath(area, opponentUnit.CurrentArea);
                        // Path Count minus one is the step distance. For example, distances 2 and
                        // 3 to two opponents give 5, which beats a neighbour with 1 + 2 = 3.
                        accumDistance += shortestPath.Count - 1;
                    });
                }

                if (accumDistance > maxAccumDistance)
                {
                    maxAccumDistance = accumDistance;
                    furthestFromOpponentAreas = new List<IArea> { area };
                }
                else if (accumDistance == maxAccumDistance)
                {
                    furthestFromOpponentAreas.Add(area);
                }
            }

            if (furthestFromOpponentAreas.Count > 0)
            {
                return furthestFromOpponentAreas[UnityEngine.Random.Range(0, furthestFromOpponentAreas.Count)];
            }

            return null;
        }
    }
}
