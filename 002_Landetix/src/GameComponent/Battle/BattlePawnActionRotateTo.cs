/*
 * Turns a pawn on the horizontal plane to face PointToLookAt. BeginAction flattens and normalizes
 * the target direction, then either finishes at once or starts the Rotate coroutine. Rotate turns
 * the pawn a bounded step each frame until it is within 1 degree, then snaps. EndAction stops that
 * coroutine.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionRotateTo : BattlePawnAction
    {
        #region Public Members
        [SerializeField] public Vector3 PointToLookAt;
        [SerializeField] public float RotationSpeed = 10f;
        #endregion Public Members
        #region Protected Members
        Vector3 targetLookAtDir;
        /// <summary>
        /// Angle in degrees below which the pawn counts as facing the target.
        /// </summary>
        float stopRotationAngleTheshold = 1f;
        protected override void BeginAction()
        {
           this.targetLookAtDir = this.PointToLookAt - this.pawn.transform.position;
           this.targetLookAtDir.y = 0f;
           this.targetLookAtDir = UnityEngine.Vector3.Normalize( this.targetLookAtDir );
           float deltaAngle = Vector3.Angle( this.pawn.transform.forward, this.targetLookAtDir );
           // A target directly above or below the pawn, or at its position, normalizes to a
           // near-zero vector. In that case, and for turns under 1 degree, the pawn is set to its
           // BaseLookAtDir instead.
           if( UtilFunc.IsNearyZero( this.targetLookAtDir ) || deltaAngle < stopRotationAngleTheshold )
           {
               // ターゲットの方向と同じ場合は回転しない
               this.pawn.transform.rotation = Quaternion.LookRotation( this.pawn.BaseLookAtDir );
               this.bFinishRotation = true;
               return;
           }

           // Small turns get a lower speed: 30° gives min(6, 10) = 6, and 90° gives min(18, 10) =
           // 10. The result is written back to RotationSpeed. Rotate multiplies it by the pawn's
           // DeltaTime and uses that as the radian limit for RotateTowards.
           this.RotationSpeed = Mathf.Min( deltaAngle * 0.2f, this.RotationSpeed );

           this.StartCoroutine( "Rotate" );

           this.bFinishRotation = false;
           return;
        }
        protected override void EndAction()
        {
            this.StopCoroutine( "Rotate" );
        }
        private IEnumerator Rotate()
        {
            while( true )
            {
                // 目標の方向を向いていたら終了
                if( Vector3.Angle( this.pawn.transform.forward, this.targetLookAtDir ) < this.stopRotationAngleTheshold )
                {
                    // Snaps exactly onto the flattened direction once within the threshold.
                    this.pawn.transform.rotation = Quaternion.LookRotation( this.targetLookAtDir );
                    this.bFinishRotation = true;
                    yield break;
                }

                float deltaTime = this.pawn.DeltaTime;

                // 目標の方向を向くベクトル
                Vector3 lookAt = Vector3.RotateTowards( this.pawn.transform.forward, this.targetLookAtDir,
                    (this.RotationSpeed * deltaTime), 0f );
                // ベクトルから 回転へ その回転を実行させる
                this.pawn.transform.rotation = Quaternion.LookRotation( lookAt );

                yield return null;
            }
        }
        private bool bFinishRotation;
        public override bool IsFinished()
        {
            return this.bFinishRotation;
        }
        #endregion Protected Members
    }
}
