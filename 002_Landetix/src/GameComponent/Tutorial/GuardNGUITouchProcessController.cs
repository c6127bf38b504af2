/*
 * Runs a tutorial step built around a registered touch mask, a tap circle guide drawn over the
 * masked object and a system message. Initialize registers for back key handling, guards touch and
 * reads text, position, mask ID and marker settings. It then builds a camera layer holding the tap
 * circle and a tutorial root holding a hidden system dialog. Play applies the mask, which releases
 * the guard and finishes the step, and a coroutine waits for a sound bank before it shows the
 * circle and fades in the message. Update keeps the circle on the masked center, and
 * PlayPostProcess removes everything, running from OnDestroy if the director never called it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using TeldaRel;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Tutorial {
	public class GuardNGUITouchProcessController : TutorialProcessControllerBase, IBackKeyAcceptable {
		private string text;
		private string textPosition;
		private TouchMaskDataHolder.TutorialMaskID maskID;
		private Marker marker;
		private SystemMessageController systemMessageController = null;
		/// <summary>
		/// Delay in seconds between starting the tap circle animation and fading in the system
		/// message.
		/// </summary>
		private float waitInkAnimationForSystemDialog = 0.2f;
		private string touchGuardKey = "GuardNGUITouchProcessController.GuardKey";
		private UIRoot rootObject = null;
		private TapCircleGuideAnimation tapCircleGuideAnimation;
		private UIRoot tutorialCameraLayer;
		private ITutorialMask mask;
		/// <summary>
		/// Set by the mask's WidgetDestroyed event. Once it is true, Update stops moving the tap
		/// circle.
		/// </summary>
		private bool maskedWidgetDestroyed = false;
		private GameObject goTextLabel;
		private GameObject goTapCircle;
		private bool isBackPressed = false;
		private AlertDialog alertDialog;
		/// <summary>
		/// Set once this controller has re-pushed itself on the back stack, or once Back has run,
		/// so Update reorders the stack at most once.
		/// </summary>
		private bool modifiedBackableElem = false;
		/// <summary>
		/// Size of the back stack right after this controller pushed itself in Initialize. A larger
		/// size later means something was pushed after it.
		/// </summary>
		private int BackableElemCount;
		/// <summary>
		/// Prevents a second teardown when OnDestroy runs after the director has already called
		/// PlayPostProcess.
		/// </summary>
		private bool playedPostProcess = false;

		public GuardNGUITouchProcessController() : base() {
		}

		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {

			HistoryManager.PushBackableElem (this);
			// The count is taken right after the push, so it includes this controller.
			this.BackableElemCount = HistoryManager.BackableElemStack.Count;
			TouchGuardManager.Guard (touchGuardKey);

			base.Initialize (tutorialProcessModel, resourceCache);

			ParseCommandSettings ();

			// create CameraLayer
			UIRoot cameraLayerPrefab = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialCameraLayer");
			this.tutorialCameraLayer = GameObject.Instantiate (cameraLayerPrefab);

			// get mask.
			this.mask = Singleton<TouchMaskDataHolder>.Instance.GetMaskData(maskID);
			// This subscription lets Update stop following the widget after the widget is
			// destroyed.
			this.mask.WidgetDestroyed += this.OnWidgetDestroyed;

			// instantiate tapcircle
			GameObject tapCircle = Resources.Load<GameObject>("Prefabs/Tutorial/TapCircle");
			// The prefab takes the camera layer's layer before AddChild creates its copy under
			// that layer.
			tapCircle.layer = tutorialCameraLayer.gameObject.layer;
			goTapCircle = NGUITools.AddChild(tutorialCameraLayer.gameObject, tapCircle);
			// The circle stays hidden until PlayEnumerator has loaded the sound bank.
			goTapCircle.gameObject.SetActive (false);
			// The circle widget takes the marker size, which is 200 by 200 when there is no Marker
			// setting.
			goTapCircle.GetComponent<UIWidget> ().width = this.marker.width;
			goTapCircle.GetComponent<UIWidget> ().height = this.marker.height;
			tapCircleGuideAnimation = goTapCircle.GetComponent<TapCircleGuideAnimation> ();
			tapCircleGuideAnimation.Initalize ();

			// create root object.
			UIRoot rootUI = Resources.Load<UIRoot>("Prefabs/Tutorial/TutorialRoot");
			this.rootObject = GameObject.Instantiate (rootUI);
			rootObject.gameObject.layer = LayerMask.NameToLayer ("Tutorial");
			rootObject.gameObject.GetComponent<UIPanel>().ResetAnchors();

			// instantiate SystemDialog
			GameObject systemDialogTextLabel = Resources.Load<GameObject>("Prefabs/Common/SystemDialog");
			this.goTextLabel = NGUITools.AddChild (rootObject.gameObject, systemDialogTextLabel);
			this.goTextLabel.transform.localPosition = new Vector2 (0.0f, 0.0f);
			this.systemMessageController = goTextLabel.GetComponent<SystemMessageController> ();
			this.systemMessageController.Initialize (this.rootObject.gameObject, this.text, this.textPosition);
			// A zero-duration tween to alpha 0 hides the message at once. PlayEnumerator later
			// tweens it back to alpha 1.
			TweenAlpha.Begin (this.systemMessageController.gameObject, 0f, 0.0f);
		}

		private void ParseCommandSettings() {
			text = tutorialProcessModel.CommandSettings ["Text"].ToString ();
			// TextPosition is optional and defaults to "bottom".
			if (tutorialProcessModel.CommandSettings.ContainsKey ("TextPosition")) {
				textPosition = tutorialProcessModel.CommandSettings ["TextPosition"].ToString ();
			} else {
				textPosition = "bottom";
			}
			// MaskID is parsed as an unsigned integer and cast to the mask enum.
			maskID = (TouchMaskDataHolder.TutorialMaskID)uint.Parse (tutorialProcessModel.CommandSettings ["MaskID"].ToString ());
			if (tutorialProcessModel.CommandSettings.ContainsKey ("Marker")) {
				Dictionary<string, string> markerSet = new Dictionary<string, string> ();
				// Marker entries are copied into a string dictionary and parsed, with Width and
				// Height as integers and the offsets as floats. For example, {Width:120,
				// Height:80, OffsetX:0, OffsetY:-40} gives a 120 by 80 circle placed 40 units
				// below the center.
				System.Collections.IDictionary markerSettingsDictionary = tutorialProcessModel.CommandSettings ["Marker"] as System.Collections.IDictionary;
				foreach(System.Collections.DictionaryEntry de in markerSettingsDictionary) {
					markerSet.Add(de.Key.ToString(), de.Value.ToString());
				}
				marker = new Marker (
					int.Parse (markerSet ["Width"]),
					int.Parse (markerSet ["Height"]),
					float.Parse (markerSet ["OffsetX"]),
					float.Parse (markerSet ["OffsetY"])
				);
			} else {
				marker = new Marker (200, 200, 0.0f, 0.0f);
			}
		}

		public override void Update() {
			// If the stack has grown since Initialize, for example from 3 to 4, this controller is
			// removed and pushed again, once.
			if (!this.modifiedBackableElem && this.BackableElemCount < HistoryManager.BackableElemStack.Count) {
				HistoryManager.RemoveBackableElem (this);
				HistoryManager.PushBackableElem (this);
				this.modifiedBackableElem = true;
			}
			if (this.maskedWidgetDestroyed) {
				return;
			}
			if (this.tapCircleGuideAnimation == null) {
				return;
			}
			// The world position is first set to the masked center, and then the marker offset is
			// added in local space.
			this.tapCircleGuideAnimation.gameObject.transform.position = this.mask.GetMaskedCenter ();
			this.tapCircleGuideAnimation.gameObject.transform.localPosition += new Vector3 (this.marker.offsetX, this.marker.offsetY, 0.0f);
		}

		private struct Marker {
			public int width;
			public int height;
			public float offsetX;
			public float offsetY;
			public Marker(int width, int height, float offsetX, float offsetY) {
				this.width = width;
				this.height = height;
				this.offsetX = offsetX;
				this.offsetY = offsetY;
			}
		}

		/// <summary>
		/// CreateMask finishes the step right away, so the callback runs before the coroutine has
		/// shown the circle or the message.
		/// </summary>
		public override void Play (Action callback = null) {
			CreateMask ();
			StartCoroutine (PlayEnumerator());
			if (callback != null) {
				callback ();
			}
		}

		public void Back() {
			this.isBackPressed = true;
			// Setting this stops Update from reordering the back stack after the quit dialog is
			// opened.
			this.modifiedBackableElem = true;
			if (this.tapCircleGuideAnimation != null) {
				this.tapCircleGuideAnimation.Stop ();
			}
			this.alertDialog = AlertDialog.OpenQuitApplicationDialog ();
			// When the dialog closes, the circle animation stopped above starts again.
			this.alertDialog.OnDialogClosed += () => {
				if (this.tapCircleGuideAnimation != null) {
					this.tapCircleGuideAnimation.Play ();
				}
				this.isBackPressed = false;
			};
		}

		private IEnumerator PlayEnumerator() {
			Singleton<DeALAudio>.Instance.LoadBank ("CommonNaviSE");
			// Polls once per frame until the bank reports that it is loaded.
			while (!(Singleton<DeALAudio>.Instance.IsBankLoaded ("CommonNaviSE"))) {
				yield return null;
			}

			this.goTapCircle.SetActive (true);
			this.tapCircleGuideAnimation.Play ();
			yield return new WaitForSeconds (this.waitInkAnimationForSystemDialog);
			if (this.systemMessageController != null) {
				TweenAlpha.Begin (this.systemMessageController.gameObject, 0f, 1.0f);
				this.systemMessageController.Show ();
			}
		}

		public override void PlayPostProcess () {
			this.playedPostProcess = true;
			HistoryManager.RemoveBackableElem(this);
			if (this.isBackPressed) {
				this.alertDialog.Cancel ();
			}
			// The mask is looked up again by ID and is unmasked only if one is registered.
			ITutorialMask mask = Singleton<TouchMaskDataHolder>.Instance.GetMaskData(this.maskID);
			if (mask != null) {
				mask.Unmask ();
			}
			if (this.tutorialCameraLayer != null) {
				UnityEngine.GameObject.Destroy (this.tutorialCameraLayer.gameObject);
			}
			if (this.systemMessageController != null) {
				this.systemMessageController.ExecutePostProcess ();
			}
			if (this.rootObject != null) {
				UnityEngine.GameObject.Destroy (this.rootObject.gameObject);
			}
		}

		private void CreateMask() {
			if (mask != null) {
				// With no registered mask, the touch guard stays on and the step is not finished
				// here.
				mask.Mask (this.tutorialCameraLayer.gameObject);
				TouchGuardManager.Unguard (touchGuardKey);
				this.tutorialProcessModel.Finish ();
			}
		}

		private IEnumerator ShowText() {
			yield return null;
		}

		private void OnWidgetDestroyed() {
			this.maskedWidgetDestroyed = true;
		}

		private void OnDestroy() {
			// Handles the case where this component is destroyed before the director called
			// PlayPostProcess.
			if (!this.playedPostProcess) {
				this.PlayPostProcess ();
			}
		}
	}
}
