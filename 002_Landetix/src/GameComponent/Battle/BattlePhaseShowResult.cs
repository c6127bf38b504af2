/*
 * Shows the battle result as the "result" state. The first tutorial battle goes straight to
 * "result cut scene", and other battles play a result cut-in and then go to "finish". A win means
 * the result's won side equals side A's index. A won battle flagged IsMainUnitBattle adds 1.5 s
 * before the cut-in and 2 s after it.
 */
using System.Collections;
using UnityEngine;
using Landetix.Model.Battle;
using static Landetix.Dao.MasterData.TutorialProcess;

namespace Landetix.GameComponent.Battle
{
	public class BattlePhaseShowResult : BattlePhase
	{

		public BattlePhaseShowResult()
			: base()
		{
			this.stateName = "result";
		}

		protected override void OnBeginState(string previousPhase)
		{
		}

		protected override void OnEndState(string nextPhase)
		{
		}

		protected override IEnumerator Coroutine()
		{
			if (BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFirstTutorialBattle)
			{
				yield return SwitchPhaseRoutine("result cut scene");
				yield break;
			}

			BattleResult battleResult = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetResult();
			bool isWin = false;
			if (battleResult.GetWonSide() == Side.A.GetIndex())
			{
				isWin = true;
			}

			bool isBossBattle = BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsMainUnitBattle;
			if (isWin && isBossBattle)
			{
				yield return BattleTapSpeedupUtil.WaitTime(1.5f);
			}

			bool isFinishedResultCutin = false;
			BattleSceneSingletonBase<BattleCutScene>.Instance.PlayBattleResultCutin(isWin, isBossBattle, delegate
			{
				isFinishedResultCutin = true;
			});

			// The cut-in's completion callback sets the flag, and this loop polls it once per
			// frame.
			while (isFinishedResultCutin == false)
			{
				yield return null;
			}

			// カットイン終了後の2秒待ち
			if (isWin && isBossBattle)
			{
				yield return BattleTapSpeedupUtil.WaitTime(2.0f);
			}

			yield return SwitchPhaseRoutine("finish");
		}
	}
}
