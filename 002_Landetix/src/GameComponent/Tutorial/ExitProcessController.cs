/*
 * A tutorial step that calls Exit on its step model instead of Finish and then invokes the
 * callback. It does not override PlayPostProcess, so whatever the base class does there applies.
 */
using System;
using Landetix.Library.Resource;
using TeldaRel;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial {
	public class ExitProcessController : TutorialProcessControllerBase {
		public ExitProcessController () : base() {
		}

		public override void Initialize (Landetix.Model.Tutorial.TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {
			base.Initialize (tutorialProcessModel, resourceCache);
		}

		public override void Play (Action callback = null) {
			this.tutorialProcessModel.Exit ();

			if (callback != null) {
				callback ();
			}
		}
	}
}
