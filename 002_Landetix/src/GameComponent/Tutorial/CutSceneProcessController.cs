/*
 * Plays a tutorial cut scene as one tutorial step. Initialize reads the cut scene ID from the
 * step's command settings and creates a cut scene object from a prefab. Play goes through a
 * coroutine, then registers this controller for back key handling and starts the scene. When the
 * scene ends, the step is finished, touch is guarded, the director is sent OnCutSceneEnd and the
 * callback runs. PlayPostProcess releases the guard, leaves back key handling, cancels a quit
 * dialog that Back left open and destroys the cut scene object.
 */
using System;
using System.Collections;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;
using static Landetix.Dao.MasterData.TutorialProcess;

namespace Landetix.GameComponent.Tutorial {
	public class CutSceneProcessController : TutorialProcessControllerBase, IBackKeyAcceptable {
		private uint cutSceneID;
		private TutorialCutSceneController tutorialCutSceneController;
		private bool isBackPressed = false;
		private AlertDialog alertDialog;
		private string touchGuardKey = "CutSceneProcessController.GuardKey";

		public CutSceneProcessController() : base(){
		}

		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {
			base.Initialize (tutorialProcessModel, resourceCache);

			// The setting value is converted with ToString and parsed, so a value that is not an
			// unsigned integer makes uint.Parse throw.
			this.cutSceneID = uint.Parse(this.tutorialProcessModel.CommandSettings ["CutSceneID"].ToString());
			// instantiate tutorialCutScene
			GameObject tutorialCutScenePrefab = Resources.Load<GameObject>("Prefabs/CutScene/TutorialCutScene");
			GameObject instantiatedTutorialCutSceneObject = GameObject.Instantiate (tutorialCutScenePrefab);
			this.tutorialCutSceneController = instantiatedTutorialCutSceneObject.GetComponent<TutorialCutSceneController> ();
			this.tutorialCutSceneController.Initialize (resourceCache);
		}

		public override void Play(Action callback = null) {
			StartCoroutine(WaitForAlertDialogCloseEnumerator(() => {
				HistoryManager.PushBackableElem(this);
				this.tutorialCutSceneController.Play(this.cutSceneID, () => {
					this.tutorialProcessModel.Finish ();
					TouchGuardManager.Guard(touchGuardKey);
					Singleton<TutorialDirector>.Instance.TryProgress (TutorialFlowTrigger.OnCutSceneEnd);
					Debug.Log ("CutScene process Play");
					if (callback != null) {
						callback ();
					}
				});
			}));
		}

		public override void PlayPostProcess () {
			TouchGuardManager.Unguard (touchGuardKey);
			// When Initialize never created the cut scene controller, this returns after the touch
			// guard has already been released.
			if (this.tutorialCutSceneController == null) {
				return;
			}
			HistoryManager.RemoveBackableElem(this);
			if (this.isBackPressed) {
				this.alertDialog.Cancel ();
			}
			GameObject.Destroy (this.tutorialCutSceneController.gameObject);
		}

		public void Back() {
			// The flag stays true until the quit dialog closes, so PlayPostProcess knows whether a
			// dialog is still open and must be cancelled.
			isBackPressed = true;
			alertDialog = AlertDialog.OpenQuitApplicationDialog ();
			alertDialog.OnDialogClosed += () => {
				this.isBackPressed = false;
			};
		}

		private IEnumerator WaitForAlertDialogCloseEnumerator(Action callback) {
			AlertDialog alertDialog = Singleton<AlertDialogManager>.Instance.CurrentDialog;
			HistoryManager.Dump();
			while (alertDialog != null) {
				yield return null;
			}
			if (callback != null) {
				callback ();
			}
		}
	}
}
