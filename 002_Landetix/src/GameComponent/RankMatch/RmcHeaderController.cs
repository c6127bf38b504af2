/*
 * Drives the rank match header. Initialize is called once to wire the battle-power shop button and
 * the recovery items. Setup then fills the total point, required point, remaining time, grade,
 * up/down indicator, ranking position and the five enemy point spots, and finally marks
 * IsSetupDone. After that, paired Show/Hide methods move single parts in and out with Animation
 * clips: each Show sets its visibility flag at once, while each Hide clears it only when the out
 * clip finishes. ShowRankingUI toggles the ranking screen, hiding the parts that belong to the
 * current scene phase and passing a callback that brings them back on close.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.RankMatch;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHeaderController : RmcResourceUIBase
	{
		#region Serialize
		
		[SerializeField]
		private BattlePowerIndicator battlePowerShopButtonCtrl;
		
		[SerializeField]
		private RmcHeaderTotalPointController totalPointCtrl;
		
		[SerializeField]
		private RmcHeaderEnemyPointController[] enemyPointCtrls;
		
		[SerializeField]
		private RmcHeaderRequiredPointController requiredPointCtrl;
		
		[SerializeField]
		private RmcRemainingTimeController remainingTimeCtrl;
		
		[SerializeField]
		private GradeLabelController gradeLabelCtrl;
		
		[SerializeField]
		private RmcUpDownIndicatorController upDownIndicatorCtrl;
		
		[SerializeField]
		private UILabel positionLabel;
		
		[SerializeField]
		private RmcHeaderItemController headerItemCtrl;
		
		[SerializeField]
		private RmcHowToPlayButtonController howToPlayButtonCtrl;
		
		[SerializeField]
		private Animation battlePowerIndicatorAnim;
		
		[SerializeField]
		private Animation howToPlayButtonAnim;
		
		[SerializeField]
		private Animation battlePowerRecoverItemAnim;
		
		[SerializeField]
		private Animation headerStatusAnim;
		
		[SerializeField]
		private Animation positionBGAnim;
		
		#endregion
		#region Property
		/// <summary>
		/// Static, so every header instance shares it; Initialize clears it and only the last step
		/// of Setup sets it.
		/// </summary>
		public static bool IsSetupDone { get; set; }
		
		/// <summary>
		/// True while the position label holds the hidden-ranking text; ShowRankingUIRoutine checks
		/// it so it does not hide the position twice.
		/// </summary>
		public bool IsHidingPosition { get; set; }
		
		public bool IsStatusVisible { get; private set; }
		
		public bool IsHelpButtonVisible { get; private set; }
		
		public bool IsBattlePowerShopButtonVisible { get; private set; }
		
		public bool IsBattlePowerRecoverItemVisible { get; private set; }
		#endregion
		#region Inner Variable
		/// <summary>
		/// Last position written to the label; SetRankingPositionAndGradeChange compares against
		/// it, and an unchanged position skips the fade.
		/// </summary>
		private uint currentPosition;
		
		/// <summary>
		/// Spots numbered below this value show their points; PlayEnemyPointGainEffect raises it by
		/// one per gain.
		/// </summary>
		private uint lastEnemyPointSpotID;
		#endregion
		#region Public Function
		
		public void Initialize(RmcBattlePowerModel battlePowerModel)
		{
			InitializeAnchors();
			
			IsStatusVisible = false;
			
			// The shop button gets two callbacks: one hides the rank match footer and the other
			// shows it again.
			Action onCloseShopWindow = delegate
			{
				HudManager.HideFooter(null, false);
			};
			Action onBackShopWindow = delegate
			{
				HudManager.ShowFooter(HudMode.RankMatch, false);
			};
			battlePowerShopButtonCtrl.Initialize(battlePowerModel.BattlePower, onCloseShopWindow, onBackShopWindow);
			headerItemCtrl.Initialize(battlePowerModel);
			
			currentPosition = 0;
			IsSetupDone = false;
			IsStatusVisible = false;
			IsHelpButtonVisible = false;
		}
		
		public void Setup(Landetix.Model.BattlePower battlePower, uint initialPoint, Dictionary<uint, uint> enemyPoints, uint lastEnemyPointSpotID, long endTimeInSec, uint gradeID, int gradeChange, uint position, bool isInHideRankingTime, string howToPlayUrl, bool hasSeenHowToPlayView, Action onClickHowToPlayButton)
		{
			// Null is accepted and blanks every spot; otherwise exactly five entries are required,
			// keyed 1 to 5, because the loop below looks them up by spot number.
			if (enemyPoints != null && enemyPoints.Count != 5)
				throw new Exception(string.Format("enemyPoints must contain {0} items!", 5u));
			
			this.lastEnemyPointSpotID = lastEnemyPointSpotID;
			
			headerItemCtrl.Setup();
			howToPlayButtonCtrl.Setup(howToPlayUrl, hasSeenHowToPlayView, onClickHowToPlayButton);
			
			totalPointCtrl.Setup(initialPoint);
			requiredPointCtrl.Setup();
			remainingTimeCtrl.Setup(endTimeInSec);
			gradeLabelCtrl.Setup(gradeID);
			upDownIndicatorCtrl.Setup(gradeChange);
			
			if (isInHideRankingTime)
				HideRankingPosition();
			else
			{
				IsHidingPosition = false;
				SetRankingPositionAndGradeChange(position, gradeChange);
			}
			
			// Spot IDs 1 to 5 map to array index spotID - 1. A spot shows its point only when
			// lastEnemyPointSpotID is greater than its ID: with 3, spots 1 and 2 are opaque and
			// spots 3 to 5 stay transparent.
			for (uint spotID = 1; spotID <= 5u; spotID++)
			{
				RmcHeaderEnemyPointController pointCtrl = enemyPointCtrls[spotID - 1];
				
				if (enemyPoints == null)
				{
					pointCtrl.Setup(0, false);
				}
				else
				{
					uint pointOfTheSpot = enemyPoints[spotID];
					bool shouldShowPointOfTheSpot = (this.lastEnemyPointSpotID > spotID);
					pointCtrl.Setup(pointOfTheSpot, shouldShowPointOfTheSpot);
				}
			}
			
			// The battle power, help and recovery parts start hidden, and callers bring them in
			// with the Show methods.
			HideResourcePartsImmediately();
			IsSetupDone = true;
		}
		
		public void ShowStatus()
		{
			IsStatusVisible = true;
			
			// HeaderOut is sampled before HeaderIn plays, and the enemy point light effects start
			// only in the finish callback.
			headerStatusAnim.SampleBegin("HeaderOut");
			StartCoroutine(headerStatusAnim.PlayWithCallback("HeaderIn", delegate
						   {
				ShowPointLightEffects();
			}));
		}
		
		public void HideStatus()
		{
			// IsStatusVisible stays true until the out clip ends, while the light effects turn off
			// at once.
			StartCoroutine(headerStatusAnim.PlayWithCallback("HeaderOut", delegate
						   {
				IsStatusVisible = false;
			}));
			HidePointLightEffects();
		}
		
		public void ShowPointLightEffects()
		{
			foreach (RmcHeaderEnemyPointController enemyPointCtrl in enemyPointCtrls)
				enemyPointCtrl.ShowLightEffect();
		}
		
		public void HidePointLightEffects()
		{
			foreach (RmcHeaderEnemyPointController enemyPointCtrl in enemyPointCtrls)
				enemyPointCtrl.HideLightEffect();
		}
		
		public void ShowBattlePowerIndicator()
		{
			IsBattlePowerShopButtonVisible = true;
			
			battlePowerIndicatorAnim.SampleBegin("BattlePowerIndicatorIn");
			battlePowerIndicatorAnim.Play("BattlePowerIndicatorIn");
		}
		
		public void HideBattlePowerIndicator()
		{
			battlePowerIndicatorAnim.SampleBegin("BattlePowerIndicatorOut");
			
			StartCoroutine(battlePowerIndicatorAnim.PlayWithCallback("BattlePowerIndicatorOut", delegate
								{
				IsBattlePowerShopButtonVisible = false;
			}));
		}
		
		public void ShowHelpButton()
		{
			IsHelpButtonVisible = true;
			
			howToPlayButtonAnim.SampleBegin("HowToPlayButtonIn");
			howToPlayButtonAnim.Play("HowToPlayButtonIn");
		}
		
		public void HideHelpButton()
		{
			howToPlayButtonAnim.SampleBegin("HowToPlayButtonOut");
			
			StartCoroutine(howToPlayButtonAnim.PlayWithCallback("HowToPlayButtonOut", delegate
							{
				IsHelpButtonVisible = false;
			}));
		}
		
		public void ShowBattlePowerRecoverItemButton()
		{
			IsBattlePowerRecoverItemVisible = true;
			
			battlePowerRecoverItemAnim.SampleBegin("BattlePowerRecoverItemIn");
			battlePowerRecoverItemAnim.Play("BattlePowerRecoverItemIn");
		}
		
		public void HideBattlePowerRecoverItemButton()
		{
			battlePowerRecoverItemAnim.SampleBegin("BattlePowerRecoverItemOut");
			
			StartCoroutine(battlePowerRecoverItemAnim.PlayWithCallback("BattlePowerRecoverItemOut", delegate
			{
				IsBattlePowerRecoverItemVisible = false;
			}));
		}
		#endregion
		#region Private Function
		
		/// <summary>
		/// Applies SampleBegin to the two in clips and resets the three visibility flags without
		/// playing any clip.
		/// </summary>
		private void HideResourcePartsImmediately()
		{
			battlePowerIndicatorAnim.SampleBegin("BattlePowerIndicatorIn");
			battlePowerRecoverItemAnim.SampleBegin("BattlePowerRecoverItemIn");
			
			IsBattlePowerShopButtonVisible = false;
			IsHelpButtonVisible = false;
			IsBattlePowerRecoverItemVisible = false;
		}
		#endregion
		#region RankingPosition
		
		public void HideRankingPosition()
		{
			positionLabel.text = "qq";
			positionBGAnim.Play("BtnRankAdd");
			upDownIndicatorCtrl.Hide();
			IsHidingPosition = true;
		}
		
		/// <summary>
		/// With animation and a new position, the label fades to alpha 0 over 0.3 s, changes its
		/// text in the finish callback and fades back to 1; otherwise text and indicator change at
		/// once. Positions show at least two digits: 7 becomes 07 and 123 stays 123. The background
		/// clip that HideRankingPosition plays is sampled and stopped here.
		/// </summary>
		public void SetRankingPositionAndGradeChange(uint position, int gradeChange, bool withAnimation = false)
		{
			if (withAnimation && position != currentPosition)
			{
				TweenAlpha hideTween = TweenAlpha.Begin(positionLabel.gameObject, 0.3f, 0f);
				hideTween.AddOnFinished(delegate
				{
					positionLabel.text = position.ToString("00");
					TweenAlpha.Begin(positionLabel.gameObject, 0.3f, 1f);
				});
				
				upDownIndicatorCtrl.Change(gradeChange);
			}
			else
			{
				positionLabel.text = position.ToString("00");
				upDownIndicatorCtrl.ChangeImmediately(gradeChange);
			}
			
			currentPosition = position;
			positionBGAnim.SampleBegin("BtnRankAdd");
			positionBGAnim.Stop();
		}
		#endregion
		#region RequiredPoint
		
		/// <summary>
		/// Remaining time and required point share one slot: the timer fades out over 0.3 s as the
		/// required point appears, and HideRequiredPointDisplay reverses this. A requiredPoint of 0
		/// selects the highest-grade display.
		/// </summary>
		public void ShowRequiredPointDisplay(int gradeChange, uint requiredPoint = 0)
		{
			TweenAlpha.Begin(remainingTimeCtrl.gameObject, 0.3f, 0f);
			requiredPointCtrl.Show(gradeChange, requiredPoint);
		}
		
		public void HideRequiredPointDisplay()
		{
			requiredPointCtrl.Hide();
			TweenAlpha.Begin(remainingTimeCtrl.gameObject, 0.3f, 1f);
		}
		#endregion
		#region EnemyPoint
		
		public void PlayEnemyPointGainEffect()
		{
			// The counter is raised before the range check, so an ID past the five controllers
			// logs an error and the counter stays raised.
			lastEnemyPointSpotID++;
			
			if (lastEnemyPointSpotID > enemyPointCtrls.Length)
			{
				Debug.LogError(string.Format("Could not play EnemyPointGainEffect! spotID:{0}", lastEnemyPointSpotID));
				return;
			}
			
			// Index ID - 2 is the spot that has just become visible under Setup's rule: moving
			// from 2 to 3 animates index 1, spot 2, since 3 > 2 now holds. Moving to 1 gives index
			// -1, so nothing is animated.
			int index = (int)lastEnemyPointSpotID - 2;
			
			if (index >= 0)
			{
				RmcHeaderEnemyPointController ctrl = enemyPointCtrls[index];
				
				if (ctrl != null)
					ctrl.PlayGainAnim();
			}
		}
		#endregion
		#region UI操作メソッド
		
		public void ShowRankingUI()
		{
			StartCoroutine(ShowRankingUIRoutine());
		}
		
		private IEnumerator ShowRankingUIRoutine()
		{
			RmcUIController ui = RmcUIController.Instance;
			
			// Acts as a toggle: if the ranking screen is already showing, it is closed and nothing
			// else happens.
			if (ui.IsUIRankingCtrlInstantiated && ui.UIRankingCtrl.IsVisible)
			{
				ui.UIRankingCtrl.Hide(null);
				yield break;
			}
			
			int dayBasedOnSessionTermID = RmcEventPeriodAPI.GetDayOfTermID(RmcSessionAPI.TermID);
			bool isInHideRankingTime = RmcEventPeriodAPI.IsInHideRankingTimeNow(dayBasedOnSessionTermID);
			
			if (isInHideRankingTime)
			{
				if (!IsHidingPosition)
					HideRankingPosition();
				
				// The cast comes before the division, so the integer division truncates: 3599
				// gives 59.
				int remainingMinutes = (int)RmcParams.HideRankingTime / 60;
				string description = TeldaRel.Localize.Text.Get("rmc.ranking_is_hidden", remainingMinutes);
				AlertDialog.OpenOk(null, null, description);
				
				yield break;
			}
			
			string currentPhaseName = RmcScenePhaseStateMachine.Instance.Current;
			// Each known phase gets a close callback that restores what is hidden below; any other
			// phase leaves the callback null and hides nothing.
			System.Action onCloseRankingUI = null;
			
			switch (currentPhaseName)
			{
			case "Entrance":
				onCloseRankingUI = delegate
				{
					HudManager.ShowFooter(HudMode.RankMatch, false);
					ui.HeaderCtrl.ShowHelpButton();
				};
				break;
			case "Top":
				onCloseRankingUI = delegate
				{
					HudManager.Footer.ShowInformationBar();
					HudManager.ShowFooter(HudMode.RankMatch, false);
					ui.HeaderCtrl.ShowBattlePowerIndicator();
					ui.HeaderCtrl.ShowHelpButton();
				};
				break;
			case "Prepare":
				onCloseRankingUI = delegate
				{
					ui.HeaderCtrl.ShowBattlePowerRecoverItemButton();
					ui.FooterCtrl.RefreshBoostButton();
				};
				break;
			}
			
			var showRankingJob = new RmcShowRankingUIJobCreator().Create(onCloseRankingUI);
			TeldaRel.JobManager.Run(showRankingJob);
			
			// Waits one frame after the job starts before hiding this phase's header and footer
			// parts.
			yield return null;
			
			switch (currentPhaseName)
			{
			case "Entrance":
				HudManager.HideFooter(null, false);
				ui.HeaderCtrl.HideHelpButton();
				break;
			case "Top":
				HudManager.Footer.HideInformationBar(true);
				HudManager.HideFooter(null, false);
				ui.HeaderCtrl.HideBattlePowerIndicator();
				ui.HeaderCtrl.HideHelpButton();
				break;
			case "Prepare":
				ui.HeaderCtrl.HideBattlePowerRecoverItemButton();
				ui.FooterCtrl.HideBoostButtonEffect();
				break;
			}
		}
		#endregion
	}
}
