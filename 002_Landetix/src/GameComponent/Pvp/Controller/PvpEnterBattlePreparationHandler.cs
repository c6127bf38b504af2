/*
 * Moves the PvP screen from opponent selection into battle preparation. Initialize looks up the
 * child controllers once and stores them in fields, and Execute depends on them, so Initialize
 * must run first. Execute holds a touch guard for its whole run. It switches on the preparation
 * widgets, fills the user and opponent panels, and plays the win-streak effect if there is a
 * streak. It then waits for the transition callback, and only after that sets up the back button
 * and shows the battle count.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Pvp.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	using Landetix.Library.Resource;
	using Landetix.Model.Inventory;
	
	public class PvpEnterBattlePreparationHandler : GameBehaviour, IPvpEnterBattlePreparationHandler
	{
		/// <summary>
		/// Each of these fields is set only by Initialize. If a controller is not found among the
		/// children, its field stays null and Execute fails when it reaches it.
		/// </summary>
		private PvpSelectedOpponentController selectedOpponentController;
		private PvpOpponentSelectionHeaderController opponentSelectionHeaderController;
		private PvpHeaderBattlePowerController headerBattlePowerController;
		private PvpConsecutiveWinCountController consecutiveWinCountController;
		private PvpBattleCountController pvpBattleCountController;
		private PvpBattlePreparationBackgroundController battlePreparationBackgroundController;
		private PvpBattlePreparationBattlePowerController battlePreparationBattlePowerController;
		private PvpBattlePreparationFooterController battlePreparationFooterController;
		private PvpUserUnitController userUnitController;
		private PvpBackToOpponentSelectionButtonController backToOpponentSelectionButtonController;
		private PvpEventTopTransition eventTopTransition;
		private PvpEventSchedule eventSchedule;
		/// <summary>
		/// Guard and Unguard both use this one key, so the guard taken at the start of Execute is
		/// the one released at the end.
		/// </summary>
		private readonly string touchGuardKey = "PvpEnterBattlePreparationHandler.Execute";
		
		public void Initialize()
		{
			selectedOpponentController = GetComponentInChildren(typeof(PvpSelectedOpponentController)) as PvpSelectedOpponentController;
			opponentSelectionHeaderController = GetComponentInChildren<PvpOpponentSelectionHeaderController>();
			headerBattlePowerController = GetComponentInChildren<PvpHeaderBattlePowerController>();
			battlePreparationBackgroundController = GetComponentInChildren(typeof(PvpBattlePreparationBackgroundController)) as PvpBattlePreparationBackgroundController;
			consecutiveWinCountController = GetComponentInChildren<PvpConsecutiveWinCountController>();
			pvpBattleCountController = GetComponentInChildren<PvpBattleCountController>();
			battlePreparationBattlePowerController = GetComponentInChildren<PvpBattlePreparationBattlePowerController>();
			battlePreparationFooterController = GetComponentInChildren(typeof(PvpBattlePreparationFooterController)) as PvpBattlePreparationFooterController;
			userUnitController = GetComponentInChildren(typeof(PvpUserUnitController)) as PvpUserUnitController;
			backToOpponentSelectionButtonController = GetComponentInChildren(typeof(PvpBackToOpponentSelectionButtonController)) as PvpBackToOpponentSelectionButtonController;
			eventTopTransition = GetComponentInChildren<PvpEventTopTransition>();
			eventSchedule = GetComponentInChildren(typeof(PvpEventSchedule)) as PvpEventSchedule;
		}

		public IEnumerator Execute(IPvpUserStatus userStatus, IPvpOpponent opponent)
		{
			TouchGuardManager.Guard(touchGuardKey);
			GetComponent<PvpAudioController>().PlayBgm(audioResource: "NPCWarFieldBGM", assetName: "BGMBeforeBattle");
			
			selectedOpponentController.Active = true;
			opponentSelectionHeaderController.Active = true;
			opponentSelectionHeaderController.Visible = true;
			// The header battle-power display is turned off while the preparation panel shows its
			// own through battlePreparationBattlePowerController.
			headerBattlePowerController.Visible = false;
			headerBattlePowerController.Active = false;
			battlePreparationBackgroundController.Active = true;
			
			battlePreparationBattlePowerController.HideRecoverTime = false;
			
			battlePreparationBackgroundController.StartUpdatingBattlePower();
			
			battlePreparationBattlePowerController.Show();
			battlePreparationBattlePowerController.UpdateDisplay();
			
			battlePreparationFooterController.Active = true;
			battlePreparationFooterController.UpdateDisplay();

			userUnitController.Active = true;
			// The current event's ID is passed as a one-element list.
			userUnitController.Setup(new List<int>{ eventSchedule.EventID });
			
			// The user-name and rating interfaces are read from the opponent's own GameObject. If
			// the opponent is not a Component, opponentComponent is null and the next line throws.
			var opponentComponent = opponent as Component;
			var userName = opponentComponent.GetComponent(typeof(IPvpUserName)) as IPvpUserName;
			var opponentUserRating = opponentComponent.GetComponent(typeof(IPvpOpponentUserRating)) as IPvpOpponentUserRating;
			selectedOpponentController.Setup(opponent, userName, opponentUserRating, includeConsecutiveWinCountBonusMoney:true);
			selectedOpponentController.ShowSkillGaugeMaxEffect(opponent);
			selectedOpponentController.RestartSpecialFeatureBlinkAnimation();
			userUnitController.RestartSpecialFeatureBlinkAnimation();
			
			// The flag is set before the effect plays, and the callback starts the label switching
			// only when the effect reports it has finished. A streak of 0 skips both.
			if(userStatus.ConsecutiveWinCount > 0)
			{
				opponentSelectionHeaderController.IsSwitchingCountLabelStartable = true;
				consecutiveWinCountController.PlayEffect(() => opponentSelectionHeaderController.StartSwitchingCountLabel());
			}
			
			// The callback clears this local flag, and the loop yields one frame at a time until
			// the transition ends.
			bool waitingTransition = true;
			eventTopTransition.BattlePreparaitonTop( () => waitingTransition = false );
			while(waitingTransition) yield return null;
			
			backToOpponentSelectionButtonController.Setup();
			// The battle count appears only when there is no win streak. For example, with a
			// streak of 3 the streak effect plays instead and the count stays hidden. The null
			// check lets the screen work without a battle count controller.
			if(userStatus.ConsecutiveWinCount == 0 && pvpBattleCountController != null)
			{
				pvpBattleCountController.Visible = true;
			}
			// Input is released only after the transition and the back-button setup are done.
			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
