/*
 * Drives the rank match preparation screen as one phase of RmcScenePhaseStateMachine. OnBegin
 * starts PhaseLoop, which wires the footer, unit tag and boost callbacks, fills the prepare panel
 * from session and cache data, then plays the open animations. From there a tap leads to one of
 * three paths: switching the selected unit, going back to Top, or GotoBattleScene. GotoBattleScene
 * checks the event period and enemy retreat, charges the boost cost, records the battle's session
 * state and hands off to the Battle phase. Most coroutines hold a TouchGuardManager guard under
 * their own key while they run, and they await animations with a local counter that completion
 * callbacks decrement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Localize = TeldaRel.Localize;

using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;

using Landetix.Dao.ImmutableDao;

using Landetix.Model.RankMatch;


namespace Landetix.GameComponent.RankMatch
{
	public class RmcScenePreparePhase : RmcScenePhaseBase
	{
		public RmcScenePreparePhase()
		{
		}


		/// <summary>
		/// The coroutine is started by name so that OnFinish can stop it with StopCoroutine using
		/// the same string.
		/// </summary>
		public override void OnBegin(string prev)
		{
			StartCoroutine("PhaseLoop");
		}


		public override void OnFinish(string next)
		{
			StopCoroutine("PhaseLoop");
		}


		IEnumerator PhaseLoop()
		{
			// This guard is held until both open animations report completion at the end of this
			// loop, and Unguard must receive the same key.
			TouchGuardManager.Guard("RmcScenePreparePhase.PhaseLoop");

			// ----------------------------------------------------------------
			// UIManager
			RmcUIController ui = RmcUIController.Instance;
			// ----------------------------------------------------------------


			Action onTapGobackToTopButton = () =>
			{
				StartCoroutine(BackToTopScene());
			};

			Action onTapGoToBattleButton = () =>
			{
				StartCoroutine(GotoBattleScene());
			};

			Func<bool> onTapBoostOnButton = () =>
			{
				if (SetBoostOn() == false)
				{
					return false;
				}
				return true;
			};

			Action onTapBoostOffButton = () =>
			{
				SetBoostOff();
			};

			// The boost-on callback passes SetBoostOn's result back to the footer, so the footer
			// learns whether the switch succeeded; it is false when battle power is short.
			ui.FooterCtrl.SetupPrepareState(
				RmcSessionAPI.IsBoost,
				onTapGobackToTopButton,
				onTapGoToBattleButton,
				onTapBoostOnButton,
				onTapBoostOffButton
			);



			// ------------
			// header
			//

			if (RmcUIPrepareController.IsSetupDone)
			{
				// When the panel is already set up, only the selected unit is refreshed from the
				// session, and the full setup below is skipped.
				ui.UIPrepareCtrl.SetSelectedUserUnitID(RmcSessionAPI.UnitID);
			}
			else
			{
				uint currentSpotID = RmcSessionAPI.SpotID;

				Dictionary<uint, RmcOpponentModel> opponents = RmcGlobalDataCache.Instance.Opponents;
				// The opponent for the current spot is read by SpotID from the cached dictionary;
				// a missing spot throws KeyNotFoundException.
				RmcOpponentModel opponentModel = opponents[currentSpotID];


				bool isInFeverNow = RmcEventPeriodAPI.IsInFeverNow;

				// The point shown is the battle point total for this spot, taking the current
				// fever state and the opponent's rival flag into account.
				RmcPointAPI.BattlePoint battlePoint = RmcPointAPI.GetBattlePoint(
					currentSpotID,
					isInFeverNow,
					opponentModel.IsRival
				);

				uint point = (uint)battlePoint.Total;



				long enemyRetreatTime = RmcSessionAPI.EnemyRetreatTime;
				long retreatInterval = RmcParams.RemainingTimeToGoNextBattle;

				Dictionary<byte, IRmcUnitModel> userUnits = RmcGlobalDataCache.Instance.CurrentDeckUserUnits();
				byte selectedUnitID = RmcSessionAPI.UnitID;

				bool isBoostOn = RmcSessionAPI.IsBoost;


				ui.UIPrepareCtrl.Setup(
					currentSpotID,
					opponentModel,
					point,
					enemyRetreatTime,
					retreatInterval,
					userUnits,
					selectedUnitID,
					isBoostOn,
					onTapGobackToTopButton
				);
			}


			// Tag taps run OnTapUnitTagRoutine with unit 1 or 2; these assignments replace any
			// handlers set by an earlier PhaseLoop run.
			ui.UnitSelectionTagsCtrl.OnTapFirstTag = () =>
			{
				StartCoroutine(OnTapUnitTagRoutine(1));
			};

			ui.UnitSelectionTagsCtrl.OnTapSecondTag = () =>
			{
				StartCoroutine(OnTapUnitTagRoutine(2));
			};



			// One frame passes between the setup above and the start of the open animations.
			yield return null;

			// Open
			int waitCount = 0;

			// header
			ui.HeaderCtrl.ShowBattlePowerRecoverItemButton();


			// footer
			waitCount++;
			// waitCount is raised before each Show call and lowered in its callback, so the count
			// stays correct even if a callback fires at once; the loop below ends when both are
			// done.
			ui.FooterCtrl.ShowPrepare(() =>
			{
				waitCount--;
			});

			waitCount++;
			ui.UIPrepareCtrl.Show(() =>
			{
				waitCount--;
			});


			Rmc3DFacade.ShowTorch();

			while(waitCount > 0)
			{
				yield return null;
			}

			TouchGuardManager.Unguard("RmcScenePreparePhase.PhaseLoop");
		}


		IEnumerator OnTapUnitTagRoutine(Byte unitID)
		{
			TouchGuardManager.Guard("RmcScenePreparePhase.UnitChange");


			// The session unit is changed first, so the 3D branch below reads the new value.
			RmcSessionAPI.UnitID = unitID;


			int waitCount = 0;

			// --------------------------------------------
			// UI側 (キャラクタ情報表示パート?とタグを変更)
			waitCount++;
			RmcUIController.Instance.UIPrepareCtrl.SwitchUserUnit(
				unitID,
				() =>
				{
					waitCount--;
				}
			);





			// --------------------------------------------
			// 3D側
			if(RmcSessionAPI.UnitID == 1)
			{
				// Any UnitID other than 1 selects unit 2 in the 3D view.
				Rmc3DFacade.SelectUnit(1);
			}
			else
			{
				Rmc3DFacade.SelectUnit(2);
			}


			// Only the UI switch is awaited; the 3D SelectUnit call is not counted.
			while(waitCount > 0)
			{
				yield return null;
			}


			TouchGuardManager.Unguard("RmcScenePreparePhase.UnitChange");
		}


		IEnumerator GotoBattleScene()
		{
			TouchGuardManager.Guard("RmcScenePreparePhase.GotoBattleScene");


			// The guard is released through this action in three places: before each error dialog
			// is waited on, and after the phase changes to Battle.
			Action unguardAction = () =>
			{
				TouchGuardManager.Unguard("RmcScenePreparePhase.GotoBattleScene");
			};


			// ----------------------------------------------------------------
			// UIManager
			RmcUIController ui = RmcUIController.Instance;
			// ----------------------------------------------------------------


			long toBattleSceneTime = RmcTime.Now;

			int day = RmcEventPeriodAPI.GetDay(toBattleSceneTime);
			int termID = RmcEventPeriodAPI.GetTermID(toBattleSceneTime);

			// The day is compared with the day of the session's TermID, which this method later
			// overwrites with the current term when a battle starts.
			int theDayStartRound = RmcEventPeriodAPI.GetDayOfTermID(
				RmcSessionAPI.TermID
			);

			// If the day has changed since that term or the fighting period is over, the round's
			// points are fixed, an out-of-period dialog is shown, and the flow returns to Entrance
			// instead of starting a battle.
			if((day != theDayStartRound) ||
				(RmcEventPeriodAPI.IsInFightingPeriod(toBattleSceneTime) == false))
			{
				RmcSessionAPI.FixAcquiredPointInRound(toBattleSceneTime);

				AlertDialog dlg =
					AlertDialog.OpenOk(
						ui.gameObject.transform,
						Localize.Text.Get("rankmatch.error_out_of_event_period_title"),
						Localize.Text.Get("rankmatch.error_out_of_event_period_description", theDayStartRound),
						null,
						true,
						null,
						null,
						null,
						false
					);

				unguardAction.Invoke();

				while(dlg.IsOpen)
				{
					yield return null;
				}

				yield return StartCoroutine(BackToEntranceScene());

				yield break;
			}
			else
			{
				if(RmcSessionAPI.CheckEnemyRetreated(toBattleSceneTime))
				{
					// This method sets EnemyRetreatTime to the battle start plus
					// RemainingTimeToGoNextBattle, so adding the interval back gives the seconds
					// since that start; e.g. start 1000, interval 600, retreat 1600, now 1700:
					// 1700 − 1600 + 600 = 700, shown as 11 minutes 40 seconds.
					TimeSpan elapsedTime = TimeSpan.FromSeconds(
						toBattleSceneTime -
						RmcSessionAPI.EnemyRetreatTime +
						RmcParams.RemainingTimeToGoNextBattle
					);

					string elapsedTimeString = String.Empty;
					// Once the span reaches an hour it is shown as hours and minutes, below that
					// as minutes and seconds.
					if(elapsedTime.Hours > 0)
					{
						elapsedTimeString = Localize.Text.Get("rankmatch.timespan_hours_minutes", elapsedTime.Hours, elapsedTime.Minutes);
					}
					else
					{
						elapsedTimeString = Localize.Text.Get("rankmatch.timespan_minutes_seconds", elapsedTime.Minutes, elapsedTime.Seconds);
					}

					AlertDialog dlg =
						AlertDialog.OpenOk(
							ui.gameObject.transform,
							Localize.Text.Get("rankmatch.error_enemy_retreated_title"),
							Localize.Text.Get("rankmatch.error_enemy_retreated_description", elapsedTimeString),
							null,
							true,
							null,
							null,
							null,
							false
						);

					unguardAction.Invoke();

					while(dlg.IsOpen)
					{
						yield return null;
					}

					yield return StartCoroutine(BackToEntranceScene());

					yield break;
				}
			}

			// Affordability was checked in SetBoostOn when boost was switched on; here the unit is
			// boosted, the cost is taken from saved battle power, and it is added to the round's
			// running total.
			if(RmcSessionAPI.IsBoost)
			{
				RmcUserAPI.BoostUnit(
					RmcGlobalDataCache.Instance.UserUnit(
						RmcSessionAPI.DeckID,
						RmcSessionAPI.UnitID
					)
				);

				RmcDaoAPI.UserSaveData.BattlePower.Reduce(
					RmcParams.BattlePowerToBoost
				);


				RmcSessionAPI.TotalBattlePowerUsedInRound += RmcParams.BattlePowerToBoost;
			}



			// The session is stamped for this battle: not a replay, the start time, fever state,
			// rival flag, current term, and a new retreat deadline one interval after the start.
			RmcSessionAPI.IsReplay = false;
			RmcSessionAPI.StartBattleTime = toBattleSceneTime;

			RmcSessionAPI.FeverState = RmcEventPeriodAPI.GetFeverState(toBattleSceneTime);

			RmcSessionAPI.IsRival = RmcGlobalDataCache.Instance.Opponent(RmcSessionAPI.SpotID).IsRival;

			RmcSessionAPI.TermID = termID;

			RmcSessionAPI.EnemyRetreatTime = toBattleSceneTime + RmcParams.RemainingTimeToGoNextBattle;

			//初バトルの時間保存
			long firstBattleTime = RmcDaoAPI.ScoreData.GetFirstBattleTime(day);
			// A zero first-battle time means no battle yet on that day, so only the day's first
			// battle time is stored.
			if(firstBattleTime == 0)
			{
				RmcDaoAPI.ScoreData.SetFirstBattleTime(day, toBattleSceneTime);
			}


			// CheckPoint becomes Battle, and all the session and save changes above are made
			// before UpdateDirtyDao is called.
			RmcSessionAPI.CheckPoint = RmcSessionCheckPoint.Battle;

			RmcDaoAPI.UpdateDirtyDao();


			// With boost on, the boosted HP is applied to the chosen unit in 3D and confirmed on
			// the panel, then one second passes before the UI is hidden.
			if(RmcSessionAPI.IsBoost)
			{
				// ----------------------------------------------------------------
				// Play HP BOOST Efect SE
				Dictionary<byte, IRmcUnitModel> userUnits = RmcGlobalDataCache.Instance.CurrentDeckUserUnits();
				IRmcUnitModel chosenUserUnit = userUnits[RmcSessionAPI.UnitID];

				Rmc3DFacade.SetUnitHp(chosenUserUnit, true);

				ui.UIPrepareCtrl.ConfirmBoost();
				// ----------------------------------------------------------------

				yield return new WaitForSeconds(1.0f);
			}



			// The prepare panel hide, the tag hide and the 3D StartBattle are counted; the header
			// and footer hides are not awaited.
			int waitCount = 0;


			waitCount++;
			ui.UIPrepareCtrl.Hide(() =>
			{
					waitCount--;
			});


			// header
			ui.HeaderCtrl.HideStatus();
			ui.HeaderCtrl.HideBattlePowerRecoverItemButton();


			// footer
			ui.FooterCtrl.Hide();

			waitCount++;
			ui.UnitSelectionTagsCtrl.Hide(() =>
			{
				waitCount--;
			});

			// ----------------------------------------------------------------
			// Play CountDown Animation SE
			Singleton<DeALAudio>.Instance.Play("WarField3DSE", "BattleStartAnimation");
			// ----------------------------------------------------------------

			waitCount++;
			Rmc3DFacade.StartBattle(() =>
			{
				waitCount--;
			});


			Rmc3DFacade.HideTorch();


			while(waitCount > 0)
			{
				yield return null;
			}


			// The phase changes to Battle only after every counted animation has finished, and the
			// guard is released after that change.
			RmcScenePhaseStateMachine.Instance.Goto("Battle");


			unguardAction.Invoke();


			yield break;
		}


		IEnumerator CloseUIAndWait()
		{
			TouchGuardManager.Guard("RmcScenePreparePhase.CloseUIAndWait");


			// ----------------------------------------------------------------
			// UIManager
			RmcUIController ui = RmcUIController.Instance;
			// ----------------------------------------------------------------


			// Close
			int waitCount = 0;

			// header
			if(ui.HeaderCtrl.IsStatusVisible)
			{
				// Each header element is hidden only if it is currently visible, so this works
				// from any header state.
				ui.HeaderCtrl.HideStatus();
			}

			if(ui.HeaderCtrl.IsBattlePowerRecoverItemVisible)
			{
				ui.HeaderCtrl.HideBattlePowerRecoverItemButton();
			}
			if(ui.HeaderCtrl.IsHelpButtonVisible)
			{
				ui.HeaderCtrl.HideHelpButton();
			}
			if(ui.HeaderCtrl.IsBattlePowerShopButtonVisible)
			{
				ui.HeaderCtrl.HideBattlePowerIndicator();
			}

			// footer
			waitCount++;
			// The prepare panel, footer and unit tags are all awaited before the guard is
			// released.
			ui.UIPrepareCtrl.Hide(() =>
			{
				waitCount--;
			});


			waitCount++;
			ui.FooterCtrl.Hide(() =>
			{
				waitCount--;
			});

			waitCount++;
			ui.UnitSelectionTagsCtrl.Hide(() =>
			{
				waitCount--;
			});


			while(waitCount > 0)
			{
				yield return null;
			}

			TouchGuardManager.Unguard("RmcScenePreparePhase.CloseUIAndWait");
		}


		IEnumerator BackToTopScene()
		{
			// The UI is fully closed before the 3D unit selection is undone and the phase changes
			// to Top.
			yield return StartCoroutine(CloseUIAndWait());

			// Next
			Rmc3DFacade.BackSelectUnit();

			Rmc3DFacade.HideTorch();

			RmcScenePhaseStateMachine.Instance.Goto("Top");

			yield break;
		}


		IEnumerator BackToEntranceScene()
		{
			// Unlike BackToTopScene, the 3D unit and torch are removed before the UI is closed.
			Rmc3DFacade.DisappearUnit();

			// Next
			Rmc3DFacade.HideTorch();

			// 演出はせず画面を閉じる
			yield return StartCoroutine(CloseUIAndWait());

			RmcScenePhaseStateMachine.Instance.Goto("Entrance");

			yield break;
		}


		/// <summary>
		/// Boost turns on only when current battle power is at least BattlePowerToBoost; e.g. 30
		/// available against a cost of 50 leaves IsBoost unchanged, shows both numbers in a dialog
		/// and returns false.
		/// </summary>
		bool SetBoostOn()
		{
			if(RmcGlobalDataCache.Instance.BattlePowerModel.Value >= RmcParams.BattlePowerToBoost)
			{
				RmcSessionAPI.IsBoost = true;
				return true;
			}
			else
			{
				string message = Localize.Text.Get(
					"rmc.rack_of_battle_power_for_boost",     // ブースト使用の為のバトルパワー不足
					RmcParams.BattlePowerToBoost,             // ブースト使用に必要なバトルパワー
					RmcGlobalDataCache.Instance.BattlePowerModel.Value    //  使用可能なバトルパワー
				);

				AlertDialog.OpenOk(null, null, message, null, true);

				return false;
			}
		}


		void SetBoostOff()
		{
			// Switching boost off costs nothing; battle power is charged only in GotoBattleScene.
			RmcSessionAPI.IsBoost = false;
		}
	}
}
