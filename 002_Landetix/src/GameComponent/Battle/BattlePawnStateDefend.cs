/*
 * Guard behaviour: the pawn may first turn to its first hated foe, then holds a defend pose,
 * normal or fearful if it is marked to die, until its hate list is empty. After that it walks back
 * to BasePosition and waits. A TakeDamage event hands over to Damaged with Defend as the return
 * state, so repeated hits move the pawn back and forth between the two states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnStateDefend : BattlePawnState
    {
        /// <summary>
        /// Cleared when the state is entered from Damaged. Nothing in this class sets it back to
        /// true, so once it is cleared the turn step is skipped on every later entry.
        /// </summary>
        public bool IsRotateTowardTargets = true;
        
        public BattlePawnStateDefend()
        {
            this.stateName = "Defend";
        }

        protected override void OnBeginState( string previousPhase )
        {
            if( previousPhase == "Damaged" ){
                IsRotateTowardTargets = false;
            }
        }

        protected override void OnEndState( string nextPhase )
        {
        }

        protected override IEnumerator Coroutine()
        {
            // The turn first waits a random 0 to 0.5 s and then looks only at Hates[0]; with an
            // empty hate list no turn happens.
            if( this.IsRotateTowardTargets == true ){
                yield return new WaitForSeconds( Random.Range(0f, 0.5f) );
                
                if( this.pawn.Hates.Count > 0 ){
                    BattlePawnActionRotateTo lookAt = this.pawn.DoAction<BattlePawnActionRotateTo>();
                    lookAt.PointToLookAt = this.pawn.Hates[0].transform.position;
                    while( lookAt.IsFinished() == false ){
                        yield return null;
                    }
                }
            }
            
            BattlePawnActionDefend defendAction = this.pawn.DoAction<BattlePawnActionDefend>();
            defendAction.defendType = BattlePawnActionDefend.DefendType.Normal;
            if(this.pawn.WillBeDead){
                defendAction.defendType = BattlePawnActionDefend.DefendType.Fear;
            }
            
            // The defend action keeps running while the pawn still has hated foes; the pawn leaves
            // the pose only when that list becomes empty.
            while( this.pawn.Hates.Count > 0 ){
                yield return null;
            }
            
            //帰巣本能
            BattlePawnActionMove moveToBase = this.pawn.DoAction<BattlePawnActionMove>();
            moveToBase.DestinationPos = this.pawn.BasePosition;
            moveToBase.MoveSpeedMax = 6f + Random.Range(0f, 1f);
            moveToBase.DestinationOuterSize = 4f;
            moveToBase.DestinationInnerSize = 0.5f;
            moveToBase.bSnapDestination = true;
            
            // The start direction is the flat unit vector toward the base. For example, a base at
            // (10,0,0) seen from (4,3,0) gives (6,-3,0), which becomes (1,0,0) once y is zeroed. A
            // pawn directly above its base gets a zero vector.
            Vector3 initialVelocity = this.pawn.BasePosition - this.pawn.transform.position;
            initialVelocity.y = 0f;
            moveToBase.Velocity = initialVelocity.normalized;
            
            while( moveToBase.IsFinished() == false ){
                yield return null;
            }
            
            this.pawn.Wait(true, 0.2f);
            
            yield break;
        }
        
        public override bool DoHandleEvent( int eventID )
        {
            return eventID == (int)BattlePawnStateEvID.TakeDamage;
        }
        
        protected override bool HandleEvent( BattleStateEvParam ev )
        {
            BattlePawnStateEvParam arg = ev as BattlePawnStateEvParam;
            BattlePawnStateEvID evID = (BattlePawnStateEvID)ev.ID;
            
            switch( evID )
            {
            case BattlePawnStateEvID.TakeDamage:
                //ダメージ状態へ
                
                BattlePawnStateDamaged damagedState = this.pawn.StateMachine.GetState<BattlePawnStateDamaged>();
                if( damagedState != null ){
                    damagedState.DamageInfo = arg.DamageInfo;
                    damagedState.PushBackStateName = "Defend";
                    damagedState.GotoThis();
                }
                
                break;
            }
            
            return true;
        }
    }
}
