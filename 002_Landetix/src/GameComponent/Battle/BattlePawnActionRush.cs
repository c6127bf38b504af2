/*
 * An attack that drives the pawn along RushVelocity while its attack clip plays. BeginAction
 * checks targets, plays the begin sound and the clip, and enables root motion. When
 * enableAttackMove is set, it also starts the Attack coroutine, which moves the pawn each frame.
 * Animation events then play sounds and damage every target. The action finishes when the clip
 * stops.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionRush : BattlePawnActionAttackBase
    {
        [SerializeField] public string AnimName = "Attack01";
        [SerializeField] public Vector3 RushVelocity;
        [SerializeField] public float runSpeedScale = 1f;
        public bool bDisableRootMotionWhenFinished = false;
        [SerializeField] public bool enableAttackMove = true;
        public RootPositionType RootMotionType = RootPositionType.CurveAndBone;

        #region Implement BattlePawnAction
        protected override void BeginAction()
        {
            if( !this.CheckValidTargetParam() )
            {
                Debug.LogError( "target parameter is not valid" );
                return;
            }

            // A near-zero velocity is replaced with the pawn's forward at 1 unit per second, so
            // the movement and the hit direction have a direction.
            if( this.RushVelocity.sqrMagnitude < 0.0001f )
            {
                this.RushVelocity = this.pawn.transform.forward * 1f;
            }

            this.PlayAttackSE( AttackSEParam.PlayTimming.OnBegin );

            this.pawn.PlayAnimation( this.AnimName, 0f, 0f,
                            UnityEngine.Random.Range( 0.95f, 1.05f ) * this.runSpeedScale );

            this.pawn.EnableRootMotion( RootMotionType );

            if(enableAttackMove) StartCoroutine( "Attack" );
        }
        protected override void EndAction()
        {
            // Root motion stays enabled after the action unless this option is set.
            if( this.bDisableRootMotionWhenFinished == true )
            {
                this.pawn.DisableRootMotion();
            }
            StopCoroutine( "Attack" );
        }
        protected IEnumerator Attack()
        {
            while( true )
            {
                Vector3 velocity = this.RushVelocity;
                if( this.pawn.RootMotion.positionType == RootPositionType.Curve )
                {
                    // In Curve mode the rush never outpaces the animation's root velocity. A
                    // RushVelocity of length 5 with root speed 3 moves at 3 along RushVelocity's
                    // direction.
                    float speed = Mathf.Min( this.RushVelocity.magnitude, this.pawn.RootMotion.rootVelocity.magnitude );
                    velocity = RushVelocity.normalized * speed;
                }

                this.pawn.transform.position += velocity * this.pawn.DeltaTime;

                // LookRotation is only given a non-zero vector; a zero velocity keeps the current
                // facing.
                if( velocity != Vector3.zero )
                {
                    this.pawn.transform.rotation = Quaternion.LookRotation( velocity );
                }

                yield return null;
            }
        }
        public override bool IsFinished()
        {
            return this.isBegun && 
                !this.pawn.GetComponent<Animation>().IsPlaying( this.AnimName );
        }
        #endregion Implement BattlePawnAction

        protected override void OnAnimNotify( string message )
        {
            if( message == "AttackStart" )
            {
                this.PlayAttackSE( AttackSEParam.PlayTimming.OnSet );
            }
            if( message == "AttackHit" )
            {
                // Each target gets its own cloned damage info. Its direction is blended with the
                // rush direction, so rush (1,0,0) and Dir (0,0,1) give about (0.71, 0, 0.71), and
                // Slomo is forced on.
                foreach( var pawn in this.TargetPawns )
                {
                    var damageInfo = CloneGetDamageInfo( pawn );
                    damageInfo.Dir = UnityEngine.Vector3.Normalize( this.RushVelocity.normalized + damageInfo.Dir );
                    damageInfo.Slomo = true;

                    pawn.TakeDamage( damageInfo );
                }
                this.PlayAttackSE( AttackSEParam.PlayTimming.OnShoot );
            }
        }
    }
}
