/*
 * Sends a unit back toward its own side's home area, one neighbouring area per SelectArea call.
 * Two constructors look up the home area from the war field, and the third takes a target as
 * passed. SelectArea then steps along the path finder's shortest path.
 */
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    /// <summary>
    /// 自陣の本拠エリアへ後退するAI
    /// </summary>
    public class BackTactic : MoveTacticBase
    {
        public BackTactic(IUnit unit, IWarField warField, Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
            : base(unit, warField, warFieldEventMaster)
        {
            TargetArea = GetTargetArea(warField);
        }

        public BackTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
            : base(unit, warField, enemyUnit)
        {
            TargetArea = GetTargetArea(warField);
        }

        public BackTactic(IUnit unit, IWarField warField, IArea targetArea)
            : base(unit, warField, targetArea)
        {
        }


        public override IArea SelectArea()
        {
            var unit = this.unit;

            // Returning the current area means the unit stays where it is: it has no target, has
            // no position, or is already home.
            if (TargetArea == null || unit.CurrentArea == null || TargetArea == unit.CurrentArea)
            {
                return unit.CurrentArea;
            }

            var pathFinder = this.pathFinder;
            var pathArray = pathFinder.FindShortestPath(unit.CurrentArea, TargetArea);

            //自身がいるエリアがpathの先頭に入っているので
            if (pathArray.Count <= 1)
            {
                // Null when the path has no step past the start, which is a different result from
                // staying put.
                return null;
            }

            return pathArray[1];
        }

        private IArea GetTargetArea(IWarField warField)
        {
            // Enemy units retreat to the Enemy home, and every other side maps to the User home.
            return warField.GetHomeAreaBySide(unit.Side == Side.Enemy ? Side.Enemy : Side.User);
        }
    }
}
