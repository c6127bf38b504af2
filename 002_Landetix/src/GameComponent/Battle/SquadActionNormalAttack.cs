/*
 * Plays a normal attack. It waits for targets to stop attacking and plays a killer cut-in for the
 * first damage entry. Then, in order for each entry, it plays the voice, resets the attack sound
 * settings, raises the event and attacks. Before moving on it waits until the target has
 * registered the hit and the squad is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionNormalAttack : SquadActionBase
	{
		public SquadActionNormalAttack(SquadActionInfo squadActionInfo) : base(squadActionInfo)
		{
		}

		public override IEnumerator ActionCoroutine()
		{
			while (!IsTargetsMovementCompleted())
			{
				yield return null;
			}

			int damageInfoListCount = squadActionInfo.DamageInfoList.Count;
			// The cut-in plays only if there is at least one entry, and it uses the first one; the
			// coroutine waits for its end callback.
			if (damageInfoListCount > 0)
			{
				bool isKillerCutinEnded = false;
				BattleSceneSingletonBase<BattleCutScene>.Instance.PlayKillerCutin(
					squadActionInfo.DamageInfoList[0],
					() =>
					{
						isKillerCutinEnded = true;
					}
				);
				while (!isKillerCutinEnded)
				{
					yield return null;
				}
			}

			for (int i = 0; i < damageInfoListCount; i++)
			{
				var damageInfo = squadActionInfo.DamageInfoList[i];
				var ownerSquad = squadActionInfo.OwnerSquad;
				BattleSoundUtil.PlayAttackVoice(damageInfo, squadActionInfo.OwnerChara, 0.0f);

				ownerSquad.AttackSE = new AttackSEParam();
				ownerSquad.AttackSE.IsEnableNormalAttackSE = true;
				ownerSquad.AttackSE.skillSEParam.isUseThisSE = false;

				BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadInvokeNormalAttack(this.squadActionInfo, i);

				// Fast move-attacking squads fire a projectile with a one-entry list instead of a
				// normal attack.
				if (ownerSquad.IsMoveAttackingPawnAttribute && ownerSquad.IsFastAttack)
				{
					var dInfos = new List<BattleDamageInfo>();
					dInfos.Add(damageInfo);
					ownerSquad.ProjectileAttack(dInfos, string.Empty, true);
				}
				else
				{
					ownerSquad.NormalAttack(damageInfo);
				}

				// The actor's trait log is shown once, after the first attack.
				if (i == 0)
				{
					ShowTraitLogOfActor();
				}

				// Waits until the target has counted at least one hit from this squad; there is no
				// timeout.
				while (true)
				{
					int times = damageInfo.TargetSquad.TimesGotDamageFromSquadPawn(ownerSquad);
					if (times > 0)
					{
						break;
					}
					yield return null;
				}

				// The last hit waits for TargetNortified; earlier hits wait only until the squad
				// is idle before the next attack.
				if (i == damageInfoListCount - 1)
				{
					while (!ownerSquad.TargetNortified)
					{
						yield return null;
					}
				}
				else
				{
					while (ownerSquad.IsSquadDoingSomething())
					{
						yield return null;
					}
				}
			}
		}
	}
}
