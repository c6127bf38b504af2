/*
 * A move action whose braking ease turns the pawn toward TargetTransform instead of toward the
 * destination; only StopMove differs from BattlePawnActionMove.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionTargetMove : BattlePawnActionMove
    {
        #region Public Members
        [SerializeField] public Transform TargetTransform;
        #endregion Public Members
        #region Protected Members
        /// <summary>
        /// Uses the same timer and lerp toward DestinationPos as the base version. Here velocityDir
        /// turns toward TargetTransform and is applied to the transform each frame, so the pawn
        /// ends at the destination facing the target.
        /// </summary>
        protected override bool StopMove( float deltaTime, Vector3 breakingPos, Vector3 destPosition, float destPointRadius )
        {
            // 満了したかどうかをチェック
            bool isNotBreakDone = true;
            this.elapsedTimeOnBreaking += deltaTime;
            if( this.elapsedTimeOnBreaking > this.breakingTime )
            {
                this.elapsedTimeOnBreaking = this.breakingTime;
                isNotBreakDone = false;
            }

            // 目的地に向いて １フレーム分回転する
            this.velocityDir = Vector3.RotateTowards(
                this.velocityDir,
                this.TargetTransform.position - this.pawn.transform.position,
                Mathf.Deg2Rad * this.RotSpeedMax * deltaTime,
                0f );

            Vector3 newPos = Vector3.Lerp( breakingPos, this.DestinationPos, this.elapsedTimeOnBreaking/this.breakingTime );
            this.pawn.transform.position = newPos;
            this.pawn.transform.rotation = Quaternion.LookRotation( this.velocityDir );
            
            return isNotBreakDone;
        }
        #endregion Protected Members
    }
}
