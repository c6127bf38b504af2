/*
 * Maps the numeric move types stored in master data to movement tactic classes and back. The
 * forward table is fixed, and the reverse table is built from it on first use.
 */
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Unit.MoveTactic
{
    public class MoveTacticType
    {
        /// <summary>
        /// Keys are not contiguous: 4 has no entry, so GetType(4) returns null, as does any code
        /// above 15.
        /// </summary>
        private static Dictionary<uint, Type> typeByMoveType = new Dictionary<uint, Type> {
            { 0, typeof(StayTactic) },
            { 1, typeof(AdvanceTactic) },
            { 2, typeof(AmbushTactic) },
            { 3, typeof(BackTactic) },
            { 5, typeof(MoveRandomTactic) },
            { 6, typeof(MoveRandomAndBattleAdjacentOpponentTactic) },
            { 7, typeof(MoveTowardOpponentTactic) },
            { 8, typeof(BalancedBaseOnAreaTypeTactic) },
            { 9, typeof(ActiveBaseOnAreaTypeTactic) },
            { 10, typeof(PassiveBaseOnAreaTypeTactic) },
            { 11, typeof(MoveTowardFirstOpponentUnitTactic) },
            { 12, typeof(MoveTowardSecondOpponentUnitTactic) },
            { 13, typeof(StepAwayTactic) },
            { 14, typeof(MoveTowardMainOpponentUnitTactic) },
            { 15, typeof(MoveTowardAreaTactic) },
        };
        /// <summary>
        /// Lazily filled inverse of typeByMoveType; stays null until GetMoveType is first called.
        /// </summary>
        private static Dictionary<Type, uint> moveTypeByType;

        public static Type GetType(uint moveType)
        {
            if (!typeByMoveType.ContainsKey(moveType)) return null;

            var type = typeByMoveType[moveType];
            return type;
        }

        public static uint GetMoveType(Type type)
        {
            if (moveTypeByType == null)
            {
                moveTypeByType = new Dictionary<Type, uint>();
                foreach (var pair in typeByMoveType)
                {
                    moveTypeByType[pair.Value] = pair.Key;
                }
            }

            // An unmapped type yields 0, the same code as StayTactic, so a caller cannot tell the
            // two apart from the result alone.
            if (!moveTypeByType.ContainsKey(type)) return 0;

            var moveType = moveTypeByType[type];
            return moveType;
        }

    }
}
