/*
 * Holds a pawn while a skill plays. The coroutine waits until SkillActionInstance stops playing,
 * starts a wait, and clears the skill aura flag on the skill's owner squad. SkillActionInstance
 * must be set before entry, because the coroutine reads it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 顕現待機状態.
    /// </summary>
    public class BattlePawnStateInvokeSkill : BattlePawnState
    {
        /// <summary>
        /// 顕現アクション引数.
        /// </summary>
        [SerializeField]
        public BattleSkill SkillActionInstance;
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateInvokeSkill()
        {
        }
        
        protected override void OnBeginState( string previousState )
        {
        }

        protected override IEnumerator Coroutine()
        {
            while( this.SkillActionInstance.IsPlaying == true ){
                yield return null;
            }

            // The wait is started before the squad aura is cleared; both happen in the same frame.
            this.pawn.Wait(false, 0.2f);
            
            this.SkillActionInstance.squadActionInfo.OwnerSquad.SkillAura = false;

            yield break;
        }

        public override bool DoHandleEvent( int eventID )
        {
            return eventID == (int)BattlePawnStateEvID.TakeDamage;
        }
        
        /// <summary>
        /// TakeDamage sends the pawn to Damaged with Defend as the return state. TakeHate goes
        /// straight to Defend. Each target state is looked up on the pawn's state machine, and
        /// nothing happens if it is missing; every event is reported as handled.
        /// </summary>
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
                
            case BattlePawnStateEvID.TakeHate:
                //敵を補足したぞ！！攻撃に移れ！！！
                
                BattlePawnStateDefend nextState = this.pawn.StateMachine.GetState<BattlePawnStateDefend>();
                if( nextState != null ){
                    nextState.GotoThis();
                }
                
                break;
            }
            
            return true;
        }
    }
}
