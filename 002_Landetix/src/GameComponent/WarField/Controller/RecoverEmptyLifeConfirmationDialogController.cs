/*
 * Shows a full-screen dialog that asks whether to spend gems to restore a unit's empty life, in
 * one of two modes chosen by whether the user still has units alive. Show(mode, unit, callback)
 * stores the mode and unit, and the base Show then runs PlayShow. PlayShow fills in the unit
 * detail, gem status, gem consumption notice and remaining-continue guide, and assigns the yes and
 * no actions for that mode and for whether the gems are enough. Yes either recovers the unit or
 * opens the gem purchase dialog, and closing the shop shows this dialog again. No either restarts
 * unit action or slides over to the retire confirmation. Start wires the buttons, and Initialize
 * must run before the first Show because PlayShow reads gemHandler, warField and the sibling
 * dialogs.
 */
namespace Landetix.GameComponent.WarField.Controller
{
	using System;
	using System.Collections;

	using UnityEngine;


	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.WarField.Model;
	using Landetix.GameComponent.WarField.Model.Player;

	public class RecoverEmptyLifeConfirmationDialogController : FullScreenModalController
	{
		/// <summary>
		/// Picks the title, the guide and what No does: with units alive No returns to the battle,
		/// otherwise No leads to the retire confirmation.
		/// </summary>
		public enum Mode
		{
			UnitsAliveExist,
			UnitsAliveNotExist,
		}

		[SerializeField] private UIWidget titleWidget;
		[SerializeField] private GameObject contentRoot;
		[SerializeField] private UnitDetail.UnitDetailController unitDetailController;
		[SerializeField] private GemStatusController gemStatusController;
		[SerializeField] private GemConsumptionNoticeController gemConsumptionNoticeController;

		[SerializeField] private Animation contentAnimation;
		[SerializeField] private Animation gemConsumptionNoticeAnimation;

		[SerializeField] private Animation unitsAliveExistTitleAnimation;
		[SerializeField] private Animation unitsAliveNotExistTitleAnimation;

		[SerializeField] private GameObject unitsAliveExistTitleGameObject;
		[SerializeField] private GameObject unitsAliveNotExistTitleGameObject;

		[SerializeField] private GameObject unitsAliveExistGuideGameObject;
		[SerializeField] private GameObject unitsAliveNotExistGuideGameObject;

		[SerializeField] private UILabel limitGuideLabel;
		/// <summary>
		/// Gets the remaining continue count as argument {0}, while noRemainingCountGuideTextFormat
		/// is shown as is once no continues remain.
		/// </summary>
		[SerializeField] private string limitGuideTextFormat;
		[SerializeField] private string noRemainingCountGuideTextFormat;
		/// <summary>
		/// Found in Start through its parent named "YesButton"; PlayShow disables it when no
		/// continues remain, and OnClickYes then ignores clicks.
		/// </summary>
		private ButtonController yesButtonController;

		/// <summary>
		/// Both actions are assigned by PlayShow on every show and cleared on either click, so one
		/// press uses them up.
		/// </summary>
		private Action onClickYes = null;
		private Action onClickNo = null;

		private Mode currentMode;
		private IUnit currentUnit;

		private IWarField warField;

		private PurchaseGemConfirmationDialogController purchaseGemConfirmationDialogController;
		private RetireConfirmationDialogController retireConfirmationDialogController;
		private GemHandler gemHandler;

		protected override void Start()
		{
			base.Start();

			// Buttons are identified by the name of their parent GameObject, and each handler is
			// queued on destroy so it is detached later.
			ButtonController[] buttonControllers = GetComponentsInChildren<ButtonController>();
			foreach (ButtonController buttonController in buttonControllers) {
				GameObject gameObject = buttonController.transform.parent.gameObject;
				if (gameObject.name == "YesButton") {
					yesButtonController = buttonController;

					buttonController.Click += OnClickYes;
					destroy += () => buttonController.Click -= OnClickYes;
				} else if (gameObject.name == "NoButton") {
					buttonController.Click += OnClickNo;
					destroy += () => buttonController.Click -= OnClickNo;
				}
			}
		}

