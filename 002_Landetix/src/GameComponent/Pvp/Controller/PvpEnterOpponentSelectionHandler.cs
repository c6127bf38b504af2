/*
 * Runs the entry sequence for the PvP opponent selection screen. Initialize caches the child
 * controllers. Execute is a coroutine that activates the header, footer, flag field and opponent
 * layout, then starts the event-top transition. It hands that transition two steps, a won-flag
 * animation and a unit and rating update, and each step runs as its own coroutine that reports
 * back through a callback. Execute polls flags set by those callbacks, then plays any reserved
 * rating-grade cut-in, enables back navigation and releases the touch guard it took at the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TeldaRel;
using Landetix.Library.Resource;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp;
using Landetix.GameComponent.Pvp.Controller;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.BattleResult;
using Landetix.GameComponent.Pvp.UI;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpEnterOpponentSelectionHandler : GameBehaviour, IPvpEnterOpponentSelectionHandler
	{
		#region Controllers
		private PvpUIRootController uiRootController;
		private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
		private PvpHeaderBattlePowerController headerBattlePowerController;
		private PvpFlagFieldWidgetController flagFieldWidgetController;
		private PvpFlagFieldRootController flagFieldRootController;
		private PvpBattleSkipSettingButtonController battleSkipSettingButtonController;
		private PvpUserUnitIconController userUnitIconController;
		private PvpOpponentLayoutPatternCollectionController opponentLayoutPatternCollectionController;
		private PvpNextPointRangeRewardController nextPointRangeRewardController;
		private PvpBattleCountController battleCountController;
		private PvpConsecutiveWinCountController consecutiveWinCountController;
		private PvpUserPointController userPointController;
		private PvpUserRatingController userRatingController;
		private PvpOpponentSelectionFooterController opponentSelectionFooterController;
		private PvpDecideOpponentButtonController decideOpponentButtonController;
		private PvpUserRatingGradeChangeCutInController userRatingGradeChangeCutInController;
		private PvpEventTopTransition eventTopTransition;
        private PvpInformationBarController informationBarController;
		#endregion

		/// <summary>
		/// The same key is passed to Guard and to Unguard in Execute, so the release matches the
		/// block taken at its start.
		/// </summary>
		private readonly string touchGuardKey = "PvpEnterOpponentSelectionHandler.Execute";

		/// <summary>
		/// Must run before Execute, because every controller field is filled here from child
		/// components and Execute dereferences them without null checks.
		/// </summary>
		public void Initialize(IResourceCache resourceCache)
		{
			this.uiRootController = GetComponentInChildren<PvpUIRootController>();
			this.opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
			this.headerBattlePowerController = GetComponentInChildren<PvpHeaderBattlePowerController>();
			this.flagFieldWidgetController = GetComponentInChildren(typeof(PvpFlagFieldWidgetController)) as PvpFlagFieldWidgetController;
			this.flagFieldRootController = GetComponentInChildren(typeof(PvpFlagFieldRootController)) as PvpFlagFieldRootController;
			this.battleSkipSettingButtonController = GetComponentInChildren(typeof(PvpBattleSkipSettingButtonController)) as PvpBattleSkipSettingButtonController;
			this.userUnitIconController = GetComponentInChildren(typeof(PvpUserUnitIconController)) as PvpUserUnitIconController;
			this.opponentLayoutPatternCollectionController = GetComponentInChildren(typeof(PvpOpponentLayoutPatternCollectionController)) as PvpOpponentLayoutPatternCollectionController;
			this.nextPointRangeRewardController = GetComponentInChildren<PvpNextPointRangeRewardController>();
			this.battleCountController = GetComponentInChildren<PvpBattleCountController>();
			this.consecutiveWinCountController = GetComponentInChildren<PvpConsecutiveWinCountController>();
			this.userPointController = GetComponentInChildren<PvpUserPointController>();
			this.userRatingController = GetComponentInChildren<PvpUserRatingController>();
			this.opponentSelectionFooterController = GetComponentInChildren(typeof(PvpOpponentSelectionFooterController)) as PvpOpponentSelectionFooterController;
			this.decideOpponentButtonController = GetComponentInChildren(typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController;
			this.userRatingGradeChangeCutInController = GetComponentInChildren<PvpUserRatingGradeChangeCutInController>();
			this.eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
            this.informationBarController = GetComponentInChildren<PvpInformationBarController>();
		}

		/// <summary>
		/// The caller has to iterate this coroutine. It completes only after the transition's
		/// completion callback has fired and, when a cut-in is reserved, after the cut-in's
		/// callback has fired too.
		/// </summary>
		public IEnumerator Execute(List<IPvpOpponent> opponents, IPvpUserStatus userStatus, IPvpUserRating userRating, IPvpUserSetting userSetting)
		{
			Debug.Log("EnterOpponentSelection");
			GetComponent<PvpAudioController>().PlayBgm("PvpBGM", "BGM");

			// Touch input stays guarded through the transition and any cut-in, and is released
			// further down with the same key.
			TouchGuardManager.Guard(touchGuardKey);

			flagFieldRootController.Active = true;
			// The flag count mirrors the user's point total, so a Point of 7 gives
			// SetFlagCount(7).
			flagFieldRootController.SetFlagCount(userStatus.Point);
			flagFieldRootController.Visible = true;

			opponentSelectionHeaderController.Active = true;
			opponentSelectionHeaderController.Visible = true;

			headerBattlePowerController.Active = true;
			headerBattlePowerController.Visible = true;

			flagFieldWidgetController.Active = true;
			flagFieldWidgetController.Visible = true;

			opponentSelectionFooterController.Active = true;
			// The decide button starts hidden and disabled, and nothing in this method re-enables
			// it.
			decideOpponentButtonController.Visible = false;
			decideOpponentButtonController.DisableButton();

			// The reward model is found as a child component implementing IPvpNextPointRangeReward
			// rather than passed in. If no such component exists, the lookup yields null and
			// UpdateReward receives null.
			var nextPointRangeReward = (GetComponentInChildren(typeof(IPvpNextPointRangeReward)) as IPvpNextPointRangeReward);
			nextPointRangeRewardController.UpdateReward(nextPointRangeReward);

			opponentLayoutPatternCollectionController.Active = true;
			// The current layout is filled with the opponents before it is activated, and its
			// Pattern is read only afterwards to choose the matching route.
			opponentLayoutPatternCollectionController.CurrentOpponentLayoutPatternController.Setup(opponents);
			opponentLayoutPatternCollectionController.ActivateCurrentOpponentLayoutPatternController();

			var pattern = opponentLayoutPatternCollectionController.CurrentOpponentLayoutPatternController.Pattern;

			userUnitIconController.Activate();

			// All route patterns are inactivated before the current layout's pattern is selected.
			eventTopTransition.InactivateRoutePatterns();
			eventTopTransition.SelectRoutePattern(pattern);

			HudManager.ShowFooter(HudMode.Pvp, false);
            informationBarController.Show();

			// Both lambdas adapt private helpers to the Action<Action> shape that EventTopIn
			// takes. The transition passes in a continuation, and each helper starts a coroutine
			// that invokes it once its animation ends.
			Action<Action> onAfterShowUI = callback =>
			{
				PlayWonFlag(callback);
			};

			Action<Action> onShowUnits = callback =>
			{
				OnShowUnits(userStatus, callback);
			};

			// EventTopIn's completion callback sets this to false, and the loop checks it once per
			// frame.
			var waitingTransition = true;
			eventTopTransition.EventTopIn(onAfterShowUI, onShowUnits, () => waitingTransition = false);
			while (waitingTransition)
			{
				// Re-applied on every frame while the transition runs.
				battleSkipSettingButtonController.ForceUpdateCompositeButtonSpriteColor();
				yield return null;
			}

            // Reset only after the transition has completed, so EventTopIn ran with whatever value
            // the flag held on entry.
            eventTopTransition.IsAfterBattle = false;

			// The cut-in plays only when one was reserved, and the wait uses the same
			// flag-and-poll pattern as the transition.
			if (userRatingGradeChangeCutInController.IsReserved)
			{
				var showingRatingGradeCutIn = true;
				PlayRatingGradeChangeCutIn(userStatus, userRating, () => showingRatingGradeCutIn = false);
				while (showingRatingGradeCutIn)
				{
					yield return null;
				}
			}

			opponentSelectionFooterController.EnableBack = true;

			// A streak is shown by OnShowUnitsRoutine instead. With 3 wins the streak effect plays
			// and the battle count is not made visible here, while with 0 wins the count is shown.
			if (userStatus.ConsecutiveWinCount == 0)
			{
				battleCountController.Visible = true;
			}

            TouchGuardManager.Unguard( touchGuardKey );

			// This runs after touches are released, and the footer is hidden before the capacity
			// dialog component is added and shown under the UI root.
			if (InventoryModel.IsCharacterCountAboveCapacity())
			{
				HudManager.HideFooter(null );
				var characterCapacityOverDialogController = gameObject.AddComponent<PvpCharacterCapacityOverDialogController>();
				characterCapacityOverDialogController.ShowDialog(uiRootController.gameObject, 5);
			}
		}

		private void OnShowUnits(IPvpUserStatus userStatus, Action callback)
		{
			StartCoroutine(OnShowUnitsRoutine(userStatus, callback));
		}

		/// <summary>
		/// The streak effect is not awaited, and its completion starts the header label switching.
		/// Only the rating update is waited on before the callback runs.
		/// </summary>
		private IEnumerator OnShowUnitsRoutine(IPvpUserStatus userStatus, Action callback)
		{
			if (userStatus.ConsecutiveWinCount > 0)
			{
				opponentSelectionHeaderController.IsSwitchingCountLabelStartable = true;
				consecutiveWinCountController.PlayEffect(() => opponentSelectionHeaderController.StartSwitchingCountLabel());
			}

			userPointController.UpdateCount();

			var updatingRating = true;
			userRatingController.UpdateRating(() => updatingRating = false);
			while (updatingRating)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}

			yield break;
		}

		private void PlayWonFlag(Action callback)
		{
			StartCoroutine(PlayWonFlagRoutine(callback));
		}

		/// <summary>
		/// The wonFlags state is polled each frame after the animation starts. If IsPlayingWonFlags
		/// is already false, the callback fires in the same frame.
		/// </summary>
		private IEnumerator PlayWonFlagRoutine(Action callback)
		{
			flagFieldRootController.PlayWonFlag();

			while (flagFieldRootController.IsPlayingWonFlags)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		private void PlayRatingGradeChangeCutIn(IPvpUserStatus userStatus, IPvpUserRating userRating, Action callback)
		{
			StartCoroutine(PlayRatingGradeChangeCutInRoutine(userStatus, userRating, callback));
		}

		/// <summary>
		/// Wraps ShowReservedCutIn's completion callback in a coroutine so that Execute can wait on
		/// it through its own callback.
		/// </summary>
		private IEnumerator PlayRatingGradeChangeCutInRoutine(IPvpUserStatus userStatus, IPvpUserRating userRating, Action callback)
		{
			var showingRatingGradeCutIn = true;
			userRatingGradeChangeCutInController.ShowReservedCutIn(() => showingRatingGradeCutIn = false);

			while (showingRatingGradeCutIn)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		private void Wait(float time, Action callback)
		{
			StartCoroutine(WaitRoutine(time, callback));
		}

		/// <summary>
		/// Calls back after time seconds of game time, because WaitForSeconds is scaled by
		/// Time.timeScale.
		/// </summary>
		private IEnumerator WaitRoutine(float time, Action callback)
		{
			yield return new WaitForSeconds(time);
			if (callback != null)
			{
				callback();
			}
		}
	}
}
