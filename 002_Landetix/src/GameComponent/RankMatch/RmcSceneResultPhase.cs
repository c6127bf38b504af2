/*
 * Shows the outcome of a rank match battle and commits it to session and save data. PhaseLoop
 * takes the BattleResult from HeapManager and builds an AcquiredPoint from session values. Unless
 * the day's final period has already ended, it opens a win or lose dialog and polls a NextStep
 * value that the dialog callbacks set. A replay choice returns to Battle; any other choice goes
 * through FixResult, which records battle state, points, timestamps, character life and type
 * effects and sends logs. When the round has ended with points, a ranking job runs and is awaited
 * before the flow returns to Entrance.
 */
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;

using UnityEngine;

using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.RankMatch.BattleResult;

using Landetix.Dao.ImmutableDao;

using Landetix.Model.Battle;

using Landetix.Model.Character;
using Landetix.Model.RankMatch;

using Landetix.Model.Character.CharacterType;
using System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcSceneResultPhase : RmcScenePhaseBase
	{
		// Enum
		enum NextStep
		{
			/// <summary>
			/// NOT_DETERMINED is the value PhaseLoop polls until a dialog callback replaces it;
			/// FixResult throws on it and on REPLAY.
			/// </summary>
			NOT_DETERMINED = -1,
			NEXT_BATTLE = 0,
			RETREAT     = 1,
			REPLAY      = 2,
			LOSE        = 3,
		}

		// 結果確定後に得られる情報
		class FixResultInfo
		{
			/// <summary>
			/// FixResult fills this with the point value set for the chosen outcome; PhaseLoop
			/// reads it to decide whether to show the ranking.
			/// </summary>
			public uint lastAcquiredPoint = 0;
		}


		public RmcSceneResultPhase()
		{
		}


		public override void OnBegin(string prev)
		{
			StartCoroutine("PhaseLoop");
		}


		public override void OnFinish(string next)
		{
			StopCoroutine("PhaseLoop");
		}


		public IEnumerator PhaseLoop()
		{
			// ----------------------------------------------------------------
			// UIManager
			RmcUIController ui = RmcUIController.Instance;
			// ----------------------------------------------------------------

			Landetix.Model.Battle.BattleResult battleResult =
				HeapManager.Get("RankMatch.BattleResult") as Landetix.Model.Battle.BattleResult;

			// A missing result sends the flow back to Battle instead of showing a dialog.
			if(battleResult == null)
			{
				Debug.LogWarning("Battle result is empty. it force to move to the battle phase again.");

				RmcScenePhaseStateMachine.Instance.Goto("Battle");
				yield break;
			}


			bool isWon = (battleResult.GetWonSide() == 1);
			RmcPointAPI.AcquiredPoint acqPoint = new RmcPointAPI.AcquiredPoint();
			acqPoint.Acquired     = (int)RmcSessionAPI.AcquiredPoint;
			acqPoint.SpotID       = RmcSessionAPI.SpotID;
			acqPoint.IsRival      = RmcSessionAPI.IsRival;
			acqPoint.IsFeverTime  = (RmcSessionAPI.FeverState == RmcFeverState.Fever);
			// Every field comes from the session; the acquired point is cast to int.
			acqPoint.IsFinalOpponent = RmcSessionAPI.IsFinalBattle;


			// 戦闘に入った開催期間終了とともに結果も確定させたいので await してもらう
			int dayWhenEnterLastBattle = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
			Landetix.Dao.ImmutableDao.RmcEventPeriodDataEntry finalTermOfTheDayEnterLastBattle = RmcEventPeriodAPI.GetFinalPeriodOfTheDay(dayWhenEnterLastBattle);
			// If the final period of the day on which the battle was entered has ended, the result
			// is fixed without a dialog: a win counts as RETREAT, a loss as LOSE, and the flow
			// goes straight to Entrance.
			if(RmcTime.Now > finalTermOfTheDayEnterLastBattle.End)
			{
				// 入ったときの情報で勝負の確定
				FixResult(isWon, isWon ? NextStep.RETREAT : NextStep.LOSE, acqPoint, battleResult);

				// 一番奥に帰らせる
				GotoEntrance();
				yield break;
			}


			Rmc3DFacade.DisappearUnitImmediately();

			Rmc3DFacade.SetWeatherImmediately(RmcSessionAPI.FeverState);

			// UI
			ui.UIBackGroundBlurCtrl.Show();

			
			NextStep nextPhase = NextStep.NOT_DETERMINED;

			if(isWon)
			{
				// Load Result of Win Dialog
				GameObject winCtrlGoRes = Resources.Load("Prefabs/RankMatch/BattleResult/WinDialog") as GameObject;
				GameObject winCtrlGo = UnityEngine.Object.Instantiate(winCtrlGoRes) as GameObject;

				winCtrlGo.transform.SetParent(RmcUIController.Instance.gameObject.transform);
				winCtrlGo.transform.localScale = Vector3.one;

				BattleResultWinController winCtrl =
					winCtrlGo.GetComponent<BattleResultWinController>();

				// The win model receives the next spot's opponent, or null for the final battle.
				BattleResultWinModel winData =
					new BattleResultWinModelBuilder().BuildByModel(
						RmcSessionAPI.SpotID,
						acqPoint,
						RmcSessionAPI.IsFinalBattle ?
							null :
							RmcGlobalDataCache.Instance.Opponent(RmcSessionAPI.SpotID + 1)
					);

				// Replay is offered only when IsSkipBattle is set.
				var replayButtonEnabled = RmcSessionAPI.IsSkipBattle;

				winCtrl.Initialize(winData, ui.ResourceCache, replayButtonEnabled);
				winCtrl.pushCloseButton = (int e) =>
				{
					// Close codes 0, 1 and 2 map to replay, retreat and next battle; any other
					// code leaves NOT_DETERMINED, so the loop keeps waiting.
					switch(e)
					{
						case 0:
							nextPhase = NextStep.REPLAY;
							break;
						case 1:
							nextPhase = NextStep.RETREAT;
							break;
						case 2:
							nextPhase = NextStep.NEXT_BATTLE;
							break;
							
					}
				};

				winCtrl.Open();

			}
			else
			{
				// Load Result of Lose Dialog
				GameObject loseCtrlGoRes = Resources.Load("Prefabs/RankMatch/BattleResult/LoseDialog") as GameObject;
				GameObject loseCtrlGo = UnityEngine.Object.Instantiate(loseCtrlGoRes) as GameObject;

				loseCtrlGo.transform.SetParent(RmcUIController.Instance.gameObject.transform);
				loseCtrlGo.transform.localScale = Vector3.one;

				BattleResultLoseController loseCtrl =
					loseCtrlGo.GetComponent<BattleResultLoseController>();

				BattleResultLoseModel loseModel =
					new BattleResultLoseModelBuilder().Build(acqPoint.CurrentPoint, acqPoint.TotalLost);


				var replayButtonEnabled = RmcSessionAPI.IsSkipBattle;

				loseCtrl.Initialize(loseModel, replayButtonEnabled);
				loseCtrl.pushCloseButton = () =>
				{
					nextPhase = NextStep.LOSE;
				};
				loseCtrl.pushReplayButton = () =>
				{
					nextPhase = NextStep.REPLAY;
				};

				loseCtrl.Open();
			}
			
			// Polls once per frame until a dialog callback sets the next step.
			while(nextPhase == NextStep.NOT_DETERMINED)
			{
				yield return null;
			}

			// check replay
			if (nextPhase == NextStep.REPLAY)
			{
				// Replay bypasses FixResult, so nothing is committed; only IsReplay is set before
				// returning to Battle.
				RmcSessionAPI.IsReplay = true;

				GotoBattle();
				yield break;
			}



			// bundle info which will be fixed
			FixResultInfo info = new FixResultInfo();
			FixResult(isWon, nextPhase, acqPoint, battleResult, info);



			// Time is checked again because the dialog may have stayed open past the final
			// period's end; the result has already been fixed at this point.
			if(RmcTime.Now > finalTermOfTheDayEnterLastBattle.End)
			{
				// 一番奥に帰らせる
				GotoEntrance();
				yield break;
			}



			// ----------------------------------------------------------------
			// ランキング上昇/下降設定
			if(RmcSessionAPI.BattleState == RmcBattleState.NotInRound &&
				info.lastAcquiredPoint !=0)
			{
				// ランキング出す前にリーグのメンバーの情報更新
				int dayBasedOnSessionTermID = RmcEventPeriodAPI.GetDayOfTermID(
					RmcSessionAPI.TermID
				);

				// Ranking is shown only when the round ended (retreat or loss) with nonzero
				// points; if no league members are held for the round's day, they are fetched
				// first.
				if(RmcLeagueAPI.GetLeagueMembers(dayBasedOnSessionTermID).Count == 0)
				{
					yield return StartCoroutine(
						RmcTransactionAPI.GetLeagueMember(
							new int[]{dayBasedOnSessionTermID},
							RmcDaoAPI.LeagueMemberData
						)
					);
				}


				// 最終日時を取得
				RmcEventPeriodDataEntry finalPeriodEntry =
					RmcEventPeriodAPI.GetFinalPeriodOfTheDay(dayBasedOnSessionTermID);

				if(finalPeriodEntry == null)
				{
					throw new Exception("Could not get Today's FinalPeriod!");
				}

				long finalPeriodRemainingTime = finalPeriodEntry.End - RmcTime.Now;


				// In hide-ranking time the hidden variant gets the time left until the final
				// period ends; otherwise the change variant gets the acquired points. Both set
				// isRankingClosed through their callback, and the loop below polls it.
				bool isInHideRankingTime = RmcEventPeriodAPI.IsInHideRankingTimeNow(dayBasedOnSessionTermID);
				bool isRankingClosed = false;
				if(isInHideRankingTime)
				{
					// hidden有りランキング
					IJob showRankingHiddenUIJob =
						new RmcShowRankingHiddenJobCreator().Create(finalPeriodRemainingTime,
							() =>
							{
								isRankingClosed = true;
							}
						);

					JobManager.Run(showRankingHiddenUIJob);
				}
				else
				{
					// hidden無しランキング
					IJob showRankingChangeUIJob =
						new RmcShowRankingChangeJobCreator().Create(info.lastAcquiredPoint,
							() =>
							{
								isRankingClosed = true;
							}
						);

					JobManager.Run(showRankingChangeUIJob);
				}

				while(isRankingClosed == false)
				{
					yield return null;
				}
			}
			// ----------------------------------------------------------------

			// Next
			GotoEntrance();

			yield break;
		}


		/// <summary>
		/// NEXT_BATTLE keeps the round going with TotalWon, RETREAT and LOSE end the round with
		/// TotalWon and TotalLost, and any other step throws after only IsReplay has been cleared.
		/// </summary>
		void FixResult(bool isWon, NextStep nextPhase, RmcPointAPI.AcquiredPoint acqPoint, Landetix.Model.Battle.BattleResult battleResult, FixResultInfo out_resultInfo = null)
		{
			RmcSessionAPI.IsReplay = false;

			// 勝ったら
			if(nextPhase == NextStep.NEXT_BATTLE)
			{
				RmcSessionAPI.BattleState = RmcBattleState.GoToNextBattle;
				RmcSessionAPI.BattleResult = RmcBattleResult.Win;
				RmcSessionAPI.AcquiredPoint = (uint)acqPoint.TotalWon;

				RmcGlobalDataCache.Instance.JustWonBattle = true;
			}
				// 帰投
			else if(nextPhase == NextStep.RETREAT)
			{
				RmcSessionAPI.BattleState = RmcBattleState.NotInRound;
				RmcSessionAPI.BattleResult = RmcBattleResult.Retreat;
				RmcSessionAPI.AcquiredPoint = (uint)acqPoint.TotalWon;

				RmcGlobalDataCache.Instance.JustWonBattle = false;
			}
				// 負け
			else if(nextPhase == NextStep.LOSE)
			{
				RmcSessionAPI.BattleState = RmcBattleState.NotInRound;
				RmcSessionAPI.BattleResult = RmcBattleResult.Lose;
				RmcSessionAPI.AcquiredPoint = (uint)acqPoint.TotalLost;

				RmcGlobalDataCache.Instance.JustWonBattle = false;
			}
			else
			{
				throw new Exception("not-handled next step is specified. " + nextPhase);
			}


			// The value is captured before FixAcquiredPointInRound runs, so the result info and
			// the round log get the point set just above.
			uint lastAcquiredPoint = RmcSessionAPI.AcquiredPoint;


			if((nextPhase == NextStep.LOSE) ||
				(nextPhase == NextStep.RETREAT))
			{
				RmcSessionAPI.FixAcquiredPointInRound(RmcTime.Now);
			}


			if(out_resultInfo != null)
			{
				out_resultInfo.lastAcquiredPoint = lastAcquiredPoint;
			}


			if(RmcSessionAPI.BattleState == RmcBattleState.NotInRound)
			{
				// When the round has ended, a loss at spot 1 leaves LastBattleWinTime unchanged,
				// while a win or any result at spot 2 or above stamps it; a win at spot 5 also
				// stamps LastRoundWinTime.
				if(RmcSessionAPI.SpotID > 1 || isWon)
				{
					RmcDaoAPI.ScoreData.LastBattleWinTime = RmcTime.Now;
				}

				if(RmcSessionAPI.SpotID == 5 && isWon)
				{
					RmcDaoAPI.ScoreData.LastRoundWinTime = RmcTime.Now;
				}
			}



			int beforeLifeByBattlePhase = 0;
			int afterLifeInThisPhase = 0;


			IRmcUnitModel chosenUserUnit = 
				RmcGlobalDataCache.Instance.UserUnit(RmcSessionAPI.DeckID, RmcSessionAPI.UnitID);


			// Each attacking character must match a chosen-unit character by CharacterID, or an
			// exception is thrown. Life and gauge are copied in, and the sums are taken
			// afterwards; e.g. LastLife 100 and 80 with CurrentLife 60 and 0 give 180 before and
			// 60 after.
			foreach(CharacterData attackingCharacter in battleResult.AttackingUnitCharacters)
			{
				RmcUserCharacterModel characterModel = null;
				foreach(IRmcCharacterModel ch in chosenUserUnit.Characters.Values)
				{
					if(ch.CharacterID == attackingCharacter.CharacterID)
					{
						characterModel = ch as RmcUserCharacterModel;
						break;
					}
				}


				if(characterModel == null)
				{
					throw new Exception("failed to find the rankmatch user character model represented by CharID:" + attackingCharacter.CharacterID);
				}

				characterModel.UpdateStatus(
					attackingCharacter.CurrentLife,
					(uint)attackingCharacter.CurrentBtlSklGauge
				);

				beforeLifeByBattlePhase += (int)characterModel.LastLife;
				afterLifeInThisPhase += (int)characterModel.CurrentLife;
			}


			// Type effects are rebuilt from scratch, and only characters with life above zero
			// contribute their basic effects.
			chosenUserUnit.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Clear();

			foreach(IRmcCharacterModel characterModel in chosenUserUnit.Characters.Values)
			{
				if(characterModel.CurrentLife == 0)
				{
					continue;
				}

				foreach(ICharacterTypeEffect effect in characterModel.CurrentCharacterTypeModel.BasicEffects)
				{
					chosenUserUnit.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Add(effect);
				}
			}

			// 回復反映させるために
			foreach(IRmcCharacterModel characterModel in chosenUserUnit.Characters.Values)
			{
				characterModel.CorrectMaxLife();
			}





			// The battle log is sent on every fixed result; the round log is sent only once the
			// round has ended, with the captured point value.
			RmcHadoopLog.SendBattleLog(beforeLifeByBattlePhase, afterLifeInThisPhase, battleResult.resultForEnemyBattleLog.comboSkill);
			if(RmcSessionAPI.BattleState == RmcBattleState.NotInRound)
			{
				RmcHadoopLog.SendRoundLog(lastAcquiredPoint, false);
			}

		}

		void GotoBattle()
		{
			// Next
			RmcUIController.Instance.UIBackGroundBlurCtrl.Hide();

			RmcScenePhaseStateMachine.Instance.Goto("Battle");
		}

		/// <summary>
		/// Both exits hide the background blur; this also runs on the early path where no blur was
		/// shown.
		/// </summary>
		void GotoEntrance()
		{
			// Next
			RmcUIController.Instance.UIBackGroundBlurCtrl.Hide();

			RmcScenePhaseStateMachine.Instance.Goto("Entrance");
		}

	}
}
