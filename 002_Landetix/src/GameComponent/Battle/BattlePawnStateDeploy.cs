/*
 * Brings a pawn onto the field. On entry it is placed at InitialLocation, faced toward its base
 * and made fully transparent. The coroutine then moves it to BasePosition while fading it in,
 * optionally with an appearance effect, and ends with a wait. A TakeDamage during deployment sends
 * the pawn to Damaged with Defend as the return state and forces full opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 待機ステートへの展開を実行するステート。
    /// </summary>
    public class BattlePawnStateDeploy : BattlePawnState
    {
        /// <summary>
        /// 初期位置.
        /// </summary>
        [SerializeField]
        public Vector3 InitialLocation;
        
        /// <summary>
        /// 登場する演出.
        /// </summary>
        [SerializeField]
        private string AppearanceEffect = string.Empty;
        
        /// <summary>
        /// When set, the pawn keeps its facing while it stops, and AppearanceEffect is emitted at
        /// its position and parented to it so the effect follows the pawn.
        /// </summary>
        [SerializeField]
        public bool IsAppearance;
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateDeploy()
        {
            this.stateName = "Deploy";
        }
            

        /// <summary>
        /// The facing is computed from InitialLocation, not the old position, so it matches the
        /// position set just before it.
        /// </summary>
        protected override void OnBeginState(string previousState)
        {
            //初期位置を設定
            this.pawn.transform.position = this.InitialLocation;
            
            //初期方向を基地に向けておく
            this.pawn.transform.rotation = Quaternion.LookRotation(this.pawn.BasePosition - this.InitialLocation);
            
            //メッシュ不透明度無効化(透明)
            this.pawn.MeshOpacity = 0.0f;
        }
        
        protected override void OnEndState(string nextState)
        {
        }
        
        protected override IEnumerator Coroutine()
        {
            yield return new WaitForSeconds( Random.Range(0f, 0.3f) );
            
            //目的地付近まで移動 + 透明度を修正する
            BattlePawnActionMove move = this.pawn.DoAction<BattlePawnActionMove>();
            move.DestinationPos = this.pawn.BasePosition;
            move.DestinationOuterSize = 0.4f;
            move.DestinationInnerSize = 0.15f;
            move.MoveSpeedMax = 10f;
            move.bSnapDestination = true;
            // A small push along the facing set on entry, which points at the base.
            move.Velocity = this.pawn.transform.forward * 0.1f;
            
            Animation anim = this.pawn.GetComponent<Animation>();
            // The pawn must have an Animation component. Appear becomes the stop animation only
            // when that component has such a clip.
            if( anim["Appear"] != null ){
                move.StopAnimName = "Appear";
            }
            
            if( this.IsAppearance == true ){
                move.bDisableRotationOnStopping = true;
                
                GameObject effect = BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(
                    this.AppearanceEffect,
                    this.pawn.transform.position, Quaternion.identity
                );

                if( effect != null ){
                    effect.transform.parent = this.pawn.transform;
                }
            }
            
            // The loop leaves only when the move is finished and opacity has reached 1. Opacity
            // rises by 1 per unit of DeltaTime, so from 0 it needs about 60 frames at 0.0167 each,
            // and a short move still waits for the fade.
            while( true ){
                if( move.IsFinished() == true &&
                    this.pawn.MeshOpacity >= 1.0f
                ){
                    break;
                }
                
                this.pawn.MeshOpacity += 1f * this.pawn.DeltaTime;
                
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
                // Set after the hand-over so that a pawn hit mid fade-in is shown fully opaque
                // instead of staying partly transparent.
                this.pawn.MeshOpacity = 1.0f;
                
                break;
            }
            
            return true;
        }
    }
}
