/*
 * Reacts to a hit report. On entry it raises the taken-damage event, and also the killed event
 * when the pawn is already marked WillBeDead. The coroutine then picks one reaction action from
 * DamageInfo and the death flag, waits for it, and either returns to PushBackStateName or kills
 * the pawn after a short random delay. Other states fill DamageInfo and PushBackStateName before
 * switching here, so both fields are this state's input. While the pawn is damaged, further
 * TakeDamage events only raise the damage event again and do not restart the reaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// ダメージ状態.
    /// </summary>
    /// <remarks>
    /// ダメージ報告が入り、対象が死んでいなければ
    /// ダメージ時アニメーションをとり、再び指定されたステートへ戻る。
    /// 対象が死んでいれば、死亡アニメーションを取り、指定時間待機して殺す。
    /// </remarks>
    public class BattlePawnStateDamaged : BattlePawnState
    {
        /// <summary>
        /// ダメージ情報.
        /// </summary>
        [SerializeField]
        public BattleDamageInfo DamageInfo;

        /// <summary>
        /// ダメージのフェーズが終了後移るステート名.
        /// </summary>
        /// <remarks>
        /// ステートに入る時に変更される.
        /// </remarks>
        public string PushBackStateName = string.Empty;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateDamaged()
        {
            this.stateName = "Damaged";
        }

        protected override void OnBeginState( string previousState )
        {
            // A name set by the caller wins, and previousState is used only when the field is
            // empty. Nothing in this class clears the field, so a name stored once is reused on
            // later entries.
            if( string.IsNullOrEmpty(this.PushBackStateName) == true ){
                this.PushBackStateName = previousState;
            }
            
            //何はともあれダメージイベント発生
            BattleEventHandler.Instance.EventPawnTakenDamage(this.pawn, this.DamageInfo);
            
            // WillBeDead is read here and again in the coroutine, so the killed event fires on
            // entry but the pawn itself is only killed after its reaction ends.
            if( this.pawn.WillBeDead == true ){
                // 死亡但し同時にダメージイベント発生させる
                BattleEventHandler.Instance.EventPawnKilled (this.pawn);
            }
        }

        protected override void OnEndState( string nextPhase )
        {
        }

        protected override IEnumerator Coroutine()
        {
            // With no damage info no reaction can be chosen, so the pawn goes straight back to the
            // return state; on this path it is never killed, even if WillBeDead is set.
            if( this.DamageInfo == null ){
                Debug.LogWarning("Damage info is null. Can't react by the hit event.");
                this.pawn.StateMachine.Goto(this.PushBackStateName);
                yield break;
            }
            
            // Stays null when no reaction runs, which happens with a cure on a pawn marked dead;
            // the wait loop below is then skipped and the pawn goes straight to the kill branch.
            BattlePawnAction reactionCache = null;
            // Examples of the choice: BlowOff with WillBeDead set gives the physics blow-off;
            // BlowOff on a living pawn uses the same hit reaction as a normal hit; a normal hit on
            // a pawn marked dead plays the dying action.
            if( this.DamageInfo.IsCureReaction == true ){
                //回復
                
                if( this.pawn.WillBeDead == false ){
                    BattlePawnActionReactCure cureReaction = this.pawn.DoAction<BattlePawnActionReactCure>();
                    cureReaction.DamageInfo = this.DamageInfo;
                    reactionCache = cureReaction;
                }else{
                    Debug.LogWarning("cure reaction is specified althought this pawn is marked as dead.");
                    reactionCache = null;
                }
                
            }else if( this.DamageInfo.BlowOff == true ){
                //吹き飛ばし
                
                if( this.pawn.WillBeDead == true ){
                    //吹き飛ばしながら死ぬ
                    
                    BattlePawnActionBlowOffOnPhysics blowOffReaction = this.pawn.DoAction<BattlePawnActionBlowOffOnPhysics>();
                    blowOffReaction.DamageInfo = this.DamageInfo;
                    reactionCache = blowOffReaction;
                }else{
                    //吹き飛ばされて再び立ち上がる
                    
                    BattlePawnActionReactHit hitReaction = this.pawn.DoAction<BattlePawnActionReactHit>();
                    hitReaction.DamageInfo = this.DamageInfo;
                    reactionCache = hitReaction;
                }
                
            }else{
                //通常被弾アクション
                if( this.pawn.WillBeDead == false ){
                    BattlePawnActionReactHit hitReaction = this.pawn.DoAction<BattlePawnActionReactHit>();
                    hitReaction.DamageInfo = this.DamageInfo;
                    reactionCache = hitReaction;
                }else{
                    BattlePawnActionDying dyingAction = this.pawn.DoAction<BattlePawnActionDying>();
                    dyingAction.DamageInfo = this.DamageInfo;
                    reactionCache = dyingAction;
                }
            }
            
            while( reactionCache != null && reactionCache.IsFinished() == false ){
                yield return null;
            }
            
            // The death flag is checked again after the reaction. A living pawn returns to
            // PushBackStateName; otherwise it waits a random 0 to 0.5 s, drawn for each pawn, and
            // is then killed.
            if( this.pawn.WillBeDead == false ){
                //死んでいないので指定したステートへ戻る
                this.pawn.StateMachine.Goto(this.PushBackStateName);
                
            }else{
                //死ぬ
                yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));	//広がる演出
                this.pawn.Kill();			//殺す
            }
            
            yield break;
        }

        public override bool DoHandleEvent( int eventID )
        {
            return eventID == (int)BattlePawnStateEvID.TakeDamage;
        }
        
        /// <summary>
        /// Every event that reaches this state is reported as handled. A TakeDamage that arrives
        /// mid-reaction raises the damage event for the new hit but leaves the running reaction and
        /// its DamageInfo unchanged.
        /// </summary>
        protected override bool HandleEvent( BattleStateEvParam ev )
        {
            BattlePawnStateEvParam arg = ev as BattlePawnStateEvParam;
            BattlePawnStateEvID evID = (BattlePawnStateEvID)ev.ID;
            
            switch( evID )
            {
            case BattlePawnStateEvID.TakeDamage:
                //通常被弾アクション
                
                BattleEventHandler.Instance.EventPawnTakenDamage(this.pawn, arg.DamageInfo);
                
                break;
            }
            
            return true;
        }
    }
}
