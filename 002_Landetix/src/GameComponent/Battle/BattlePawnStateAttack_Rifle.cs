/*
 * Rifle attack. With targets present, it marks them, waits a short random delay, turns toward the
 * aimed target, fires with fresh damage infos and the configured bullet path, clears targeting and
 * returns to waiting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack_Rifle : BattlePawnStateAttack_Attribute
	{
		[SerializeField	]
		private	string			BulletResourcePath		= string.Empty;
		
		protected override IEnumerator	Coroutine()
		{
			// ターゲットがいない時は、なぜかここに来ている
			if( pawn.Targets.Count == 0 )
			{
				// Leaves without calling Target, so no target is notified and TargetNotified is
				// not set.
				Debug.LogWarning ( pawn.name + " don't have any target. return to waiting state." );
				pawn.Wait ( false, 0.2f );
				yield break;
			}

			Target ();
			

			// Random start delay of 0 to 0.25 s.
			yield return BattleTapSpeedupUtil.WaitTimeDouble ( UnityEngine.Random.Range(0.0f, 0.25f ) );

			BattlePawnActionRotateTo rotateToTarget = pawn.DoAction<BattlePawnActionRotateTo>();
			// The look-at point is taken once, so later movement of the target is not followed.
			rotateToTarget.PointToLookAt = pawn.TargetsAiming.gameObject.transform.position;
			while (!rotateToTarget.IsFinished ())
			{
				yield return null;
			}
			
			BattlePawnActionFireRifle fireAction = pawn.DoAction<BattlePawnActionFireRifle>();
			fireAction.TargetPawns = pawn.Targets;
			fireAction.BulletResourcePath = BulletResourcePath;
			// A fresh set of copied damage infos, stamped with this pawn, is built for every shot.
			fireAction.DamageInfos = CopyGetDamamgeInfos();
			while (!fireAction.IsFinished ())
			{
				yield return null;
			}
			
			Untarget ();
			
			pawn.Wait ( true, 0.2f );
		}
	}
}
//EOF
