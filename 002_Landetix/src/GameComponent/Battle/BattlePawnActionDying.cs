using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Battle;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// This is a action for battle pawn to be dying.
	/// </summary>
	public class BattlePawnActionDying : BattlePawnAction
	{
		/// <summary>
		/// Infomation of the damage.
		/// </summary>
		[SerializeField]	public BattleDamageInfo DamageInfo = null;
		/// <summary>
		/// Name of the anim.
		/// </summary>
		[SerializeField]	private string animName;

		/// <summary>
		/// This function is processed when the dying action is started.
		/// </summary>
		protected override void BeginAction ()
		{
			// GetAnimName always returns a name, so a death clip is requested every time.
			animName = GetAnimName(DamageInfo);
			
			if(string.Empty != animName)
			{
				pawn.PlayAnimation(animName,0.05f,0.05f,1.0f);
			}
			
			// Slow motion is applied to the attacker, when there is one, and to this pawn alike.
			if(DamageInfo.Slomo)
			{
				if(DamageInfo.From)
				{
					DamageInfo.From.Slomo(0.05f, 0.1f);
				}
				pawn.Slomo(0.05f, 0.1f);
			}
			
			// 倒れた音を鳴らす
			StartCoroutine("PlayDownSE");
		}

		/// <summary>
		/// This function is processed when the dying action is ended.
		/// </summary>
		protected override void EndAction ()
		{
			StopCoroutine("PlayDownSE");
		}

		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			// The action finishes when the chosen death clip stops playing.
			return isBegun && !GetComponent<Animation>().IsPlaying(animName);
		}

		/// <summary>
		/// This function plays the falling sound effect.
		/// </summary>
		protected IEnumerator PlayDownSE()
		{
			// そのままanimName(倒れるモーション)が再生し終わるのを待つのではなく、.
			// すこし残り時間がある時点で、一番最初に倒れた音を鳴らす(誰が鳴らしても一番最初のみ).
			AnimationState state = GetComponent<Animation>()[animName];
			// When the clip is missing, the fall sound is not delayed.
			if(null != state)
			{
				// The fall sound waits until 75% of the death clip has played.
				while(state.normalizedTime < .75f)
				{
					yield return null;
				}
			}

			// 一番最初に倒れた音を鳴らす
			if((null != pawn.OwnerSquad) && 
				 pawn.OwnerSquad.IsPlaiedDownSE == false)
			{
				// Only the first pawn of a squad to reach this point plays the fall sound, because
				// the flag is shared on the squad.
				float delayToPlaySound = 0;
				BattleSoundUtil.PlaySquadDown(pawn.OwnerSquad, delayToPlaySound);
				pawn.OwnerSquad.IsPlaiedDownSE = true;
			}
		}

		/// <summary>
		/// This function gets a name of the pose to play the anim.
		/// </summary>
		private string GetAnimName(BattleDamageInfo dInfo)
		{
			// defalut is ...
			string name = "DamageToDead";
			
			// direction of damage...
			if( Vector3.Dot(dInfo.Dir, this.transform.forward) < 0.0f )
			{
				// A damage direction against the pawn's forward means the hit came from the front.
				if(null != GetComponent<Animation>()["DamageToDeadOnFace"])
				{
					name = "DamageToDeadOnFace";
				}
			}
			else
			{
				if(null != GetComponent<Animation>()["DamageToDeadOnBack"])
				{
					name = "DamageToDeadOnBack";
				}
			}
			
			// Rider damage overrides the facing-based choice whenever a Crash clip exists.
			if(PawnAttribute.Rider == dInfo.PawnType)
			{
				if(null != GetComponent<Animation>()["Crash"])
				{
					name = "Crash";
				}
			}
			
			return name;
		}

	} // end of class.

} //end of namespace.
