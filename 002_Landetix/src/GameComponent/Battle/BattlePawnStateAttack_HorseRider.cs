/*
 * Cavalry charge with five actions in order: a horse move to the aimed target, a rush through the
 * targets, a turn, a run back to the base position, and a closing turn. The closing turn snaps
 * onto the base position and facing before the pawn returns to waiting. Each action's end velocity
 * is handed to the next so speed carries over. Root motion stays enabled between actions until the
 * closing turn disables it. OnEndState also disables it whenever the state ends, including partway
 * through.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack_HorseRider : BattlePawnStateAttack_Attribute
	{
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
			

			// Random start delay of 0 to 0.1 s.
			yield return BattleTapSpeedupUtil.WaitTimeDouble ( UnityEngine.Random.Range(0.0f, 0.1f ) );

			// These factors multiply into each action's runSpeedScale; the approach runs at 1.2 ×
			// 2.5 = 3.0 and the return at 1.2 × 3.0 = 3.6.
			float baseSpeed		= 1.2f;
			float runSpeed		= 2.5f;
			float turnSpeed		= 1.25f;
			float runBackSpeed	= 3.0f;
			float turnBackSpeed	= 2.5f;
			
			Vector3	velocityCache = Vector3.zero;
			
			BattlePawnActionHorseMove moveToEnemy = pawn.DoAction<BattlePawnActionHorseMove>();
			// Top speed between 20 and 25.
			moveToEnemy.MoveSpeedMax = 20.0f + UnityEngine.Random.Range( 0.0f, 5.0f );
			moveToEnemy.RotSpeedMax = 10000.0f;
			moveToEnemy.Accel = 50.0f;
			// Arrival bands are 1.2 inner and 4.8 outer.
			moveToEnemy.DestinationInnerSize = 1.0f * baseSpeed ;
			moveToEnemy.DestinationOuterSize = 4.0f * baseSpeed ;
			moveToEnemy.Velocity = pawn.transform.forward * UnityEngine.Random.Range(10.0f, 15.0f);	// 最初に手を抜くことによる加速で高速ダッシュ
			moveToEnemy.runSpeedScale = baseSpeed * runSpeed;
			moveToEnemy.RootMotionType = Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			moveToEnemy.bOmitStopingMotion = true;
			moveToEnemy.bDisableRootMotionWhenFinished = false;

			BattlePawn aimingPawn = pawn.TargetsAiming;

			// The shouting start is used when the own squad is invoking a skill or the aimed
			// target's squad will be completely destroyed.
			if( ( pawn.OwnerSquad != null && pawn.OwnerSquad.IsInvokingSkill() == true )
			   ||( aimingPawn.OwnerSquad != null && aimingPawn.OwnerSquad.WillBeCompletelyDestroyed ) )
			{
				moveToEnemy.StartAnimName = "RunStartShout";
			}

			while (!moveToEnemy.IsFinished ())
			{
				// The destination is refreshed every frame, so the charge follows a moving target.
				moveToEnemy.DestinationPos = aimingPawn.transform.position;
				yield return null;
			}

			velocityCache = moveToEnemy.Velocity;
			
			BattlePawnActionRush rushAction = pawn.DoAction<BattlePawnActionRush>();
			rushAction.TargetPawns	= pawn.Targets;
			rushAction.RushVelocity	= velocityCache;
			rushAction.DamageInfos	= CopyGetDamamgeInfos();
			rushAction.RootMotionType = Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			// With AttackSpeed 1.5, the rush runs at 1.2 × 2.5 × 1.5 = 4.5.
			rushAction.runSpeedScale = baseSpeed * runSpeed * pawn.AttackSpeed;
			rushAction.bDisableRootMotionWhenFinished = false;
			while (!rushAction.IsFinished ())
			{
				yield return null;
			}
			
			velocityCache	= rushAction.RushVelocity;

			Untarget ();

			// Vertical position and rotation types make both movement and turning come from the
			// animation; the speed scale is 1.5 × AttackSpeed.
			BattlePawnActionTurn turnAction = pawn.DoAction<BattlePawnActionTurn>();
			turnAction.RootPosType = Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			turnAction.RootRotType = Landetix.GameComponent.Common.RootRotationType.VERTICAL;
			turnAction.runSpeedScale = baseSpeed * turnSpeed * pawn.AttackSpeed;
			turnAction.velocity	= velocityCache;
			while (!turnAction.IsFinished ())
			{
				yield return null;
			}
			velocityCache	= turnAction.velocity;
			
			BattleSoundUtil.PlaySquadDisapper( pawn.OwnerSquad, 0.0f );
			
			BattlePawnActionHorseMove returnToInitialPos = pawn.DoAction<BattlePawnActionHorseMove>();
			returnToInitialPos.DestinationPos = pawn.BasePosition;
			returnToInitialPos.MoveSpeedMax = 20.0f  + UnityEngine.Random.Range(0.0f,5.0f);
			returnToInitialPos.RotSpeedMax = 10000.0f;
			returnToInitialPos.Accel = 70.0f;
			// Tighter arrival bands of 0.12 and 1.2 place the rider close to its base position.
			returnToInitialPos.DestinationInnerSize = 0.1f * baseSpeed;
			returnToInitialPos.DestinationOuterSize = 1.0f * baseSpeed;
			returnToInitialPos.Velocity				= velocityCache;
			returnToInitialPos.runSpeedScale		= baseSpeed * runBackSpeed;
			returnToInitialPos.RootMotionType = Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			// Skipping the start and stop motions keeps the run continuous from the turn into the
			// closing turn.
			returnToInitialPos.bOmitStartingMotion	= true;
			returnToInitialPos.bOmitStopingMotion	= true;
			returnToInitialPos.bDisableRootMotionWhenFinished = false;
			returnToInitialPos.RunAnimName			= "Run02";
			while (!returnToInitialPos.IsFinished ())
			{
				yield return null;
			}

			// The closing turn plays MoveBack. SnapSpeed 0.1 keeps the pull toward the base weak
			// until late in the clip, and the turn's final full snap then lands exactly on the
			// base position and facing.
			BattlePawnActionTurn turnActionStop = pawn.DoAction<BattlePawnActionTurn>();
			turnActionStop.AnimName					= "MoveBack";
			turnActionStop.RootPosType				= Landetix.GameComponent.Common.RootPositionType.VERTICAL;
			turnActionStop.RootRotType				= Landetix.GameComponent.Common.RootRotationType.VERTICAL;
			// 1.2 × 2.5 = 3.0, times AttackSpeed.
			turnActionStop.runSpeedScale			= baseSpeed * turnBackSpeed * pawn.AttackSpeed;
			turnActionStop.SnapSpeed				= 0.1f;
			turnActionStop.bSnapDestinationPos		= true;
			turnActionStop.DestinationPos			= pawn.BasePosition;
			turnActionStop.bSnapDestinationDir		= true;
			turnActionStop.DestinationDir			= pawn.BaseLookAtDir;
			turnActionStop.bDisableRootMotionWhenFinished	= true;
			turnActionStop.velocity	= velocityCache;
			while (!turnActionStop.IsFinished ())
			{
				yield return null;
			}
			
			// Root motion is already off here, because the closing turn disabled it.
			pawn.Wait ( false, 0.0f );
		}
	};
}
//EOF
