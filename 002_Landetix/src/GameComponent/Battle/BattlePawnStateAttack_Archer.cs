/*
 * Archer attack sequence. With targets present, it marks them, waits a short random delay, turns
 * to face the aimed target, and fires arrows carrying fresh damage infos. It then clears targeting
 * and returns to waiting. The arrow resource is chosen from what the owner squad is doing when the
 * shot is set up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class BattlePawnStateAttack_Archer : BattlePawnStateAttack_Attribute
	{
		[SerializeField	]
		private	string			ArrowResourcePath		= string.Empty;
		[SerializeField	]
		private	string			ArrowResourcePathSkill	= string.Empty;
		[SerializeField	]
		private	string			ArrowResourcePathSkillWhole	= string.Empty;
		[SerializeField	]
		private	string			ArrowResourcePathSuperSkill	= string.Empty;

		protected override IEnumerator	Coroutine()
		{
			// ターゲットがいない時は、なぜかここに来ている
			if( pawn.Targets.Count == 0 )
			{
				Debug.LogWarning ( pawn.name + " don't have any target. return to waiting state." );
				// Leaves without calling Target, so no target is notified and TargetNotified is
				// not set.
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
			
			BattlePawnActionShootArrow shootArrow = pawn.DoAction<BattlePawnActionShootArrow>();
			shootArrow.TargetPawns = pawn.Targets;
			shootArrow.ArrowResourcePath	= GetArrowResourcePath();
			shootArrow.DamageInfos = CopyGetDamamgeInfos();
			while (!shootArrow.IsFinished ())
			{
				yield return null;
			}
			
			Untarget ();
			
			pawn.Wait ( true, 0.2f );
		}

		/// <summary>
		/// A super skill takes precedence over a skill. During a skill, attacking multiple squads
		/// picks the whole-area path. With no squad, or neither skill active, the default path is
		/// kept.
		/// </summary>
		private	string	GetArrowResourcePath()
		{
			string	arrowResoucePath	= ArrowResourcePath;

			// この弓兵の持つ部隊が必殺技を撃っていて、かつ
			// 必殺技用矢エフェクトが存在するなら
			if( pawn.OwnerSquad != null )
			{
				if( pawn.OwnerSquad.IsInvokingSuperSkill() == true )
					arrowResoucePath	= ArrowResourcePathSuperSkill;
				else if( pawn.OwnerSquad.IsInvokingSkill() == true )
				{
					arrowResoucePath	= ArrowResourcePathSkill;

					if( pawn.OwnerSquad.IsAttackingTargetMultipleSquad() == true )
					{
						arrowResoucePath	= ArrowResourcePathSkillWhole;
					}
				}
			}

			return	arrowResoucePath;
		}
	};
}
//EOF
