/*
 * Ends the first tutorial battle as the "result cut scene" state. It resets the fight camera and
 * waits until the tutorial flow's finish trigger calls back. It then closes the HUD, fades the
 * bloom, plays the "tutorialEnd" camera animation, stops the BGM and moves to "finish". Leaving
 * the state calls HeapManager.UpdateDirtyDao.
 */
using System.Collections;
using UnityEngine;
using TeldaRel.Transaction;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	public class BattlePhaseShowResultCutscene : BattlePhase
	{
		public BattlePhaseShowResultCutscene()
			: base()
		{
			this.stateName = "result cut scene";
		}

		protected override void OnBeginState(string previousPhase)
		{
		}

		protected override void OnEndState(string nextPhase)
		{
			HeapManager.UpdateDirtyDao();
		}

		protected override IEnumerator Coroutine()
		{
			BattlePhaseCommand.ResetFightCamera();

			bool isFinishCutScene = false;
			BattleTutorialUtil.TryProgress(TutorialFlowTrigger.FinishTutorialBattle, delegate
			{
				isFinishCutScene = true;
			});

			while (!isFinishCutScene)
			{
				yield return null;
			}

			float animationTime = BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.GetAnimationTimeLength("tutorialEnd");

			BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.Close(0.2F);
			BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.BloomFadeOut(animationTime, animationTime * 0.25F);
			BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.PlayAnimation("tutorialEnd", 1.0F);
			BattleSoundUtil.StopBGM(0.5F);

			// Waits 1.5 times the animation length, so a 2 s animation gives a 3 s wait before
			// switching.
			yield return new WaitForSeconds(animationTime * 1.5F);
			yield return SwitchPhaseRoutine("finish");
		}
	}
}
