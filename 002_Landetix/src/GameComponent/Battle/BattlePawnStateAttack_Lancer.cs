/*
 * Lancer charge in order: it moves to a point just short of the aimed target and strikes, then
 * turns and runs back to the base position. A closing turn then snaps position but not facing, and
 * the pawn returns to waiting. Each action's end velocity seeds the next. Root motion stays
 * enabled between actions until the closing turn disables it, and OnEndState also turns it off
 * however the state ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack_Lancer : BattlePawnStateAttack_Attribute
	{
		protected override void OnBeginState (string previousPhase)
		{
			base.OnBeginState (previousPhase);
		}

		protected override void OnEndState (string nextPhase)
		{
			pawn.DisableRootMotion ();

			base.OnEndState (nextPhase);
		}

		protected override IEnumerator	Coroutine()
		{
			// ターゲットがいない時は、なぜかここに来ている
			if( pawn.Targets.Count == 0 )
			{
				Debug.LogWarning ( pawn.name + " don't have any target. return to waiting state." );
				pawn.Wait ( false, 0.2f );
				yield break;
			}

			Target ();
			
			// Shared multiplier for the arrival bands and speed scales below.
			float baseSpeed		= 1.2f;

			yield return BattleTapSpeedupUtil.WaitTimeDouble ( UnityEngine.Random.Range(0.0f, 0.1f ) );

			float runSpeedScale	= 2.5f;
			float runBackSpeed	= 3.0f;

			Vector3	velocityCache = Vector3.zero;

			BattlePawn aimingPawn = pawn.TargetsAiming;

			// Position of this pawn in the aimed pawn's Hates list; IndexOf gives -1 when it is
			// absent.
			int	destinationPositionIndex = aimingPawn.Hates.IndexOf( pawn );
			BattlePawnActionTargetMove moveToEnemy = pawn.DoAction<BattlePawnActionTargetMove>();
			moveToEnemy.TargetTransform			= aimingPawn.transform;
			// Top speed between 15 and 20.
			moveToEnemy.MoveSpeedMax			= 15.0f  + UnityEngine.Random.Range(0.0f,5.0f);
			moveToEnemy.Accel					= 30.0f;
			// Arrival bands are 0.3 inner and 0.6 outer.
			moveToEnemy.DestinationInnerSize	= 0.25f * baseSpeed;
			moveToEnemy.DestinationOuterSize	= 0.5f * baseSpeed;
			// Initial speed of 7 to 10 along this state's own forward direction.
			moveToEnemy.Velocity = base.transform.forward * ( 7.0f + UnityEngine.Random.Range (0.0f, 3.0f) );	// 最初に手を抜くことによる加速で高速ダッシュ
			moveToEnemy.runSpeedScale			= baseSpeed * runSpeedScale;
			moveToEnemy.RootMotionType = Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			moveToEnemy.bOmitStopingMotion		= true;
			moveToEnemy.bDisableRootMotionWhenFinished = false;

			if( ( pawn.OwnerSquad != null && pawn.OwnerSquad.IsInvokingSkill() == true )
			   ||( aimingPawn.OwnerSquad != null && aimingPawn.OwnerSquad.WillBeCompletelyDestroyed ) )
			{
				moveToEnemy.StartAnimName = "RunStartShout";
			}

			while (!moveToEnemy.IsFinished ())
			{
				// Recomputed every frame from both pawns' current positions, so the stopping point
				// follows the target.
				moveToEnemy.DestinationPos			= GetDestinationPos( aimingPawn, destinationPositionIndex );
				yield return null;
			}

			velocityCache = moveToEnemy.Velocity;
			
			// bFinishWhenStartTurn hands control to the turn below as soon as the strike reaches
			// its turn.
			BattlePawnActionMelee smachAction = pawn.DoAction<BattlePawnActionMelee>();
			smachAction.RootMotionType			= Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			smachAction.TargetPawns				= pawn.Targets;
			smachAction.DamageInfos				= CopyGetDamamgeInfos();
			smachAction.RushVelocity			= velocityCache;
			smachAction.bDisableRootMotionWhenFinished	= false;
			smachAction.bFinishWhenStartTurn	= true;
			// 1.2 × 2.5 = 3.0, times AttackSpeed.
			smachAction.runSpeedScale			= baseSpeed * runSpeedScale * pawn.AttackSpeed;
			while (!smachAction.IsFinished ())
			{
				yield return null;
			}
			
			velocityCache	= smachAction.RushVelocity;

			Untarget ();
			
			BattlePawnActionTurn turnAction = pawn.DoAction<BattlePawnActionTurn>();
			turnAction.RootPosType		= Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			turnAction.RootRotType		= Landetix.GameComponent.Common.RootRotationType.VERTICAL;
			turnAction.velocity			= velocityCache;
			// Only 1.2 × AttackSpeed, with no extra turn factor.
			turnAction.runSpeedScale	= baseSpeed * pawn.AttackSpeed;
			while (!turnAction.IsFinished ())
			{
				yield return null;
			}
			velocityCache	= turnAction.velocity;

			BattleSoundUtil.PlaySquadDisapper( pawn.OwnerSquad, 0.0f );
			
			// Uses a plain move that snaps onto the destination, with bands of 0.12 and 0.24 and a
			// top speed of 20 to 23.
			BattlePawnActionMove returnToInitialPos = pawn.DoAction<BattlePawnActionMove>();
			returnToInitialPos.DestinationPos			= pawn.BasePosition;
			returnToInitialPos.MoveSpeedMax				= 20.0f  + UnityEngine.Random.Range(0.0f,3.0f);
			returnToInitialPos.DestinationInnerSize		= 0.1f * baseSpeed;
			returnToInitialPos.DestinationOuterSize		= 0.2f * baseSpeed;
			returnToInitialPos.bSnapDestination			= true;
			returnToInitialPos.Velocity					= velocityCache;
			returnToInitialPos.RootMotionType			= Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			returnToInitialPos.runSpeedScale			= baseSpeed * runBackSpeed;
			returnToInitialPos.RotSpeedMax				= 10000.0f;
			returnToInitialPos.bOmitStartingMotion		= true;
			returnToInitialPos.bOmitStopingMotion		= true;
			returnToInitialPos.bDisableRootMotionWhenFinished = false;
			returnToInitialPos.RunAnimName				= "Run02";
			while (!returnToInitialPos.IsFinished ())
			{
				yield return null;
			}
			
			BattlePawnActionTurn turnActionStop = pawn.DoAction<BattlePawnActionTurn>();
			turnActionStop.AnimName				= "MoveBack";
			turnActionStop.RootPosType			= Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			turnActionStop.RootRotType			= Landetix.GameComponent.Common.RootRotationType.VERTICAL;
			turnActionStop.runSpeedScale		= baseSpeed * pawn.AttackSpeed;
			// An exponent of 5 leaves the blend at about 0.031 halfway through the clip.
			// DestinationDir has no effect while bSnapDestinationDir is false, so the facing comes
			// from the animation alone.
			turnActionStop.SnapSpeed			= 0.2f;
			turnActionStop.bSnapDestinationPos 	= true;
			turnActionStop.DestinationPos		= pawn.BasePosition;
			turnActionStop.bSnapDestinationDir 	= false;
			turnActionStop.DestinationDir		= pawn.BaseLookAtDir;
			turnActionStop.bDisableRootMotionWhenFinished = true;
			turnActionStop.velocity = velocityCache;
			while (!turnActionStop.IsFinished ())
			{
				yield return null;
			}
			
			pawn.Wait ( false, 0.0f );
		}

		/// <summary>
		/// ターゲットから自分の方向へ、両者の大きさ分離れた位置を求める
		/// </summary>
		private Vector3	GetDestinationPos( BattlePawn targetPawn, int index)
		{
			// For example, depths of 1.0 and 0.8 put the point 1.8 units from the target on this
			// pawn's side. When both pawns share a position, the direction normalizes to zero and
			// the result is the target's own position.
			float			radius			= targetPawn.BoundingBox.size.z + pawn.BoundingBox.size.z ;
			Vector3			dirBase			= (pawn.transform.position - targetPawn.transform.position).normalized;
			return targetPawn.transform.position + dirBase * radius  * 1.0f;
		}
	}
}
//EOF
