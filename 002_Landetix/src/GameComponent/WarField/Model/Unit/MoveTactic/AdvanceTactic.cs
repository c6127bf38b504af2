/*
 * Steers a unit toward a goal area, one neighbouring area per SelectArea call. The two
 * constructors without an explicit area pick the goal from the war field, while the third takes
 * the area as passed. Each SelectArea call asks the path finder for a new shortest path from the
 * current area to the goal.
 */
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    /// <summary>
    /// 目的地に向かって前進し続けるAI
    /// </summary>
    public class AdvanceTactic : MoveTacticBase
    {
        public AdvanceTactic(IUnit unit, IWarField warField, Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
            : base(unit, warField, warFieldEventMaster)
        {
            // This runs after the base constructor, so GetTargetArea can read unit.Side.
            TargetArea = GetTargetArea(warField);
        }

        public AdvanceTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
            : base(unit, warField, enemyUnit)
        {
            TargetArea = GetTargetArea(warField);
        }

        public AdvanceTactic(IUnit unit, IWarField warField, IArea targetArea)
            : base(unit, warField, targetArea)
        {
        }

        public override IArea SelectArea()
        {
            var unit = this.unit;

            // Returning the current area means the unit stays where it is: it has no goal, has no
            // position, or has already arrived.
            if (TargetArea == null || unit.CurrentArea == null || TargetArea == unit.CurrentArea)
            {
                return unit.CurrentArea;
            }

            var pathFinder = this.pathFinder;
            var pathArray = pathFinder.FindShortestPath(unit.CurrentArea, TargetArea);

            //自身がいるエリアがpathの先頭に入っているので
            if (pathArray.Count <= 1)
            {
                // Null, unlike staying put, means the path has no step past the unit's own area.
                return null;
            }

            return pathArray[1];
        }

        /// <summary>
        /// 攻略ゴールを目標エリアとする
        /// 攻略ゴールが無ければ、防衛ゴールを目標エリアとする
        /// </summary>
        private IArea GetTargetArea(IWarField warField)
        {
            // An Enemy unit takes the Enemy objective and any other side takes the User one. If
            // there is none, the goal falls back to the opposing side's home, so an Enemy unit
            // then heads for the User home.
            var targetSide = unit.Side == Side.Enemy ? Side.Enemy : Side.User;
            var area = warField.GetObjectiveAreaBySide(targetSide);

            if (area == null)
            {
                targetSide = unit.Side == Side.Enemy ? Side.User : Side.Enemy;
                area = warField.GetHomeAreaBySide(targetSide);
            }

            return area;
        }
    }
}
