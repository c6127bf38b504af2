using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Action of dead.
	/// </summary>
	public class BattlePawnActionDead : BattlePawnAction
	{
		/// <summary>
		/// The was finished.
		/// </summary>
		private bool bFinished;
		
		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction()
		{
			bFinished = false;
			StartCoroutine("DeadAction");
		}

		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction()
		{
			StopCoroutine("DeadAction");
		}

		/// <summary>
		/// The process for dying.
		/// </summary>
		private IEnumerator DeadAction()
		{
			while(pawn.MeshOpacity > 0.0f)
			{
				// Opacity falls by 2 per second of pawn time, so a fade from 1 takes 0.5 s.
				pawn.MeshOpacity -= 2.0f * pawn.DeltaTime;
				yield return null;
			}
			
			// The animation is stopped and the pawn hidden only once it is fully transparent.
			GetComponent<Animation>().Stop();
			pawn.Visibility = false;
			
			bFinished = true;
		}

		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			return isBegun && bFinished;
		}
	} // end of class.

} //end of namespace.