		/// <summary>
		/// Caches the war field, the purchase and retire dialogs from the UI root, and the user
		/// player's GemHandler for PlayShow.
		/// </summary>
		public void Initialize(WarFieldController warFieldController)
		{
			this.warField = warFieldController.WarField;
			this.unitDetailController.Initialize(warFieldController, false, true);
			this.purchaseGemConfirmationDialogController = warFieldController.UIRootController.PurchaseGemConfirmationDialogController;
			this.retireConfirmationDialogController = warFieldController.UIRootController.RetireConfirmationDialogController;
			this.gemHandler = warField.GetPlayerBySide(Side.User).GetGameObject().GetComponent<GemHandler>();
		}

		/// <summary>
		/// The back action behaves exactly like No.
		/// </summary>
		public override void Back()
		{
			OnClickNo();
		}

		#region Event

		private void OnClickYes()
		{
			if (UIRootController.IsInputLocked) return;

			if (yesButtonController.Enabled == false) return;

			// The action is taken out before both fields are cleared, then passed to Hide so it
			// runs once the hide animation ends.
			Action callback = onClickYes;
			this.onClickYes = null;
			this.onClickNo = null;

			// HUD and footer stay hidden because recovery or the shop follows directly.
			this.ShowHudAfterHide = false;
			this.ShowFooterAfterHide = false;
			this.DialogTransitionMode = DialogTransitionMode.Normal;

			this.Hide(callback);
		}

		private void OnClickNo()
		{
			if (UIRootController.IsInputLocked) return;

			// With units alive, No returns to the battle and restores background, HUD and footer;
			// otherwise the dialog slides left and keeps the background for the retire
			// confirmation.
			if (currentMode == Mode.UnitsAliveExist) {
				this.HideBackgroundOnHide = true;
				this.ShowHudAfterHide = true;
				this.ShowFooterAfterHide = true;
				this.DialogTransitionMode = DialogTransitionMode.Normal;
			} else {
				this.HideBackgroundOnHide = false;
				this.ShowHudAfterHide = false;
				this.ShowFooterAfterHide = false;
				this.DialogTransitionMode = DialogTransitionMode.SlideLeft;
			}

			// Both actions are cleared only after hiding ends, and the stored no action is then
			// invoked.
			this.Hide(() => {
				Action callback = this.onClickNo;
				this.onClickYes = null;
				this.onClickNo = null;
				callback();
			});
		}

		#endregion

		/// <summary>
		/// Mode and unit are kept in fields because PlayShow reads them, and the shop's close path
		/// shows again with the same values.
		/// </summary>
		public void Show(Mode mode, IUnit unit, Action callback)
		{
			this.currentMode = mode;
			this.currentUnit = unit;
			Show(callback);
		}

