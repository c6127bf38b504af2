using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle 
{
	/// <summary>
	/// Battle pawn action defend.
	/// </summary>
	public class BattlePawnActionDefend : BattlePawnAction
	{
		/// <summary>
		/// Type of the defend.
		/// </summary>
		public DefendType defendType;
		
		/// <summary>
		/// DefenseType.
		/// </summary>		
		public enum DefendType
		{
			/// <summary>
			/// The normal status defend.
			/// </summary>
			Normal	= 0,
			/// <summary>
			/// The overcom fear status defend.
			/// </summary>
			Fear	= 1,
		};

		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction()
		{
			if ( null != pawn )
			{
				// Root motion on the XZ plane supplies the velocity that the start animation loop
				// applies to the position by hand.
				pawn.EnableRootMotion(Landetix.GameComponent.Common.RootPositionType.XZ_only);
			}
			StartCoroutine("Action");
		}
		
		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction()
		{
			if ( null != pawn )
			{
				pawn.DisableRootMotion();
			}
			StopCoroutine("Action");
		}
		
		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			// Defend counts as finished as soon as it has begun; its animations keep running after
			// that.
			return isBegun;
		}

		private IEnumerator Action()
		{
			// starting anime...
			string startAnimeName = GetStartAnimName();
			
			if(false == string.IsNullOrEmpty(startAnimeName) && null != GetComponent<Animation>()[ startAnimeName ])
			{
				// A random playback rate of 0.8 to 1.2 keeps pawns of one squad out of step.
				pawn.PlayAnimation(startAnimeName, 0.2f, 0, Random.Range( 0.8f, 1.2f ) );
				while(true)
				{
					// 移動し過ぎないよう、終了完了まで移動するかは、再生中の状態をチェックします.
					if(false == GetComponent<Animation>().IsPlaying(startAnimeName) )
					{
						break;
					}
					
					// The root velocity is local, so the pawn rotation turns it into world space
					// before it is scaled by the frame time.
					Vector3 moveDistance = pawn.transform.rotation * pawn.RootMotion.rootVelocity * Time.deltaTime;	
					this.transform.position += moveDistance;
					yield return null;
				}
			}
			
			// ...going to loop anime...
			string loopAnimeName = GetLoopAnimeName();
			
			if(false == string.IsNullOrEmpty(startAnimeName) && null != GetComponent<Animation>()[ loopAnimeName ])
			{
				pawn.PlayAnimation(loopAnimeName, 0.0f, 0, Random.Range( 0.8f, 1.2f ) );
			}
		}
		
		
		private string GetStartAnimName()
		{
			string startAnimeName = string.Empty;
			
			// Unknown defend types fall back to the normal animation names.
			switch(defendType)
			{
			case DefendType.Normal:
			default:
 				startAnimeName	= "WaitToReady";
				break;
			
			case DefendType.Fear:
 				startAnimeName	= "WaitToReadyFear";
				break;
			}
			
			return startAnimeName;
		}
		
		private string GetLoopAnimeName()
		{
			string loopAnimeName = string.Empty;
			
			switch(defendType)
			{
			case DefendType.Normal:
			default:
				loopAnimeName	= "Ready";
				break;
				
			case DefendType.Fear:
				loopAnimeName	= "ReadyFear";
				break;
			}
			
			return loopAnimeName;
		}
		
	} //end of class.
} //end of namespace.
