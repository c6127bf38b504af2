/*
 * Shared base for unit movement tactics: each one holds the moving unit and the war field's area
 * path finder, and each subclass implements SelectArea to choose the area the unit moves to next.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Algorithm;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    public abstract class MoveTacticBase : IMoveTactic
    {
        protected IUnit unit;
        protected AreaPathFinder pathFinder;
        /// <summary>
        /// Set only by the constructor that takes an area; the other two constructors leave it
        /// null.
        /// </summary>
        public IArea TargetArea { get; protected set; }

        public MoveTacticBase(IUnit unit, IWarField warField, WarFieldEventMasterEntry warFieldEventMaster)
        {
            this.unit = unit;
            this.pathFinder = warField.AreaPathFinder;
        }

        public MoveTacticBase(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
        {
            this.unit = unit;
            this.pathFinder = warField.AreaPathFinder;
        }

        public MoveTacticBase(IUnit unit, IWarField warField, IArea targetArea)
        {
            this.unit = unit;
            this.pathFinder = warField.AreaPathFinder;
            this.TargetArea = targetArea;
        }

        public abstract IArea SelectArea();
    }
}
