/*
 * Shows the reward details of the current war field in a full-screen dialog by using the world
 * map's reward detail builder. The first show builds the view into contentRoot and adjusts it to
 * fit this dialog, and later shows reuse it. Close slides the dialog right and runs the action
 * given to Show.
 */
namespace Landetix.GameComponent.WarField.Controller
{
	using System;
	using System.Collections;

	using UnityEngine;


	using Landetix.GameComponent.Common;
	using Landetix.GameComponent.WarField.Model;

	public class RewardDetailController : FullScreenModalController
	{
		[SerializeField] private GameObject contentRoot;

		private Action onClickClose = null;

		private IWarField warField;
		/// <summary>
		/// Set inside the builder's callback; until it is set, each show starts a build again.
		/// </summary>
		private bool initialized = false;

		protected override void Start()
		{
			base.Start();

			// The close button is found under the child "CloseButton", and its handler is detached
			// through destroy.
			Transform closeButtonObj = this.transform.FindChild("CloseButton");
			ButtonController closeButtonController = closeButtonObj.GetComponentInChildren<ButtonController>();
			closeButtonController.Click += OnClickClose;
			destroy += () => closeButtonController.Click -= OnClickClose;
		}

		public void Initialize(WarFieldController warFieldController)
		{
			warField = warFieldController.WarField;
		}

		/// <summary>
		/// The back action behaves like Close.
		/// </summary>
		public override void Back()
		{
			OnClickClose();
		}

		private void OnClickClose()
		{
			if (UIRootController.IsInputLocked) return;

			this.HideBackgroundOnHide = false;
			this.ShowHudAfterHide = false;
			this.ShowFooterAfterHide = false;
			this.DialogTransitionMode = DialogTransitionMode.SlideRight;
			// The action is cleared before it runs, so each Show's action fires once.
			this.Hide(() => {
				Action callback = this.onClickClose;
				this.onClickClose = null;
				if (callback != null) {
					callback();
				}
			});
		}

		public void Show(Action onClickClose, Action callback)
		{
			this.onClickClose = onClickClose;
			Show(callback);
		}

		override protected IEnumerator PlayShow()
		{
			if (initialized == false) {
				Landetix.GameComponent.WorldMap.RewardDetail.RewardDetailViewBuilder builder = GetComponent<Landetix.GameComponent.WorldMap.RewardDetail.RewardDetailViewBuilder>();
				Landetix.Model.WorldMap.RewardDetail.WarFieldRewardDetailViewModel viewModel = new Landetix.Model.WorldMap.RewardDetail.WarFieldRewardDetailViewModelBuilder().BuildByWarFieldID(warField.ID);
				UIPanel rewardPanel = null;
				// Adapts the built view: it moves the subtree to this dialog's layer, hides its
				// title, removes its own UIPanel, raises every widget's depth by 200, re-anchors
				// every rect and fades the view in.
				IEnumerator buildInitializer = builder.BuildInitializer(contentRoot, viewModel, (Landetix.GameComponent.WorldMap.RewardDetail.RewardDetailController controller) => {
					Action<Transform> changeLayer = null;
					// Declared first as null so the lambda can call itself for each child.
					changeLayer = (Transform trans) => {
						trans.gameObject.layer = this.gameObject.layer;
						foreach (Transform childTransform in trans) {
							changeLayer(childTransform);
						}
					};
					changeLayer(controller.transform);

					rewardPanel = controller.GetComponentInChildren<UIPanel>();
					GameObject gobj = rewardPanel.gameObject;

					Transform title = gobj.transform.FindChild("Title");
					title.gameObject.SetActive(false);
					GameObject.Destroy(rewardPanel);

					UIWidget[] uiWidgets = gobj.transform.GetComponentsInChildren<UIWidget>();
					foreach (UIWidget uiWidget in uiWidgets) {
						uiWidget.depth += 200;
					}

					UIRect[] uiRects = gobj.transform.GetComponentsInChildren<UIRect>();
					foreach (UIRect uiRect in uiRects) {
						uiRect.ResetAnchors();
						uiRect.UpdateAnchors();
					}

					TweenAlpha.Begin(controller.gameObject, 0f, 1f);

					this.initialized = true;
				});
				// The dialog animation starts only after the build has finished.
				yield return StartCoroutine(buildInitializer);
			}

			RemoveOffset();

			int waitCount = 1;
			this.BasicDialogAnimationController.Show(this.DialogTransitionMode, () => waitCount -= 1);
			while (waitCount > 0) {
				yield return null;
			}
		}

		override protected IEnumerator PlayHide()
		{
			// Waits for the hide callback before ResetOffset undoes PlayShow's RemoveOffset.
			int waitCount = 1;
			this.BasicDialogAnimationController.Hide(this.DialogTransitionMode, () => waitCount -= 1);
			while (waitCount > 0) {
				yield return null;
			}

			ResetOffset();
		}
	}
}
