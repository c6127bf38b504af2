/*
 * Plays a turn animation on the pawn and, every frame until that clip stops playing, moves and
 * rotates the pawn by the animation's root motion. It can also blend the pawn's position and
 * facing toward a fixed destination. BeginAction starts the clip and enables root motion. When
 * snapping is on, it also computes the blend duration and the target rotation before starting the
 * Turn coroutine. Turn reads that shared state each frame, and ApplySnap does the blending. The
 * velocity field is rewritten each frame, and the attack states read it afterwards to carry speed
 * into their next action.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnActionTurn : BattlePawnAction
	{
		/// <summary>
		/// Overwritten every frame of Turn with the pawn's forward direction scaled by the root
		/// motion speed, so it holds the last motion once the turn ends.
		/// </summary>
		[SerializeField	]
		public Vector3	velocity				= Vector3.zero;

		[SerializeField	]
		public Landetix.GameComponent.Common.RootPositionType	RootPosType	= Common.RootPositionType.None;
		[SerializeField	]
		public Landetix.GameComponent.Common.RootRotationType	RootRotType	= Common.RootRotationType.HORIZONTAL;

		[SerializeField	]
		public string			AnimName				= "TurnLeft";
		/// <summary>
		/// Shapes the snap curve: the progress fraction is raised to the power 1/SnapSpeed, so 0.1
		/// gives an exponent of 10 and keeps the blend near zero until late. A value of zero or
		/// below falls back to a linear exponent of 1.
		/// </summary>
		[SerializeField	]
		public float			SnapSpeed				= 0.1f;
		[SerializeField	]
		public float			runSpeedScale				= 1.0f;

		/// <summary>
		/// Facing to blend toward when bSnapDestinationDir is set; BeginAction turns it into
		/// destRotation.
		/// </summary>
		[SerializeField	]
		public	Vector3		DestinationDir				= Vector3.zero;
		[SerializeField	]
		public	bool		bSnapDestinationDir			= false;

		[SerializeField	]
		public	Vector3		DestinationPos				= Vector3.zero;
		[SerializeField	]
		public	bool		bSnapDestinationPos			= false;

		/// <summary>
		/// Snap blend duration in seconds; assigned only in BeginAction, and only when a snap flag
		/// is on.
		/// </summary>
		protected	float			breakingTime;			
		protected Quaternion	startRotation;
		protected Quaternion	destRotation;
		protected	float			elapsedTimeOnBreaking;

		public bool				bDisableRootMotionWhenFinished = false;

		protected override void	BeginAction()
		{
			// Playback speed is jittered by plus or minus 5% and scaled by runSpeedScale; a scale
			// of 3.0 gives a speed between 2.85 and 3.15.
			base.pawn.PlayAnimation( AnimName, 0.0f, 0.0f, UnityEngine.Random.Range(0.95f, 1.05f) * runSpeedScale);
			base.pawn.EnableRootMotion ( RootPosType, RootRotType );

			// Captured before any motion so vertical root motion deltas can be rotated by the
			// orientation the turn started from.
			startRotation = pawn.transform.localRotation;

			if( bSnapDestinationPos || bSnapDestinationDir )
			{
				// Falls back to 0.1 s when the clip state is missing or its speed is not positive.
				// Otherwise the blend lasts the clip's playing time; for example, a 1.2 s clip at
				// speed 2.4 gives 0.5 s.
				breakingTime	= 0.1f;
				AnimationState	currentAnimationState	= pawn.GetComponent<Animation> () [AnimName];
				
				if( currentAnimationState != null && currentAnimationState.speed > 0.0f )
				{
					breakingTime	= currentAnimationState.clip.length / currentAnimationState.speed;
				}

				elapsedTimeOnBreaking = 0.0f;

				destRotation	= Quaternion.LookRotation( DestinationDir );
			}

			StartCoroutine( "Turn" );
		}

		protected override void	EndAction()
		{
			if( bDisableRootMotionWhenFinished ){
				pawn.DisableRootMotion ();
			}
			StopCoroutine ( "Turn" );
		}

		protected IEnumerator	Turn()
		{
			while( IsFinished () == false )
			{
				// Progress is capped at breakingTime so the blend fraction reaches exactly 1 and
				// stays there.
				elapsedTimeOnBreaking += pawn.DeltaTime;
				if( elapsedTimeOnBreaking > breakingTime ) elapsedTimeOnBreaking = breakingTime;

				// Example: 0.25 s into a 0.5 s blend with SnapSpeed 0.1 gives 0.5^10, about 0.001.
				// If breakingTime is still zero because no snap flag was set, 0/0 yields NaN,
				// which the next line resets to 0.
				float lerpWait				= Mathf.Pow( elapsedTimeOnBreaking / breakingTime, SnapSpeed > 0.0f ? 1.0f / SnapSpeed : 1.0f );

				if( float.IsNaN( lerpWait ) ) lerpWait = 0.0f;
				lerpWait					= Mathf.Clamp01( lerpWait );

				if( pawn.RootMotion.positionType == Common.RootPositionType.VERTICAL )
				{
					Vector3 deltaPos = pawn.RootMotion.rootVelocity * pawn.DeltaTime;
					if( pawn.RootMotion.rotationType == Common.RootRotationType.VERTICAL )
					{
						deltaPos = startRotation * deltaPos;
					}
					// The root motion step is scaled by 1 - lerpWait, so it fades out as the snap
					// takes over.
					pawn.transform.localPosition += deltaPos * (1.0f - lerpWait );
				}

				if( pawn.RootMotion.rotationType == Common.RootRotationType.VERTICAL )
				{
					// Root rotation accumulates onto the current rotation every frame.
					pawn.transform.localRotation *= pawn.RootMotion.rootRotation;
				}

				// Runs every frame, so the partial blends compound toward the destination.
				ApplySnap( lerpWait );

				velocity					= pawn.transform.forward * pawn.RootMotion.rootVelocity.magnitude;

				yield return null;
			}

			// A final full-weight snap lands exactly on the destination once the clip has stopped.
			ApplySnap( 1.0f );

			yield break;
		}

		/// <summary>
		/// Moves from the current transform toward the destination by lerpWait. Repeated calls
		/// converge on the destination, and with neither flag set the call changes nothing.
		/// </summary>
		private void	ApplySnap( float lerpWait )
		{
			if( bSnapDestinationPos )
			{
				Vector3	Locus	= Vector3.Lerp( this.transform.position, DestinationPos, lerpWait );

				this.transform.position	= Locus;
			}

			if( bSnapDestinationDir )
			{
				Quaternion	Locus	= Quaternion.Slerp( pawn.transform.rotation, destRotation, lerpWait );

				this.transform.rotation	= Locus;
			}
		}

		public override bool	IsFinished()
		{
			// Done only once the action has begun and the named clip is no longer playing on the
			// pawn's Animation component.
			return isBegun && pawn.GetComponent<Animation> ().IsPlaying ( AnimName ) == false;
		}
	}
}



//EOF
