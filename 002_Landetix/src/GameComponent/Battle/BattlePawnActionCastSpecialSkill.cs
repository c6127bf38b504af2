using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle 
{
	/// <summary>
	/// Battle pawn action cast special skill.
	/// </summary>
	public class BattlePawnActionCastSpecialSkill : BattlePawnAction
	{
		/// <summary>
		/// The cast time.
		/// </summary>
		[SerializeField]	public float CastTime = 0.5f;
		/// <summary>
		/// The elapsed time.
		/// </summary>
		private float elapsedTime;
		
		/// <summary>
		/// Indicated the finished or not.
		/// </summary>
		private bool bFinished;
		
		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction()
		{
			elapsedTime		= 0;
			bFinished		= false;
			StartCoroutine("CastSpecialSkillCoroutine");
		}
		
		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction()
		{
			StopCoroutine("CastSpecialSkillCoroutine");
		}
		
		/// <summary>
		/// Determines whether this instance is finished.
		/// </summary>
		public override bool IsFinished()
		{
			return bFinished;
		}
		
		/// <summary>
		/// This function is processing the cast special skill.
		/// </summary>
		private IEnumerator CastSpecialSkillCoroutine()
		{
			string castStartAnim	= "CastSpecialStart";
			// Every cast clip is played at the pawn's attack speed.
			pawn.PlayAnimation(castStartAnim, 0.2f, 0, pawn.AttackSpeed);
			// Waiting one frame lets IsPlaying see the newly started clip.
			yield return null;
			
			while(pawn.GetComponent<Animation>().IsPlaying(castStartAnim))
			{
				yield return null;
			}
	
			string loopAnim		= "CastSpecialLoop";
			pawn.PlayAnimation(loopAnim, 0.2f, 0, pawn.AttackSpeed);
			
			// Elapsed time is scaled by AttackSpeed, so the loop lasts CastTime / AttackSpeed; for
			// example, 0.5 at speed 2 lasts 0.25 s.
			while(elapsedTime < CastTime)
			{
				float deltaTime = Time.deltaTime;
				
				// 攻撃速度に関係なくキャストできるように、キャスト時間にも攻撃速度をかける
				deltaTime *= pawn.AttackSpeed;
				
				// accumlate a elapsed time...
				elapsedTime	+= deltaTime;
				
				yield return null;
			}
			
			string castAnim		= "CastSpecialAttack";
			pawn.PlayAnimation(castAnim, 0.2f, 0, pawn.AttackSpeed);
			yield return null;
			
			while(pawn.GetComponent<Animation>().IsPlaying(castAnim))
			{
				yield return null;
			}
			
			bFinished			= true;
		}
	}//end of class.
} //end of namespace.