		override protected IEnumerator PlayShow()
		{
			IUnit unit = this.currentUnit;
			this.unitDetailController.Setup(unit);

			// Captured here, as set by whoever showed the dialog, and used below to choose the
			// show animation.
			DialogTransitionMode dialogTransitionMode = this.DialogTransitionMode;

			uint currentAmount = gemHandler.CurrentGemAmount;
			uint requiredAmount = gemHandler.RequiredGemAmountToRecoverEmptyLife;
			this.gemStatusController.Setup(currentAmount, requiredAmount);

			uint consumedGemAmount = gemHandler.ConsumedGemAmount;
			this.gemConsumptionNoticeController.gameObject.SetActive(true);
			this.gemConsumptionNoticeController.Setup(consumedGemAmount);

			// Uses the user player's statistics; its total continue count gives the remaining
			// count.
			Model.Player.Statistic statistic = (this.warField.GetPlayerBySide(Side.User) as User).Statistic;
			uint remainingContinueCount = gemHandler.GetRemainingContinueCount(statistic.TotalContinueCount);
			bool showLimitGuide = gemConsumptionNoticeController.ShouldShowRemainingContinueCountNotice(remainingContinueCount);
			this.limitGuideLabel.gameObject.SetActive(showLimitGuide);
			// The count is unsigned, so this branch means exactly zero and sets the fixed text;
			// with, say, 3 remaining and the guide shown, the format receives "3".
			if (remainingContinueCount <= 0) {
				limitGuideLabel.text = noRemainingCountGuideTextFormat;
			} else if (showLimitGuide) {
				limitGuideLabel.text = string.Format(limitGuideTextFormat, remainingContinueCount.ToString());
			}
			// With no continues left Yes is disabled, whatever the gem amount.
			this.yesButtonController.Enabled = (remainingContinueCount != 0);

			// Shows the dialog again with the same mode and unit, keeping the background, HUD and
			// footer as they are, so the gem amounts are read anew.
			Action onShopClosed = () => {
				this.ShowBackgroundOnShow = false;
				this.HideHudBeforeShow = false;
				this.HideFooterBeforeShow = false;
				Show(currentMode, currentUnit, null);
			};

			if (currentMode == Mode.UnitsAliveExist) {
				this.unitsAliveExistTitleGameObject.SetActive(true);
				this.unitsAliveNotExistTitleGameObject.SetActive(false);

				// The mode's guide and the limit guide label are never shown together.
				this.unitsAliveExistGuideGameObject.SetActive(!showLimitGuide);
				this.unitsAliveNotExistGuideGameObject.SetActive(false);

				this.BasicDialogAnimationController.TitleAnimation = unitsAliveExistTitleAnimation;

				// With enough gems Yes locks input and restores the unit through the player on its
				// side; otherwise Yes opens the purchase dialog, with the background kept for it.
				if (currentAmount >= requiredAmount) {
					this.HideBackgroundOnHide = true;
					this.onClickYes = () => {
						this.UIRootController.LockInput();

						warField.GetPlayerBySide(currentUnit.Side).RecoverEmptyLife(currentUnit);
					};
				} else {
					this.HideBackgroundOnHide = false;
					this.onClickYes = () => {
						// The third argument shows this dialog again with a Normal transition and
						// without redrawing background, HUD or footer.
						purchaseGemConfirmationDialogController.Show(onShopClosed, null, () => {
							ShowBackgroundOnShow = false;
							HideHudBeforeShow = false;
							HideFooterBeforeShow = false;
							DialogTransitionMode = DialogTransitionMode.Normal;
							Show(null);
						}, null);
					};
				}
				// With units alive, No locks input and resumes unit action.
				this.onClickNo = () => {
					this.UIRootController.LockInput();

					this.warField.RestartUnitAction();
				};
			} else {
				this.unitsAliveExistTitleGameObject.SetActive(false);
				this.unitsAliveNotExistTitleGameObject.SetActive(true);

				this.unitsAliveExistGuideGameObject.SetActive(false);
				this.unitsAliveNotExistGuideGameObject.SetActive(!showLimitGuide);
				
				this.BasicDialogAnimationController.TitleAnimation = unitsAliveNotExistTitleAnimation;

				if (currentAmount >= requiredAmount) {
					this.HideBackgroundOnHide = true;
					this.onClickYes = () => {
						this.UIRootController.LockInput();

						warField.GetPlayerBySide(currentUnit.Side).RecoverEmptyLife(currentUnit);
					};
				} else {
					this.HideBackgroundOnHide = false;
					this.onClickYes = () => {
						purchaseGemConfirmationDialogController.Show(onShopClosed, null, () => {
							ShowBackgroundOnShow = false;
							HideHudBeforeShow = false;
							HideFooterBeforeShow = false;
							DialogTransitionMode = DialogTransitionMode.Normal;
							Show(null);
						}, null);
					};
				}
				// Without units alive, No opens the retire confirmation sliding right over the
				// kept background; its yes records Retirement as the win condition, and its no
				// shows this dialog again sliding left.
				this.onClickNo = () => {
					this.retireConfirmationDialogController.ShowBackgroundOnShow = false;
					this.retireConfirmationDialogController.HideHudBeforeShow = false;
					this.retireConfirmationDialogController.HideFooterBeforeShow =false;

					this.retireConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.SlideRight;
					this.retireConfirmationDialogController.Show(() => {
						statistic.AccomplishedWinConditionType = (uint)Model.WinCondition.WinConditionType.Retirement;
					}, () => {
						ShowBackgroundOnShow = false;
						HideHudBeforeShow = false;
						HideFooterBeforeShow = false;
						DialogTransitionMode = DialogTransitionMode.SlideLeft;
						Show(null);
					}, null);
				};
			}
			// Paired with ResetOffset at the end of PlayHide.
			RemoveOffset();

			// Counts pending completion callbacks: each branch adds one and the callback subtracts
			// it.
			int waitCount = 0;
			float delayBeforeShowGemConsumptionNotice = 0f;
			string contentAnimName = null;
			// SlideLeft, as used when returning from the retire confirmation, plays the full
			// dialog show with the background animation; any other mode shows only the frame and
			// delays the buttons and the gem notice by the same amount.
			switch (dialogTransitionMode) {
			case DialogTransitionMode.SlideLeft:
				waitCount += 1;

				this.BasicDialogAnimationController.DelayBeforeShowButtons = 0.06666667f;
				this.BasicDialogAnimationController.Show(dialogTransitionMode, () => waitCount -= 1);

				contentAnimName = "UnitDialogBackground@Show";
				contentAnimation.Play(contentAnimName);
				break;

			default:
				waitCount += 1;

				float delay = 0.26666668f;
				delayBeforeShowGemConsumptionNotice = delay;
				this.BasicDialogAnimationController.DelayBeforeShowButtons = delay;
				this.BasicDialogAnimationController.ShowWithoutContent(() => waitCount -= 1);

				contentAnimName = "UnitDialogContent@Show";
				contentAnimation.Play(contentAnimName);
				break;
			}

			// Only the non-SlideLeft branch sets a delay.
			if (delayBeforeShowGemConsumptionNotice > 0f) {
				yield return new WaitForSeconds(delayBeforeShowGemConsumptionNotice);
			}

			string gemConsumptionNoticeAnimName = "DialogContentElement@Show";
			gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);

