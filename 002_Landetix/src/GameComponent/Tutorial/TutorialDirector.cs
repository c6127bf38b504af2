/*
 * Drives the tutorials as a singleton component. The Prepare methods build a process manager for
 * each tutorial ID that is not yet cleared and keep it in a dictionary keyed by that ID.
 * TryProgress offers a flow trigger to every kept manager. For each manager whose current step
 * matches, the previous controller is post-processed and destroyed, and the factory builds a new
 * one on this object and plays it. When every manager has called back, managers whose steps are
 * all cleared are dropped. The isTryingProgress flag lets only one progress run proceed at a time
 * and makes preparation wait for it to end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Model;
using Landetix.Model.Tutorial;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.Model.WarField;
using Landetix.Model.FeaturedContent;

namespace Landetix.GameComponent.Tutorial {
	public class TutorialDirector : Singleton<TutorialDirector> {
		/// <summary>
		/// The war field ID that starts the AutoDeckSelection tutorial in PrepareWarFieldSelection.
		/// </summary>
		private const uint AutoDeckSelectionWarFieldID = 100102;

		// tutorial
		private Dictionary<uint, TutorialProcessManager> tutorialProcessManagers;
		/// <summary>
		/// The single controller currently playing across all managers. A new step replaces it only
		/// after its post-process has run.
		/// </summary>
		private ITutorialProcessController currentProcessController = null;
		private IResourceCache resourceCache;
		private TutorialActionDelegateHolder tutorialActionDelegateHolder;
		private TutorialProcessControllerFactory tutorialProcessControllerFactory;
		/// <summary>
		/// True from the start of a progress run until its completion callback. Both progress runs
		/// and preparation wait while it is set.
		/// </summary>
		private bool isTryingProgress = false;

		protected override void Awake() {
			base.Awake();

			this.Initialize();
		}

		/// <summary>
		/// Resets all state, and Awake calls it.
		/// </summary>
		public void Initialize() {
			this.resourceCache = Singleton<CachedResourceManager>.Instance.ResourceCache;
			this.currentProcessController = null;

			this.tutorialProcessManagers = new Dictionary<uint, TutorialProcessManager> ();
			this.tutorialActionDelegateHolder = new TutorialActionDelegateHolder ();
			this.tutorialProcessControllerFactory = new TutorialProcessControllerFactory (this.tutorialActionDelegateHolder);
		}

		public void PrepareFirstTime(TutorialID tutorialID) {
			StartCoroutine (this.PrepareFirstTimeEnumerator (tutorialID));
		}

		public void PrepareWarFieldSelection(uint warFieldID) {
			switch (warFieldID) {
			case AutoDeckSelectionWarFieldID:
				this.PrepareFirstTime (TutorialID.AutoDeckSelection);
				break;
			default:
				break;
			}
		}

		public void PrepareDeckOrganize() {
			// The deck organize tutorial is skipped while AutoDeckSelection is kept and still
			// uncleared.
			if (this.IsProcessing (TutorialID.AutoDeckSelection)) {
				return;
			}
			this.PrepareFirstTime (TutorialID.FirstOrganizeDeck);
		}

		private IEnumerator PrepareFirstTimeEnumerator (TutorialID tutorialID) {
			// Waiting here keeps the dictionary unchanged while a progress run is enumerating it.
			while(this.isTryingProgress) {
				yield return null;
			}

			TutorialProcessManager tutorialProcessManager = null;
			// A tutorial already in the dictionary is not built again. A newly built one that is
			// already cleared is dropped without being stored, so the dictionary holds only
			// managers that were uncleared when built.
			if (!this.tutorialProcessManagers.TryGetValue ((uint)tutorialID, out tutorialProcessManager)) {
				tutorialProcessManager = new TutorialProcessManagerBuilder ().BuildByTutorialID ((uint)tutorialID);
				if (tutorialProcessManager.IsCleared ()) {
					yield break;
				}
				tutorialProcessManager.EndProcess += this.OnEndProcess;
				this.tutorialProcessManagers.Add ((uint)tutorialID, tutorialProcessManager);
			}
		}

		public void PrepareForCity() {
			// The city tutorials are checked in order and only the first uncleared one is
			// prepared. For example, with City cleared and ReturnToWorldMapFromWarField uncleared,
			// only that tutorial is prepared and the option button is locked.
			if (!this.IsCleared (TutorialID.City)) {
				this.PrepareFirstTime (TutorialID.City);
				this.tutorialActionDelegateHolder.DoAction (TutorialActionID.SetDisabledCameraOperation, () => {
					Debug.Log ("disable camera");
				});
				this.LockHud ();
				return;
			}
			if (!this.IsCleared (TutorialID.ReturnToWorldMapFromWarField)) {
				this.PrepareFirstTime (TutorialID.ReturnToWorldMapFromWarField);
				Landetix.GameComponent.Hud.HudManager.LockOptionButton ();
				return;
			}
			if (!this.IsCleared (TutorialID.CityLastCutScene)) {
				this.PrepareFirstTime (TutorialID.CityLastCutScene);
				return;
			}
		}

		public void PrepareForWarFieldSpecialArea(SpecialAreaType specialAreaType) {
			switch (specialAreaType) {
			case SpecialAreaType.PositiveForUser:
				this.PrepareFirstTime (TutorialID.FirstAppearedPositiveForUserArea);
				break;
			case SpecialAreaType.PositiveOrNegative:
				this.PrepareFirstTime (TutorialID.FirstAppearedPositiveOrNegativeArea);
				break;
			case SpecialAreaType.Positive:
				this.PrepareFirstTime (TutorialID.FirstAppearedPositiveArea);
				break;
			case SpecialAreaType.PositiveAtLeastAnyOne:
				this.PrepareFirstTime (TutorialID.FirstAppearedPositiveAtLeastAnyOneArea);
				break;
			default:
				// Any other area type throws.
				throw new Exception ("special Area Type is not defined:" + specialAreaType);
			}
		}

		public void RegisterTutorialAction(TutorialActionID actionID, TutorialAction action) {
			this.tutorialActionDelegateHolder.RegisterAction (actionID, action);
		}

		public void UnregisterTutorialAction(TutorialActionID actionID) {
			this.tutorialActionDelegateHolder.UnregisterAction (actionID);
		}

		public void UnregisterAllTutorialAction() {
			this.tutorialActionDelegateHolder.UnregisterAll ();
		}

		public Common.Scenes GetNextSceneForTitleScene() {
			UserTutorialModelBuilder builder = new UserTutorialModelBuilder();

			// The scene is chosen in this order: the opening movie until AppStart is cleared, City
			// while City or CityLastCutScene is uncleared, featured content if there is one to
			// auto play, and otherwise City.
			UserTutorialModel tutorialAppStartModel = builder.BuildByTutorialID ((uint)TutorialID.AppStart);
			if (!tutorialAppStartModel.IsCleared ()) {
				return Common.Scenes.OpeningMovie;
			}

			UserTutorialModel tutorialCityModel = builder.BuildByTutorialID ((uint)TutorialID.City);
			if (!tutorialCityModel.IsCleared ()) {
				return Common.Scenes.City;
			}

			UserTutorialModel tutorialCityLastCutSceneModel = builder.BuildByTutorialID ((uint)TutorialID.CityLastCutScene);
			if (!tutorialCityLastCutSceneModel.IsCleared ()) {
				return Common.Scenes.City;
			}

			FeaturedContentModel featuredContentModel = ModelFacade.Get<FeaturedContentModel> ();
			if (featuredContentModel.HasAutoPlayFeaturedContent) {
				return Common.Scenes.FeaturedContent;
			}

			// goto city scene in default
			return Common.Scenes.City;
		}

		public bool IsAllCleared() {
			UserTutorialModelBuilder builder = new UserTutorialModelBuilder();
			foreach (TutorialID tutorialID in Enum.GetValues(typeof(TutorialID))) {
				// Negative enum values are skipped, so they never make the result false.
				if ((int)tutorialID < 0) {
					continue;
				}
				UserTutorialModel userTutorialModel = builder.BuildByTutorialID ((uint)tutorialID);
				if (!userTutorialModel.IsCleared ()) {
					return false;
				}
			}
			return true;
		}

		public bool IsCleared(TutorialID tutorialID) {
			UserTutorialModelBuilder builder = new UserTutorialModelBuilder();
			UserTutorialModel userTutorialModel = builder.BuildByTutorialID ((uint)tutorialID);
			// A null model counts as not cleared.
			if (userTutorialModel != null) {
				return userTutorialModel.IsCleared ();
			}
			return false;
		}

		public void TryProgress(TutorialFlowTrigger tutorialFlowTrigger, Action callback = null) {
			// The completion callback removes finished managers, runs the caller's callback and
			// only then clears isTryingProgress, so a waiting run starts after both have happened.
			StartCoroutine (TryProgressCallbackAsync (tutorialFlowTrigger, () => {
				this.RemoveEndTutorialProcessManager ();
				if (callback != null) {
					callback ();
				}
				this.isTryingProgress = false;
			}));
		}

		public void RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID maskID, GameObject registeredGO) {
			// Each registration adds a new mask component to this object and stores it under the
			// mask ID.
			NGUITouchMask touchMask = this.gameObject.AddComponent<NGUITouchMask> ();
			touchMask.Initialize (registeredGO);
			Singleton<TouchMaskDataHolder>.Instance.Register (maskID, touchMask);
		}

		public void RegisterTouchManagerMaskedGameObject(TouchMaskDataHolder.TutorialMaskID maskID, GameObject registeredGO) {
			TouchManagerMask touchMask = this.gameObject.AddComponent<TouchManagerMask> ();
			touchMask.Initialize (registeredGO);
			Singleton<TouchMaskDataHolder>.Instance.Register (maskID, touchMask);
		}

		/// <summary>
		/// Unsubscribes from the manager's EndProcess. The entry stays in the dictionary until
		/// RemoveEndTutorialProcessManager finds it fully cleared.
		/// </summary>
		private void OnEndProcess(uint tutorialID) {
			TutorialProcessManager tutorialProcessManager = null;
			if (this.tutorialProcessManagers.TryGetValue(tutorialID, out tutorialProcessManager)) {
				tutorialProcessManager.EndProcess -= this.OnEndProcess;
			}
		}

		private void RemoveEndTutorialProcessManager() {
			Debug.Log ("RemoveEndTutorialProcessManager");
			List<uint> removeTutorialIDList = new List<uint>();
			// Keys are collected during the loop and removed after it, because removing from a
			// Dictionary while enumerating it throws.
			foreach (KeyValuePair<uint, TutorialProcessManager> tutorialProcessManager in this.tutorialProcessManagers) {
				if (tutorialProcessManager.Value.IsClearedAll ()) {
					removeTutorialIDList.Add (tutorialProcessManager.Key);
					// The current controller is post-processed and destroyed when the first fully
					// cleared manager is found, and it is null after that.
					if (this.currentProcessController != null) {
						this.currentProcessController.PlayPostProcess ();
						Destroy (gameObject.GetComponent<TutorialProcessControllerBase>());
						this.currentProcessController = null;
					}
				}
			}

			removeTutorialIDList.ForEach (delegate(uint key) {
				Debug.Log("Remove:" + key);
				this.tutorialProcessManagers.Remove (key);
			});
			removeTutorialIDList.Clear ();
			removeTutorialIDList = null;
		}

		private IEnumerator TryProgressCallbackAsync(TutorialFlowTrigger tutorialFlowTrigger, Action callback = null) {
			// waitCount counts the managers offered the trigger and waitedCount counts the
			// callbacks received. With three managers, waitCount is 3 and the run ends only after
			// all three callbacks, whether each step was skipped or played.
			int waitCount = 0;
			int waitedCount = 0;
			while (this.isTryingProgress) {
				yield return null;
			}
			// The flag is set after the wait, so only one run proceeds at a time.
			this.isTryingProgress = true;
			foreach(KeyValuePair<uint, TutorialProcessManager> kvp in this.tutorialProcessManagers) {
				TutorialProcessManager tutorialProcessManager = kvp.Value;
				++waitCount;
				Action tutorialProcessCallback = () => {
					++waitedCount;
				};
				this.TryProgressOneTutorialProcessManager (tutorialFlowTrigger, tutorialProcessManager, tutorialProcessCallback);
			}

			// Callbacks can arrive frames later from controllers that play over time, such as a
			// cut scene.
			while (waitedCount < waitCount) {
				yield return null;
			}

			if (callback != null) {
				callback ();
			}
		}

		private void LockHud() {
			Landetix.GameComponent.Hud.HudManager.LockAllFooterButtons ();
		}

		private void TryProgressOneTutorialProcessManager(TutorialFlowTrigger tutorialFlowTrigger, TutorialProcessManager tutorialProcessManager, Action callback) {
			Debug.Log (tutorialFlowTrigger);
			// Every early return still calls the callback, so the caller's wait count is met.
			if (tutorialProcessManager == null) {
				callback ();
				return;
			}

			TutorialProcessModel tutorialProcessModel = tutorialProcessManager.CurrentProcessModel ();
			// do nothing, if tutorial is not found.
			if (tutorialProcessModel == null) {
				callback ();
				return;
			}

			// do nothing, if TutorialFlowTrigger is not equal.
			if (tutorialProcessModel.FlowTrigger != tutorialFlowTrigger) {
				// A step with a different primary trigger goes on only if it has
				// AnotherFlowTrigger, is already Triggered and AnotherFlowTrigger equals this
				// trigger. Otherwise it is left unchanged.
				if (!tutorialProcessModel.AnotherFlowTrigger.HasValue) {
					callback ();
					return;
				}
				// do nothing, if AnotherFlowTrigger is not triggered.
				if (!tutorialProcessModel.Triggered) {
					callback ();
					return;
				}
				// do nothing, AnotherFlowTrigger is not equal.
				if (tutorialProcessModel.AnotherFlowTrigger != tutorialFlowTrigger) {
					callback ();
					return;
				}
			}

			// do PostProcess
			if (this.currentProcessController != null) {
				this.currentProcessController.PlayPostProcess ();
				Destroy (gameObject.GetComponent<TutorialProcessControllerBase>());
				this.currentProcessController = null;
			}

			// support another TutorialFlowTrigger decide.
			if (tutorialProcessModel.AnotherFlowTrigger.HasValue) {
				// For a step with FlowTrigger A and AnotherFlowTrigger B, trigger A only marks the
				// step Triggered and guards touch. Trigger B then releases the guard and plays the
				// step. If A and B are the same, both happen in one call.
				if (!tutorialProcessModel.Triggered) {
					tutorialProcessModel.Triggered = true;
					TouchGuardManager.Guard ("TutorialDirector.Another");
					if (tutorialProcessModel.AnotherFlowTrigger != tutorialFlowTrigger) {
						callback ();
						return;
					}
				} else { // Triggered!
					if (tutorialProcessModel.AnotherFlowTrigger != tutorialFlowTrigger) {
						callback ();
						return;
					}
				}
				TouchGuardManager.Unguard ("TutorialDirector.Another");
			}

			// create ProcessController
			this.currentProcessController = this.tutorialProcessControllerFactory.Build (gameObject, tutorialProcessModel, this.resourceCache);

			// do Process
			this.currentProcessController.Play (callback);
		}

		private bool IsProcessing(TutorialID tutorialID) {
			foreach (KeyValuePair<uint, TutorialProcessManager> tutorialProcessManagerKV in this.tutorialProcessManagers) {
				TutorialProcessManager tutorialProcessManager = tutorialProcessManagerKV.Value;
				// Only the first manager with the given ID is checked, and a cleared manager
				// counts as not processing.
				if (tutorialProcessManager.ID != (uint)tutorialID) {
					continue;
				}

				if (tutorialProcessManager.IsCleared ()) {
					return false;
				} else {
					return true;
				}
			}
			return false;
		}
	}
}
