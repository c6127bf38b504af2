using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle 
{
	/// <summary>
	/// This is the class for battle pawn's melee attack action.
	/// </summary>
	public class BattlePawnActionMelee : BattlePawnActionAttackBase
	{
		/// <summary>
		/// The velocity of the rush.
		/// </summary>
		[SerializeField]	public Vector3 RushVelocity;
		/// <summary>
		/// The name of the anim.
		/// </summary>
		[SerializeField] public string AnimName = "Attack01";
		/// <summary>
		/// The type of the root position.
		/// </summary>
		[SerializeField] public Landetix.GameComponent.Common.RootPositionType RootMotionType = Landetix.GameComponent.Common.RootPositionType.All;
		/// <summary>
		/// The run speed scale.
		/// </summary>
		[SerializeField]	public float runSpeedScale = 1.0f;
		/// <summary>
		/// The disable root motion when finished.
		/// </summary>
		public bool bDisableRootMotionWhenFinished = false;
		/// <summary>
		/// If true, finish when start turn.
		/// </summary>
		public bool bFinishWhenStartTurn = false;
		/// <summary>
		/// The enable attack move.
		/// </summary>
		[SerializeField]	public bool	enableAttackMove = true;

		/// <summary>
		/// True if the turn was started.
		/// </summary>
		private bool bTurnStarted = false;
		
		/// <summary>
		/// Overrided this function to start action.
		/// </summary>
		protected override void BeginAction()
		{
			// With invalid targets, no sound, animation or root motion starts, and IsFinished
			// turns true once AnimName is not playing.
			if( !CheckValidTargetParam() )
			{
				Debug.LogError("target parameter is not valid");
				return;
			}
			
			PlayAttackSE(AttackSEParam.PlayTimming.OnBegin);
			
			// The playback rate is a random 0.95 to 1.05 times runSpeedScale.
			pawn.PlayAnimation( AnimName, 0.0f, 0, Random.Range( 0.95f, 1.05f ) * runSpeedScale );

			pawn.EnableRootMotion(RootMotionType);
			
			if(enableAttackMove)
			{
				// When attack movement is disabled, root motion is still enabled but the pawn is
				// not moved here.
				StartCoroutine("Attack");
			}
		}

		/// <summary>
		/// Overrided this function to end action.
		/// </summary>
		protected override void EndAction()
		{
			if(bDisableRootMotionWhenFinished)
			{
				pawn.DisableRootMotion();
			}
			StopCoroutine("Attack");
		}

		/// <summary>
		/// This function attacks.
		/// </summary>
		protected IEnumerator Attack()
		{
			while(true)
			{
				// move with root motion....
				Vector3 velocity = RushVelocity;
				// On the XZ plane, root motion velocity replaces the rush velocity, while facing
				// still follows RushVelocity.
				if( pawn.RootMotion.positionType == Landetix.GameComponent.Common.RootPositionType.XZ_only )
				{	// replace velocity with it on root motion...
					velocity = pawn.RootMotion.rootVelocity;
				}

				this.transform.rotation = Quaternion.LookRotation(RushVelocity);
				// The velocity is local, so the pawn rotation turns it into world space.
				this.transform.position += this.transform.rotation * velocity * pawn.DeltaTime;

				yield return null;
			}
		}
		
		/// <summary>
		/// This function is the process at the timing of anim event fired.
		/// </summary>
		protected override void OnAnimNotify(string message)
		{
			// アタックする味方を取得する.
			if((null == TargetPawns) || (0 == TargetPawns.Count))
			{
				Debug.LogWarning("Any target pawn isn't set. It needs at least one target pawn.");
				return ;
			}
			
			if("AttackStart" == message)
			{
				// 攻撃態勢に入った音を鳴らす.
				PlayAttackSE(AttackSEParam.PlayTimming.OnSet);
			}
			
			if("AttackHit" == message)
			{
				foreach(BattlePawn targetPawn in TargetPawns)
				{
					BattleDamageInfo info  = CloneGetDamageInfo(targetPawn);
					// The hit direction blends the attacker-to-target direction with the
					// configured damage direction.
					info.Dir = Vector3.Normalize((targetPawn.transform.position-this.transform.position).normalized
									   	  		+ info.Dir);
					info.Slomo = true;
					targetPawn.TakeDamage(info);
				}
				// The shoot sound plays after damage has been dealt to all targets.
				PlayAttackSE(AttackSEParam.PlayTimming.OnShoot);
			}
			if("StartTurn" == message)
			{	// TapSpeedUpMessageSender で作ったイベント.
				bTurnStarted = true;
			}
		}
		
		/// <summary>
		/// Checks this action is finished.
		/// </summary>
		public override bool IsFinished()
		{
			// When bFinishWhenStartTurn is set, the StartTurn event ends the action before the
			// clip finishes.
			if( bFinishWhenStartTurn && isBegun && bTurnStarted )
			{
				return true;
			}
			
			return isBegun && !GetComponent<Animation>().IsPlaying(AnimName);
		}

	} //end of class.
} //end of namespace.
