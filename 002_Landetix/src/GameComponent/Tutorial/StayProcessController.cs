/*
 * Holds the tutorial in place by blocking both the TouchManager and the NGUI input paths,
 * optionally with a system message. When the settings contain Text, Initialize builds a tutorial
 * root and a camera layer, and places a SystemDialog on the camera layer that is initialized
 * against the root. Play guards both input paths, takes the back key, shows any message, then
 * finishes the model and calls back at once, so input stays blocked until PlayPostProcess.
 * PlayPostProcess gives back the key, cancels a quit dialog that is still open, lifts both guards
 * and, when there is text, destroys both roots and cleans up the message controller.
 */
using System;
using UnityEngine;
using Landetix.Model.Tutorial;
using TeldaRel.Scene;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Tutorial
{
	public class StayProcessController : TutorialProcessControllerBase, IBackKeyAcceptable
	{
		/// <summary>
		/// Set only when the settings contain Text; it gates creating, showing and tearing down the
		/// message objects.
		/// </summary>
		private bool hasText = false;

		private SystemMessageController systemMessageController;

		private UIRoot root;

		private UIRoot tutorialCameraLayer;

		/// <summary>
		/// True while a quit dialog opened by Back is still open; the dialog's close event resets
		/// it, so PlayPostProcess cancels only a dialog that is still showing.
		/// </summary>
		private bool isBackPressed = false;

		private AlertDialog alertDialog;

		private string nguiGuardKey = "StayProcessController.NguiGuardKey";

		private string touchManagerGuardKey = "StayProcessController.TouchManagerGuardKey";


		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);
			if (this.tutorialProcessModel.CommandSettings.ContainsKey ("Text")) {
				hasText = true;
				string text = this.tutorialProcessModel.CommandSettings ["Text"].ToString ();
				// A setting with Text must also carry TextPosition, which is read here without a
				// check.
				string textPosition = this.tutorialProcessModel.CommandSettings ["TextPosition"].ToString ();

				// Root
				UIRoot rootPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialRoot");
				root = Instantiate(rootPrefab) as UIRoot;

				// Camera, Layer
				UIRoot cameraLayerPrefab = Resources.Load<UIRoot> ("Prefabs/Tutorial/TutorialCameraLayer");
				tutorialCameraLayer = Instantiate (cameraLayerPrefab) as UIRoot;

				// CameraLayerにシステムメッセージを追加
				TutorialCameraLayerController layerController	 = tutorialCameraLayer.GetComponent <TutorialCameraLayerController> ();		
				GameObject systemDialogPrefab = Resources.Load<GameObject>("Prefabs/Common/SystemDialog");
				GameObject systemDialog = layerController.AddNGUIChild (systemDialogPrefab);
				systemDialog.transform.localPosition = new Vector2 (0, 0);
				systemMessageController = systemDialog.GetComponent<SystemMessageController>();
				systemMessageController.Initialize(root.gameObject, text, textPosition);
			}
		}

		public override void Play(System.Action callback = null)
		{
			TurnOffTouchManager ();
			TurnOffNGUITouch ();

			// Backキーの無効化
			HistoryManager.PushBackableElem(this);

			if (hasText) {
				systemMessageController.Show();
			}

			tutorialProcessModel.Finish();
			if (callback != null) callback();
		}

		public void Back()
		{
			isBackPressed = true;

			alertDialog = AlertDialog.OpenQuitApplicationDialog();
			alertDialog.OnDialogClosed += () => {
				isBackPressed = false;
			};
		}

		public override void PlayPostProcess()
		{
			// Backキーの有効化.
			HistoryManager.RemoveBackableElem(this);

			if (isBackPressed) {
				alertDialog.Cancel ();
			}

			// Both guards are lifted with the same keys that Play used to take them.
			TurnOnNGUITouch ();
			TurnOnTouchManager ();

			if (hasText) {
				if (root != null) {
					Destroy (root.gameObject);
				}

				if (tutorialCameraLayer != null) {
					Destroy (tutorialCameraLayer.gameObject);
				}

				if (systemMessageController != null) {
					systemMessageController.ExecutePostProcess ();
				}
			}
		}

		private void TurnOffTouchManager() {
			TouchGuardManager.GuardTouchManager (touchManagerGuardKey);
		}

		private void TurnOnTouchManager() {
			TouchGuardManager.UnguardTouchManager (touchManagerGuardKey);
		}

		private void TurnOffNGUITouch() {
			TouchGuardManager.GuardNGUI (nguiGuardKey);
		}

		private void TurnOnNGUITouch() {
			TouchGuardManager.UnguardNGUI (nguiGuardKey);
		}
	}
}
