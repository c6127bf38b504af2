/*
 * Plays an active skill. It waits until the owner squad is idle and no target is attacking, then
 * creates the skill prefab and gives it the damage lists. It waits up to about five seconds for
 * its sound banks and sets the execution type. It then invokes the skill and waits until the squad
 * is idle or the skill signals to go on. Last, it raises the finish event and disposes the skill.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionSkill : SquadActionBase
	{
		public SquadActionSkill(SquadActionInfo squadActionInfo)
			: base(squadActionInfo)
		{

		}

		public override IEnumerator ActionCoroutine()
		{
			BattleSquad instigator = squadActionInfo.OwnerSquad;

			while (instigator.IsSquadDoingSomething())
			{
				yield return null;
			}

			while (!IsTargetsMovementCompleted())
			{
				yield return null;
			}

			Landetix.Model.Battle.IBattleChara instigatorGeneral = squadActionInfo.OwnerChara;

			BattleSkill skill =
				BattleMainSceneRoot.CreateBattleSkillObject(squadActionInfo.SkillPrefabPath);
			// A missing prefab ends the action without the finish event.
			if(skill == null)
			{
				Debug.LogError("SkillPrefab is missing: " + squadActionInfo.SkillPrefabPath);
				yield break;
			}

			skill.squadActionInfo = squadActionInfo;
			// The instigator counts as an enemy when its side is B.
			skill.bInstigatorIsEnemy = instigatorGeneral.GetSide() == Landetix.Model.Battle.Side.B;
			skill.TargetDamageInfos = squadActionInfo.DamageInfoList;
			skill.TargetDamageRearInfos = squadActionInfo.DamageRearInfoList;
			// The parameters come from the owner's current active skill, not from the action info.
			skill.skillParam = squadActionInfo.OwnerChara.GetActiveSkillIF().CurrentSkillParam;

			if( skill.cutsceneTemplate.SEBankNames.Count > 0 ) {

				bool isLoadedSEBank = false;
				BattleSoundUtil.LoadActiveSkillBank (skill , () => {
					isLoadedSEBank = true;
				});

				// The time limit counts down by frame time, about 300 frames at 60 fps. After it
				// runs out the skill goes on even if the banks are not loaded, and a warning is
				// logged for each bank on every waiting frame.
				float loadBankWaitTime = 5.0f;

				while(!isLoadedSEBank)
				{
					if( loadBankWaitTime <= 0.0f ) {
						break;
					}
					loadBankWaitTime -= Time.deltaTime;
					foreach (string seBankName in skill.cutsceneTemplate.SEBankNames)
					{
						Debug.LogWarning(String.Format("waiting skill se bank [{0}] is avaiable" , seBankName));
					}
					yield return null;
				}
			}

			// A multi-hit skill plays one cut scene per hit, one after another (each hit has its own
			// target); any other skill plays once over all its targets.
			skill.SetExecType(squadActionInfo.IsDamageMultipleTimes? Landetix.GameComponent.Battle.BattleSkillCutscene.ExecutionType.EachTarget : Landetix.GameComponent.Battle.BattleSkillCutscene.ExecutionType.OneShot);

			//攻撃SEの設定
			instigator.AttackSE = null;

			instigator.InvokeSkill(skill);
			ShowTraitLogOfActor();
			// The loop also ends when the skill calls for the next step, so the finish event and
			// Dispose can run while the squad is still busy.
			while (instigator.IsSquadDoingSomething())
			{
				// skill.IsCalledGoNextが真なら次の相手に進む合図。
				if( skill.IsCalledGoNext ) {
					break;
				}
				instigator.UpdateAttackSpeedup();
				yield return null;
			}

			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadFinishSkill(this.squadActionInfo);

			//攻撃SEの設定
			instigator.AttackSE = null;

			skill.Dispose();
		}
	}
}