			// Ends once the dialog animation has reported back and the content animation has
			// stopped or its component is disabled.
			while (waitCount > 0 ||
				(contentAnimName != null && contentAnimation.enabled && contentAnimation.IsPlaying(contentAnimName))) {
				yield return null;
			}
		}

		/// <summary>
		/// Follows the transition mode as PlayShow does: SlideLeft hides the dialog along with the
		/// background animation; otherwise the content hides first and the rest of the dialog
		/// follows after a fixed wait.
		/// </summary>
		override protected IEnumerator PlayHide()
		{
			int waitCount = 0;

			string contentAnimName = null;
			switch (this.DialogTransitionMode) {
			case DialogTransitionMode.SlideLeft:
				waitCount += 1;

				contentAnimName = "UnitDialogBackground@Hide";
				contentAnimation.Play(contentAnimName);

				this.BasicDialogAnimationController.Hide(this.DialogTransitionMode, () => waitCount -= 1);
				break;

			default:
				contentAnimName = "UnitDialogContent@Hide";
				contentAnimation.Play(contentAnimName);

				yield return new WaitForSeconds(0.13333334f);

				waitCount += 1;
				this.BasicDialogAnimationController.HideWithoutContent(() => waitCount -= 1);
				break;
			}

			// The notice animation plays only if the notice is active.
			if (gemConsumptionNoticeController.gameObject.activeInHierarchy) {
				string gemConsumptionNoticeAnimName = "DialogContentElement@Hide";
				gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);
			}

			while (waitCount > 0 ||
				(contentAnimName != null && contentAnimation.enabled && contentAnimation.IsPlaying(contentAnimName))) {
				yield return null;
			}

			ResetOffset();
		}
	}
}
