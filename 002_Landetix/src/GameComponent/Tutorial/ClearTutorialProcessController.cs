/*
 * Marks the tutorial as cleared and finishes this step when played, then asks the tutorial
 * director to advance with the ClearTutorial trigger and invokes the callback. Touch input stays
 * guarded from Initialize until the director calls PlayPostProcess.
 */
using System;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;
using TeldaRel;
using static Landetix.Dao.MasterData.TutorialProcess;

namespace Landetix.GameComponent.Tutorial {
	public class ClearTutorialProcessController : TutorialProcessControllerBase {
		private string touchguardKey = "ClearTutorialProcessController.TouchGuardKey";
		public  ClearTutorialProcessController () : base() {
		}

		public override void Initialize (Landetix.Model.Tutorial.TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {
			base.Initialize (tutorialProcessModel, resourceCache);
			// The matching Unguard in PlayPostProcess uses the same key string, so the guard
			// covers the whole time this step is active.
			TouchGuardManager.Guard (touchguardKey);
		}

		public override void Play (Action callback = null) {
			this.tutorialProcessModel.ClearTutorial ();
			this.tutorialProcessModel.Finish ();

			Singleton<TutorialDirector>.Instance.TryProgress (TutorialFlowTrigger.ClearTutorial);

			if (callback != null) {
				callback ();
			}
		}

		public override void PlayPostProcess () {
			base.PlayPostProcess ();
			TouchGuardManager.Unguard (touchguardKey);
		}
	}
}
