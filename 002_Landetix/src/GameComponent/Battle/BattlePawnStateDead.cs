/*
 * On entry it starts the pawn's dead action; this class adds no coroutine or event handling of its
 * own.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// Battlepawnステート遷移：死亡、攻撃対象から外す処理を実行.
    /// </summary>
    public class BattlePawnStateDead : BattlePawnState
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateDead()
        {
            this.stateName = "Dead";
        }

        protected override void OnBeginState( string previousPhase )
        {
            this.pawn.DoAction<BattlePawnActionDead>();
        }

        protected override void OnEndState( string nextPhase )
        {
        }
    }
}
