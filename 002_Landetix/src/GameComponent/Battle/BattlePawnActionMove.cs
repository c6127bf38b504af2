/*
 * Walks a battle pawn to DestinationPos in two phases and reports done only when both the movement
 * and its animation sequence have ended. BeginAction starts three coroutines that share state on
 * this component. MoveCoroutine accelerates and steers the pawn until it touches the outer radius,
 * then eases it onto the destination. RunMotionControl plays the start, run and stop clips and
 * waits on bFinishMove. UpdateSpeedup scales speeds and radii once the pawn's AttackSpeed exceeds
 * 1. EndAction stops all three coroutines and resets the clip speeds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
    public class BattlePawnActionMove : BattlePawnAction
    {
        #region Public Members
        [SerializeField] public Vector3 DestinationPos;
        [SerializeField] public string StartAnimName = "RunStart";
        [SerializeField] public string RunAnimName = "Run01";
        [SerializeField] public string StopAnimName = "Wait01";
        [SerializeField] public float MoveSpeedMax = 3f;
        [SerializeField] public float Accel = 20f;
        [SerializeField] public float RotSpeedMax = 10000f;

        /// <summary>
        /// この範囲に目的地が接触したら、減速を始める
        /// </summary>
        [SerializeField] public float DestinationOuterSize = 1f;
        /// <summary>
        /// この範囲に目的地に到達し、アクション完了となる
        /// </summary>
        [SerializeField] public float DestinationInnerSize = 0.3f;
        /// <summary>
        /// ランモーションの ベースアニメーションが走っているように見えない場合は、
        /// この値を増減してスピードを上げる。
        /// </summary>
        [SerializeField] public float runSpeedScale = 1f;
        /// <summary>
        /// 射撃勢のkrmに標準搭載しているモーションを使用する場合は、
        /// プレファブのアニメーションチェックボケックスをONにしたものを使用する
        /// </summary>
        [SerializeField] public RootPositionType RootMotionType = RootPositionType.CurveAndBone;
        /// <summary>
        /// The getter rebuilds the vector from direction and scalar speed. The setter keeps speed
        /// at least 0.0001. A zero vector keeps that floor speed and points along the transform's
        /// forward, so this setter never leaves velocityDir as a zero vector.
        /// </summary>
        public Vector3 Velocity
        {
            get {
                return this.velocityDir * this.speed;
            }
            set {
                float speed = value.magnitude;
                this.speed = Mathf.Max(speed, 0.0001f);
                this.velocityDir = (speed > 0.0f) ? value.normalized : this.transform.forward;
            }
        }
        [SerializeField] public bool bDisableRootMotionWhenFinished = true;
        /// <summary>
        /// 動作が無効で動かない時間を考慮するのを避けるための畜生回避ワークアラウンド
        /// </summary>
        [SerializeField] public float maxMoveTime = 2f;
        #endregion Public Members
        #region Protected Members
        /// <summary>
        /// Unit direction and scalar speed are kept apart so Move can turn the direction and
        /// accelerate the speed independently. Speed starts at the same 0.0001 floor that the
        /// Velocity setter uses.
        /// </summary>
        protected Vector3 velocityDir = new Vector3( 0.0f, 0.0f, 1.0f );
        protected float speed = 0.0001f;
        /// <summary>
        /// Returns the private moveSpeedScale, which UpdateSpeedup multiplies by AttackSpeed, times
        /// a fixed 1.2. With AttackSpeed 1.5 this gives 1.5 × 1.2 = 1.8.
        /// </summary>
        protected float MoveSpeedScale
        {
            get
            {
                float moveSpeedScale = this.moveSpeedScale * 1.2f;
                return moveSpeedScale;
            }
        }
        /// <summary>
        /// Braking state for StopMove. breakingTime is the length of the final ease,
        /// beginBreakingPos is where the ease starts, and elapsedTimeOnBreaking is how far into it
        /// the pawn is.
        /// </summary>
        protected float breakingTime;
        protected Vector3 beginBreakingPos;
        protected float elapsedTimeOnBreaking;
        /// <summary>
        /// IsFinished needs both flags to be true. MoveCoroutine sets the first and
        /// RunMotionControl sets the second.
        /// </summary>
        protected bool bFinishMove;
        protected bool bFinishAnimation;
        protected override void BeginAction()
        {
            // Keeps inner no larger than outer so the early-arrival test and the braking radius
            // stay ordered. The swap is written back to the fields.
            if( this.DestinationInnerSize > this.DestinationOuterSize )
            {
                float tmp = this.DestinationInnerSize;
                this.DestinationInnerSize = this.DestinationOuterSize;
                this.DestinationOuterSize = tmp;
            }

            // Braking lasts as long as it takes to cross the outer radius at full speed, with a
            // floor of 0.1 s: the defaults give 1 / 3 ≈ 0.33 s. It is computed here, before
            // UpdateSpeedup can widen the radii.
            this.breakingTime = Mathf.Max( 0.1f, this.DestinationOuterSize / this.MoveSpeedMax );
            this.elapsedTimeOnBreaking = 0f;
            this.bFinishMove = false;
            this.bFinishAnimation = false;
            this.isSpeedUpped = false;

            this.pawn.EnableRootMotion( RootMotionType );

            // The coroutines are started by name and ended by EndAction's StopAllCoroutines.
            // MoveCoroutine starts first and runs to its first yield at once, so for a pawn that
            // has already arrived, bFinishMove is set before RunMotionControl checks it.
            this.StartCoroutine( "MoveCoroutine" );
            this.StartCoroutine( "RunMotionControl" );
            this.StartCoroutine( "UpdateSpeedup" );
        }
        protected override void EndAction()
        {
            // 移動モーションの ベースアニメーションの再生スピードを リセットする
            this.pawn.GetComponent<Animation>()[ this.RunAnimName ].speed = 1f;
            // Start and stop clips may be missing from the pawn's Animation, so they are only
            // reset when present.
            if( this.pawn.GetComponent<Animation>()[ this.StartAnimName ] != null )
            {
                this.pawn.GetComponent<Animation>()[ this.StartAnimName ].speed = 1f;
            }
            if( this.pawn.GetComponent<Animation>()[ this.StopAnimName ] != null )
            {
                this.pawn.GetComponent<Animation>()[ this.StopAnimName ].speed = 1f;
            }

            // Root motion is turned off and the root bone reset only when this option is set;
            // otherwise the pawn keeps root motion enabled after the action.
            if( this.bDisableRootMotionWhenFinished )
            {
                if( this.pawn != null )
                {
                    this.pawn.DisableRootMotion();
                    this.pawn.ResetRootBone();
                }
                else
                {
                    Debug.LogWarning( "pawn is null in BattlePawnActionMove::EndAction()" );
                }
            }

            this.StopAllCoroutines();
        }
		public override bool IsFinished()
		{
            return this.bFinishMove && this.bFinishAnimation;
		}
        protected virtual IEnumerator MoveCoroutine()
        {
            // Squared distances avoid a square root. With the default inner size 0.3, the pawn
            // counts as arrived within a squared distance of 0.09.
            float sqrtDistToDest = Vector3.SqrMagnitude( this.DestinationPos - this.pawn.transform.position );
            // すでに目的地に到達している場合は、動く処理は通らないので終了
            if( sqrtDistToDest < this.DestinationInnerSize * this.DestinationInnerSize )
            {
                this.bFinishMove = true;
                yield break;
            }

            float elapsedMoveTime = 0f;

            // Each iteration is one frame of Move, which returns false once the segment it travels
            // touches the outer radius.
            while( this.Move( this.pawn.DeltaTime, this.DestinationPos, this.DestinationOuterSize ) )
            {
                // The timeout counts Time.deltaTime. After maxMoveTime seconds (2 by default) the
                // pawn is placed on the destination and the loop ends.
                elapsedMoveTime += Time.deltaTime;

                if( elapsedMoveTime > this.maxMoveTime )
                {
                    this.pawn.transform.position = this.DestinationPos;
                    break;
                }

                yield return null;
            }

            // When the stopping motion is omitted, the pawn stays where it touched the outer
            // radius. Otherwise it is eased from there to the destination.
            if( !this.bOmitStopingMotion )
            {
                // 停止のイージングを座標補完で行う
                this.beginBreakingPos = this.pawn.transform.position;
                // StopMove returns false on the frame its timer reaches breakingTime, which is
                // when the lerp factor hits 1.
                while( this.StopMove( this.pawn.DeltaTime, this.beginBreakingPos, this.DestinationPos, this.DestinationInnerSize ) )
                {
                    yield return null;
                }
                if( this.bSnapDestination )
                {
                    this.pawn.transform.position = this.DestinationPos;
                }
            }

            this.bFinishMove = true;
            yield break;
        }
        protected virtual IEnumerator RunMotionControl()
        {
            // bFinishMove is already true here when MoveCoroutine found the pawn inside the inner
            // radius, and control goes straight to the stop motion.
            if( !this.bFinishMove )
            {
                if( !this.bOmitStartingMotion )
                {
                    // A random 0 to 0.025 s delay and a 0.95 to 1.05 playback rate give pawns
                    // started in the same frame slightly different timing.
                    float randomWeightTime = UnityEngine.Random.Range( 0f, 0.025f );
                    yield return BattleTapSpeedupUtil.WaitTimeDouble( randomWeightTime );
                    if( this.pawn.GetComponent<Animation>()[ this.StartAnimName ] != null )
                    {
                        this.pawn.PlayAnimation( this.StartAnimName, 0f, 0f, UnityEngine.Random.Range( 0.95f, 1.05f ) * this.runSpeedScale );
                        // Waits for the start clip to end before switching to the run clip.
                        while( this.pawn.GetComponent<Animation>().IsPlaying( this.StartAnimName ) ) 
                        {
                            yield return null;
                        }
                    }
                }

                this.pawn.PlayAnimation( this.RunAnimName, 0f, 0f, UnityEngine.Random.Range( 0.95f, 1.05f ) * this.runSpeedScale );
                // The run clip stays on until MoveCoroutine sets bFinishMove.
                while( !this.bFinishMove )
                {
                    yield return null;
                }
            }

            if( !this.bOmitStopingMotion )
            {
                // Crossfades to the stop clip over 0.2 s and waits about that long before marking
                // the animation half done.
                this.pawn.PlayAnimation( this.StopAnimName, 0.2f, 0f, 1f );
                yield return BattleTapSpeedupUtil.WaitTimeDouble( 0.2f );
            }

            this.bFinishAnimation = true;

            yield break;
        }
        /// <summary>
        /// BeginAction resets this flag, so the speed-up applies at most once per begin.
        /// </summary>
        private bool isSpeedUpped = false;
        private IEnumerator UpdateSpeedup()
        {
            while( true )
            {
                // Polls each frame until AttackSpeed exceeds 1, applies the scaling once, then
                // ends. If AttackSpeed stays at 1 or below, the coroutine keeps polling until
                // EndAction stops it.
                if( this.pawn.AttackSpeed > 1f && !this.isSpeedUpped )
                {
                    this.pawn.GetComponent<Animation>()[ this.RunAnimName ].speed *= pawn.AttackSpeed;
                    if( this.pawn.GetComponent<Animation>()[ this.StartAnimName ] != null )
                    {
                        this.pawn.GetComponent<Animation>()[ this.StartAnimName ].speed *= pawn.AttackSpeed;
                    }
                    if( this.pawn.GetComponent<Animation>()[ this.StopAnimName ] != null )
                    {
                        this.pawn.GetComponent<Animation>()[ this.StopAnimName ].speed *= pawn.AttackSpeed;
                    }
                    // With AttackSpeed 2: maxMoveTime goes 2 → 1, inner 0.3 → 0.6, outer 1 → 2,
                    // and MoveSpeedScale 1.2 → 2.4. breakingTime was already computed and is not
                    // changed.
                    this.maxMoveTime /= this.pawn.AttackSpeed;
                    this.DestinationInnerSize *= pawn.AttackSpeed;
                    this.DestinationOuterSize *= pawn.AttackSpeed;
                    this.moveSpeedScale *= pawn.AttackSpeed;

                    this.isSpeedUpped = true;
                    break;
                }

                yield return null;
            }
            yield break;
        }
        private float moveSpeedScale = 1f;
        /// <summary>
        /// Turns velocityDir toward DestinationPos by at most RotSpeedMax degrees per second of
        /// deltaTime. It accelerates speed by Accel per second up to MoveSpeedMax and steps the
        /// pawn along that direction. Returns true while still moving, and false on the frame the
        /// step reaches the sphere of radius destPointRadius.
        /// </summary>
        protected virtual bool Move( float deltaTime, Vector3 destPosition, float destPointRadius )
        {
            // まだ目的地に到着していない

            // 進行方向を向く
            this.velocityDir = Vector3.RotateTowards(
                this.velocityDir,
                this.DestinationPos - this.pawn.transform.position,
                Mathf.Deg2Rad * this.RotSpeedMax * deltaTime,
                0f);

            // 前進
            this.speed = Mathf.Min( this.speed + this.Accel * deltaTime, this.MoveSpeedMax );
            // Speed trace with defaults: starting from 0.0001 at deltaTime 0.05, speed goes
            // 1.0001, 2.0001, then caps at 3. In Curve root-motion mode the animation's root
            // velocity magnitude replaces this speed.
            float speedFoMove = this.speed;
            if( this.pawn.RootMotion.positionType == RootPositionType.Curve )
            {
                speedFoMove = this.pawn.RootMotion.rootVelocity.magnitude;
            }
            // At speed 3, deltaTime 0.02 and MoveSpeedScale 1.2, the step is 3 × 0.02 × 1.2 =
            // 0.072.
            float moveDist = speedFoMove * deltaTime * this.MoveSpeedScale;
            // 当たり判定
            float distTraveledInFrame = BattlePawn.CheckHitWithSphereAndLine( this.DestinationPos, destPointRadius,
                this.pawn.transform.position, this.pawn.transform.position + this.velocityDir * moveDist );
            // A non-negative result is treated as arrival and used as the distance to advance, so
            // the pawn stops on the sphere's surface rather than taking the full step.
            bool bArrivedInThisFrame = distTraveledInFrame >= 0.0f;
            if( bArrivedInThisFrame )
            {
                this.pawn.transform.position += this.velocityDir * distTraveledInFrame;
                this.pawn.transform.rotation = Quaternion.LookRotation( this.velocityDir );
                return false;
            }
            else
            {
                this.pawn.transform.position += this.velocityDir * moveDist;
                this.pawn.transform.rotation = Quaternion.LookRotation( this.velocityDir ); 
                return true;
            }

        }
        /// <summary>
        /// Inspector switches read by MoveCoroutine and RunMotionControl: snap onto the destination
        /// after the ease, skip the start clip, and skip both the braking ease and the stop clip.
        /// </summary>
        [SerializeField] public bool bSnapDestination = false;
        [SerializeField] public bool bOmitStartingMotion = false;
        [SerializeField] public bool bOmitStopingMotion = false;
        [SerializeField] public bool bDisableRotationOnStopping = false;
        /// <summary>
        /// Advances the braking timer, clamps it at breakingTime, and places the pawn by linear
        /// interpolation from breakingPos to DestinationPos. With breakingTime 0.33 and deltaTime
        /// 0.1, the factors run about 0.3, 0.6, 0.9, then 1 with a false return. velocityDir keeps
        /// turning toward the destination, but this version does not write the transform's
        /// rotation.
        /// </summary>
        protected virtual bool StopMove(
            float deltaTime,
            Vector3 breakingPos,
            Vector3 destPosition,
            float destPointRadius )
        {
            // 満了したかどうかをチェック
            bool isNotBreakDone = true;
            this.elapsedTimeOnBreaking += deltaTime;
            if( this.elapsedTimeOnBreaking > this.breakingTime )
            {
                this.elapsedTimeOnBreaking = this.breakingTime;
                isNotBreakDone = false;
            }

            //========================================================================
            // 回転はそのまま行うが、
            // 座標移動は 始点から終点への イージング補完を行う
            
            // 目的地に向いて １フレーム分回転する
            this.velocityDir = Vector3.RotateTowards(
                this.velocityDir,
                this.DestinationPos - this.pawn.transform.position,
                Mathf.Deg2Rad * this.RotSpeedMax * deltaTime,
                0f );

            Vector3 newPos = Vector3.Lerp( breakingPos, this.DestinationPos, this.elapsedTimeOnBreaking/this.breakingTime ); 
            this.pawn.transform.position = newPos;
            
            return isNotBreakDone;
        }
        protected virtual float IsReachDestination(
            Vector3 destPos, float destPosRadius,
            Vector3 pos, float velocitySpeed, Vector3 velocityDir )
        {
            float dotMovementDir = Vector3.Dot( velocityDir, pos - destPos );
            float squaredLengthToPos = (pos - destPos).sqrMagnitude
                - destPosRadius * destPosRadius;
            float D = dotMovementDir * dotMovementDir - squaredLengthToPos;

            if( squaredLengthToPos < 0.0f )
            {
                // すでに範囲内に入ってしまっている
                return 0.0f;
            }
            else if( D < 0.0f )
            {
                // 将来的にも方向的にも 接触しない あらぬ方向に向いている
                return -1.0f;
            }
            float ft = -dotMovementDir + Mathf.Sqrt( D );
            if( ft < 0.0f || ft > velocitySpeed ) // 接触しない
            {
                return -1.0f;
            }
            return ft;
        }
        #endregion Protected Members

    }
}
