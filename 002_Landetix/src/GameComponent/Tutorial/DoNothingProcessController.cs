/*
 * A tutorial step with no visible effect: playing it only finishes the step model and invokes the
 * callback, and its post-process does nothing.
 */
using System;
using Landetix.Library.Resource;
using TeldaRel;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial {
	public class DoNothingProcessController : TutorialProcessControllerBase {
		public DoNothingProcessController () : base() {
		}

		public override void Initialize (Landetix.Model.Tutorial.TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {
			base.Initialize (tutorialProcessModel, resourceCache);
		}

		public override void Play (Action callback = null) {
			// The callback is still invoked, so the director's count of answered steps can reach
			// its total.
			this.tutorialProcessModel.Finish ();

			if (callback != null) {
				callback ();
			}
		}

		public override void PlayPostProcess () {
		}
	}
}
