/*
 * Builds a movement tactic for a unit by looking up the tactic class for a numeric move type in
 * MoveTacticType, then using reflection to invoke that class's constructor whose third parameter
 * matches where the move type came from.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    public class MoveTacticFactory
    {
        private IWarField warField;

        public MoveTacticFactory(IWarField warField)
        {
            this.warField = warField;
        }

        public IMoveTactic CreateMoveTactic(IUnit unit, EnemyUnit enemyUnit)
        {
            Type type = MoveTacticType.GetType(enemyUnit.MoveType);
            // The chosen class must declare a public constructor taking (IUnit, IWarField,
            // EnemyUnit) for this lookup to find it.
            var constructor = type.GetConstructor(new Type[] { typeof(IUnit), typeof(IWarField), typeof(EnemyUnit) });
            var moveTactic = (IMoveTactic)constructor.Invoke(new object[] { unit, warField, enemyUnit });

            return moveTactic;
        }

        public IMoveTactic CreateMoveTactic(IUnit unit, WarFieldEventMasterEntry warFieldEventMaster)
        {
            Type type = MoveTacticType.GetType(warFieldEventMaster.MoveType);
            var constructor = type.GetConstructor(new Type[] { typeof(IUnit), typeof(IWarField), typeof(WarFieldEventMasterEntry) });
            var moveTactic = (IMoveTactic)constructor.Invoke(new object[] { unit, warField, warFieldEventMaster });

            return moveTactic;
        }

        public IMoveTactic CreateMoveTacitc(IUnit unit, uint moveType, IArea targetArea)
        {
            var type = MoveTacticType.GetType(moveType);
            // Same lookup, keyed by the area overload; this is the only path that fills TargetArea
            // in MoveTacticBase.
            var constructor = type.GetConstructor(new Type[] { typeof(IUnit), typeof(IWarField), typeof(IArea) });
            var moveTactic = (IMoveTactic)constructor.Invoke(new object[] { unit, warField, targetArea });

            return moveTactic;
        }
    }
}
