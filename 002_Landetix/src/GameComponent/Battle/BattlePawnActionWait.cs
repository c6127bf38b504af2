/*
 * Keeps an idle pawn playing its wait animation, sometimes swapping in a secondary idle clip, and
 * can turn it back toward its base facing. BeginAction starts both coroutines, and EndAction stops
 * them. UpdateWaitingAnimation counts loops through isAnimationLooped, which also rewinds the
 * looping clip's normalized time. UpdateRotate ends itself once the facing is within the threshold
 * angle.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnActionWait : BattlePawnAction
	{
		[SerializeField	]
		public	string			AnimName				= "Wait01";
		[SerializeField	]
		public	string			AnimNameSub				= "Wait02";
		[SerializeField	]
		public float			crossfadeTime			= 0.2f;
		/// <summary>
		/// Percent chance of switching to the sub clip, checked against a random integer from 1 to
		/// 100; 20 succeeds on rolls 1 to 20.
		/// </summary>
		[SerializeField	]
		public int				subAnimeProb			= 20;
		[SerializeField	]
		public int				minLoopInterval			= 2;
		[SerializeField	]
		public bool				isRotateDefautlDir		= true;
		[SerializeField	]
		public float			stopRotationAngleTheshold = 1.0f;
		[SerializeField	]
		public float			RotationSpeed			= 10.0f;

		// Private members
		private AnimationState	currentAnimationState;
		/// <summary>
		/// Loops completed since the main clip was last chosen.
		/// </summary>
		private int				currentLoopTimes;

		protected override void	BeginAction()
		{
			pawn.PlayAnimation ( AnimName, crossfadeTime, 0.0f, UnityEngine.Random.Range(0.8f, 1.2f) );
			currentAnimationState	= pawn.GetComponent<Animation>()[AnimName];
			currentLoopTimes	= 0;
			StartCoroutine ( "UpdateWaitingAnimation" );
			if( isRotateDefautlDir )
				StartCoroutine ( "UpdateRotate" );
		}
		
		protected override void	EndAction()
		{
			StopCoroutine ( "UpdateWaitingAnimation" );
			StopCoroutine ( "UpdateRotate" );
		}

		private IEnumerator	UpdateWaitingAnimation()
		{
			while(true)
			{
				if( isAnimationLooped() )
				{
					currentLoopTimes ++;
					// The sub clip must differ from the current state, so it is never picked twice
					// in a row. Choosing the main clip resets the counter. Choosing the sub clip
					// does not, so the sub clip's next reported loop brings the main clip straight
					// back.
					if( currentLoopTimes >= minLoopInterval )
					{
						string nextAnime = AnimName;
						if( pawn.GetComponent<Animation>()[AnimNameSub] != null
							&& currentAnimationState != pawn.GetComponent<Animation>()[AnimNameSub]
							&& subAnimeProb >= UnityEngine.Random.Range(1,101) ){
							nextAnime	= AnimNameSub;
						}else{
							currentLoopTimes	= 0;
						}

						pawn.PlayAnimation( nextAnime, 0.05f, 0.0f, UnityEngine.Random.Range(0.8f, 1.2f) );
						currentAnimationState = pawn.GetComponent<Animation>()[nextAnime];
					}
				}

				yield return null;
			}
		}

		private IEnumerator UpdateRotate()
		{
			// UpdateRotate
			while(true)
			{
				// Once within the threshold angle in degrees, the rotation is set exactly to the
				// base direction and the coroutine ends.
				if( Vector3.Angle( pawn.transform.forward, pawn.BaseLookAtDir ) < stopRotationAngleTheshold )
				{
					pawn.transform.rotation	= Quaternion.LookRotation( pawn.BaseLookAtDir );
					yield break;
				}

				float deltaTime		= pawn.DeltaTime;
				// Turns by at most RotationSpeed × deltaTime radians per frame; 10 × 0.016 is 0.16
				// rad, about 9 degrees, with no change in vector length.
				Vector3 lookAt		= Vector3.RotateTowards(pawn.transform.forward,  pawn.BaseLookAtDir, RotationSpeed * deltaTime, 0.0f );
				pawn.transform.rotation	= Quaternion.LookRotation( lookAt );
				yield return null;
			}
		}

		private	bool	isAnimationLooped()
		{
			// Counts a loop only for a fully weighted looping clip whose normalized time has
			// passed 1. It then keeps just the fractional part, for example 1.3 becomes 0.3, so
			// the same loop is not counted again on the next frame.
			if( currentAnimationState != null
			    && currentAnimationState.wrapMode == WrapMode.Loop
				&& currentAnimationState.weight >= 1.0f
				&& currentAnimationState.normalizedTime > 1.0f ) {
				currentAnimationState.normalizedTime	= 
					currentAnimationState.normalizedTime - (int)currentAnimationState.normalizedTime;
				return true;
			}
			return false;
		}
	};
}






//EOF
