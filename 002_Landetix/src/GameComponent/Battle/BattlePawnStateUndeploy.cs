/*
 * Removes a pawn from the field. After a random 0 to 0.3 s delay it moves toward movePoint at up
 * to speed 10 while fading out, then hides the pawn and reports to onDisappeared with bDestroy.
 * Leaving the state restores full opacity, and restores visibility as well if the fade had
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// 退却時に実行するステート.
    /// </summary>
    public class BattlePawnStateUndeploy : BattlePawnState
    {
        /// <summary>
        /// 最終目的地.
        /// </summary>
        [SerializeField]
        public Vector3 movePoint;

        /// <summary>
        /// 退却完了時にコールバックを返す。
        /// 
        /// 引数:
        /// [BattlePawn]               完了時に消える予定のポーン
        /// [BattleState.Undeploy.bDestroy] 返却直前にポーン側で破棄するかのフラグ.
        /// </summary>
        public System.Action<BattlePawn, bool> onDisappeared;
        
        /// <summary>
        /// Only passed on to onDisappeared; nothing in this class destroys the pawn.
        /// </summary>
        public bool bDestroy = true;
        
        /// <summary>
        /// 退却完了したら消す処理が終わったかどうか確認す。
        /// </summary>
        private bool bFinishDisappearing;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public BattlePawnStateUndeploy()
        {
            this.stateName = "Undeploy";
        }
        
        protected override void OnBeginState( string previousState )
        {
            this.bFinishDisappearing = false;
        }
        
        protected override void OnEndState(string nextState)
        {
            // The null check covers a pawn that is already gone when the state ends. A pawn that
            // leaves mid-fade gets opacity 1 back, but its visibility is left unchanged.
            if( this.pawn != null ){
                this.pawn.MeshOpacity = 1f;
                if( this.bFinishDisappearing == true ){
                    this.pawn.Visibility = true;
                }
            }
        }

        protected override IEnumerator Coroutine()
        {
            yield return new WaitForSeconds( Random.Range(0f, 0.3f) );
            
            //目的地付近まで移動
            BattlePawnActionMove move = this.pawn.DoAction<BattlePawnActionMove>();
            move.DestinationPos = this.movePoint;
            move.MoveSpeedMax = 10f;
            
            // The loop ends only when the move is done and opacity is at or below 0, so a pawn
            // that reaches movePoint early still waits about one second of pawn time for the fade.
            while( true ){
                if( move.IsFinished() == true &&
                    this.pawn.MeshOpacity <= 0.0f
                ){
                    break;
                }
                
                this.pawn.MeshOpacity -= 1f * this.pawn.DeltaTime;
                
                yield return null;
            }
            
            this.bFinishDisappearing = true;
            this.pawn.Visibility = false;
            
            if( this.onDisappeared != null ){
                this.onDisappeared(this.pawn, this.bDestroy);
            }
            
            yield break;
        }
    }
}
