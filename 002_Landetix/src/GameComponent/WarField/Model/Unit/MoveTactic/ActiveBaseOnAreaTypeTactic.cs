/*
 * Supplies a move-rate multiplier that depends on the type of area the unit currently stands on. A
 * shared static table maps area types to rates, and CalcCurrentMoveRate looks up the unit's
 * current area in it. The three constructors only forward their arguments to the base tactic.
 */
using System.Collections.Generic;
using Landetix.Model.WarField;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    /// <summary>
    /// エリアタイプベースで移動する戦術
    /// </summary>
    public class ActiveBaseOnAreaTypeTactic : MoveBaseOnAreaTypeTacticBase
    {
        /// <summary>
        /// Static, so one table serves every instance. Keys are AreaType values cast to uint so
        /// they match the lookup, and Plain gets the full rate of 1.0.
        /// </summary>
        protected static Dictionary<uint, float> MoveRateByAreaType = new Dictionary<uint, float>()
        {
            { (uint)AreaType.Plain, 1.0f},
            { (uint)AreaType.UserCastle, 0.5f},
            { (uint)AreaType.EnemyCastle, 0.5f},
            { (uint)AreaType.Fort, 0.8f},
        };

        public ActiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, Dao.MasterData.WarFieldEventMasterEntry warFieldEventMaster)
            : base(unit, warField, warFieldEventMaster)
        {
        }

        public ActiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, EnemyUnit enemyUnit)
            : base(unit, warField, enemyUnit)
        {
        }

        public ActiveBaseOnAreaTypeTactic(IUnit unit, IWarField warField, IArea targetArea)
            : base(unit, warField, targetArea)
        {
        }

        protected override float CalcCurrentMoveRate()
        {
            var currentArea = unit.CurrentArea;
            // For example, a unit on a castle area moves at 0.5 and one on a fort at 0.8. Any other
            // area type gives 0.
            return MoveRateByAreaType.ContainsKey(currentArea.AreaType) ? MoveRateByAreaType[currentArea.AreaType] : 0;
        }
    }
}
