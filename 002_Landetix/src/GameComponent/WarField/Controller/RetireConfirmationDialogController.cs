/*
 * Shows a full-screen dialog that confirms retiring or giving up a battle and lists the loot
 * dropped so far. PlayShow picks the title by whether the user still has units on any area, fills
 * the loot list and the gem consumption notice, and on chain war fields adds a score board on the
 * first show. Yes hides the dialog, runs the caller's yes action and then retires the war field;
 * No slides right and runs the caller's no action. Initialize must run before the first show.
 */
namespace Landetix.GameComponent.WarField.Controller
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;


	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.WarField.Model;
	using Landetix.GameComponent.WarField.Model.Chain;
	using Landetix.GameComponent.WarField.Model.Player;
	using Landetix.GameComponent.WarField.Model.Score;

	public class RetireConfirmationDialogController : FullScreenModalController
	{
		[SerializeField] private GemConsumptionNoticeController gemConsumptionNoticeController;
		[SerializeField] private Animation gemConsumptionNoticeAnimation;

		[SerializeField] private GameObject contentRoot;

		[SerializeField] private UILabel guideLabel;
		[SerializeField] private Transform lootHeaderTransform;
		[SerializeField] private Transform lootContentTransform;

		/// <summary>
		/// Found in Start as the child "Title"; its sprite is swapped and resized on each show.
		/// </summary>
		private UISprite titleSprite;

		/// <summary>
		/// Set by Show and cleared after either button's hide finishes.
		/// </summary>
		private Action onClickYes = null;
		private Action onClickNo = null;

		private DroppedLootListController droppedLootListController;
		private IWarField warField;
		private GemHandler gemHandler;

		protected override void Start()
		{
			base.Start();

			this.titleSprite = transform.FindChild("Title").GetComponent<UISprite>();

			ButtonController[] buttonControllers = GetComponentsInChildren<ButtonController>();
			foreach (ButtonController buttonController in buttonControllers) {
				GameObject gameObject = buttonController.transform.parent.gameObject;
				if (gameObject.name == "YesButton") {
					buttonController.Click += OnClickYes;
					destroy += () => buttonController.Click -= OnClickYes;
				} else if (gameObject.name == "NoButton") {
					buttonController.Click += OnClickNo;
					destroy += () => buttonController.Click -= OnClickNo;
				}
			}
		}

		/// <summary>
		/// Caches the war field, sets up the loot list found among the children and gets the user
		/// player's GemHandler.
		/// </summary>
		public void Initialize(WarFieldController warFieldController)
		{
			warField = warFieldController.WarField;

			droppedLootListController = GetComponentInChildren<DroppedLootListController>();
			droppedLootListController.Initialize(warField);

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

			this.HideBackgroundOnHide = false;
			this.ShowHudAfterHide = false;
			this.ShowFooterAfterHide = false;
			this.DialogTransitionMode = DialogTransitionMode.Normal;
			// The caller's action runs before Retire, so the recover dialog can record the
			// Retirement win condition first.
			this.Hide(() => {
				Action callback = this.onClickYes;
				this.onClickYes = null;
				this.onClickNo = null;
				if (callback != null) {
					callback();
				}

				warField.Retire(false);
			});
		}

		private void OnClickNo()
		{
			if (UIRootController.IsInputLocked) return;

			this.HideBackgroundOnHide = false;
			this.ShowHudAfterHide = false;
			this.ShowFooterAfterHide = false;
			// Slides right, matching the recover dialog, which shows again sliding left.
			this.DialogTransitionMode = DialogTransitionMode.SlideRight;
			this.Hide(() => {
				Action callback = this.onClickNo;
				this.onClickYes = null;
				this.onClickNo = null;
				if (callback != null) {
					callback();
				}
			});
		}

		#endregion

		public void Show(Action onClickYes, Action onClickNo, Action callback)
		{
			this.onClickYes = onClickYes;
			this.onClickNo = onClickNo;
			Show(callback);
		}

		override protected IEnumerator PlayShow()
		{
			IPlayer player = warField.GetPlayerBySide(Side.User);
			string spriteName = null;

			// Shows the retire title while any unit remains on an area, and the lose title
			// otherwise.
			if (player.Deck.UnitsOnAnyArea().Count > 0) {
				spriteName = "RetireConfirmationPanelTitle";
			} else {
				spriteName = "LoseConfirmationPanelTitle";
			}
			this.titleSprite.spriteName = spriteName;
			// The sprite takes the width and height of its atlas entry.
			UISpriteData titleSpriteData = this.titleSprite.GetAtlasSprite();
			this.titleSprite.width = titleSpriteData.width;
			this.titleSprite.height = titleSpriteData.height;

			this.droppedLootListController.Setup();

			// Without a GemHandler on the user player the notice stays hidden.
			if (this.gemHandler == null) {
				this.gemConsumptionNoticeController.gameObject.SetActive(false);
			} else {
				uint consumedGemAmount = gemHandler.ConsumedGemAmount;
				this.gemConsumptionNoticeController.gameObject.SetActive(true);
				this.gemConsumptionNoticeController.Setup(consumedGemAmount);

				string gemConsumptionNoticeAnimName = "DialogContentElement@Show";
				gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);
			}

			WarFieldChain warFieldChain = (warField as Component).GetComponent<WarFieldChain>();
			if (warFieldChain != null) {
				Chain.RetireChainConfirmationController retireChainConfirmationController = GetComponentInChildren<Chain.RetireChainConfirmationController>();
				// The score board is built once: if the user player has an IWarFieldScore, the
				// prefab is added under contentRoot, the loot header and list shift by its offset
				// and the guide is turned off; later shows find this child, so the shift is
				// applied only once.
				if (retireChainConfirmationController == null) {
					IPlayer userPlayer = warField.GetPlayerBySide(Side.User);
					IWarFieldScore score = (userPlayer as Component).GetComponent(typeof(IWarFieldScore)) as IWarFieldScore;
					if (score != null) {
						GameObject retireChainConfirmationPrafab = Resources.Load<GameObject>("Prefabs/WarField/Chain/RetireChainConfirmation");
						GameObject retireChainConfirmationControllerGO = NGUITools.AddChild(contentRoot, retireChainConfirmationPrafab);
						retireChainConfirmationController = retireChainConfirmationControllerGO.GetComponentInChildren<Chain.RetireChainConfirmationController>();
						retireChainConfirmationController.Initialize(score);

						lootHeaderTransform.localPosition = lootHeaderTransform.localPosition + retireChainConfirmationController.LootWidgetOffset;
						lootContentTransform.localPosition = lootContentTransform.localPosition + retireChainConfirmationController.LootWidgetOffset;

						guideLabel.enabled = false;
					}
				}
				// Updated on every show of a chain war field.
				if (retireChainConfirmationController != null) {
					retireChainConfirmationController.UpdateScoreBoard();
				}
			}

			RemoveOffset();

			// Waits for the dialog animation's completion callback.
			int waitCount = 1;
			this.BasicDialogAnimationController.Show(this.DialogTransitionMode, () => waitCount -= 1);
			while (waitCount > 0) {
				yield return null;
			}
		}

		override protected IEnumerator PlayHide()
		{
			if (gemConsumptionNoticeController.gameObject.activeInHierarchy) {
				string gemConsumptionNoticeAnimName = "DialogContentElement@Hide";
				gemConsumptionNoticeAnimation.Play(gemConsumptionNoticeAnimName);
			}

			int waitCount = 1;
			this.BasicDialogAnimationController.Hide(this.DialogTransitionMode, () => waitCount -= 1);
			while (waitCount > 0) {
				yield return null;
			}

			// Paired with RemoveOffset in PlayShow.
			ResetOffset();
		}
	}
}
