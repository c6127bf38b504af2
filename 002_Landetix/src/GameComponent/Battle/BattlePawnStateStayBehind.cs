/*
 * Freezes a pawn in place. On entry it stops any action, poses the pawn at the first frame of
 * Wait01 by sampling that clip alone at full weight, then switches off the Animation component and
 * any root motion so the pose stays still. Leaving turns the Animation component back on, but root
 * motion is not turned back on here.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// BattlePawnステート遷移：待機.
    /// </summary>
    public class BattlePawnStateStayBehind : BattlePawnState
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateStayBehind()
        {
            this.stateName = "StayBehind";
        }
        
        protected override void OnBeginState(string previousState)
        {
            this.pawn.StopAction();
            
            this.pawn.GetComponent<Animation>().Stop();
            
            // The pawn must have a Wait01 clip; otherwise state is null and the next line throws.
            AnimationState state = this.pawn.GetComponent<Animation>()["Wait01"];
            state.enabled = true;
            state.normalizedTime = 0.0f;
            state.weight = 1.0f;
            this.pawn.GetComponent<Animation>().Sample();
            state.enabled = false;
            
            this.pawn.GetComponent<Animation>().enabled = false;
            
            if( this.pawn.RootMotion != null ){
                this.pawn.RootMotion.enabled = false;
            }
        }
        
        protected override void OnEndState(string nextState)
        {
            this.pawn.GetComponent<Animation>().enabled = true;
        }
    }
}
