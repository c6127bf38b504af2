/*
 * Locks HUD buttons as a tutorial step, with the ButtonName setting choosing either the castle
 * button or all footer buttons. Play applies the lock, finishes the step, sends OnLockButtonEnd to
 * the director and invokes the callback.
 */
using System;
using Landetix.Model.Tutorial;
using Landetix.Library.Resource;
using TeldaRel;
using static Landetix.Dao.MasterData.TutorialProcess;

namespace Landetix.GameComponent.Tutorial {
	public class LockButtonProcessController : TutorialProcessControllerBase {
		private string buttonName;
		public LockButtonProcessController() : base() {
		}
		public override void Initialize (Landetix.Model.Tutorial.TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) {
			base.Initialize (tutorialProcessModel, resourceCache);
			this.buttonName = this.tutorialProcessModel.CommandSettings ["ButtonName"].ToString();
		}

		public override void Play (Action callback = null) {
			Action action = () => {
				this.tutorialProcessModel.Finish ();
				Singleton<TutorialDirector>.Instance.TryProgress (TutorialFlowTrigger.OnLockButtonEnd);
				if (callback != null) {
					callback ();
				}
			};
			// Any name other than "castle" or "all" throws before the step is finished, so the
			// callback is not invoked.
			switch (buttonName) {
			case "castle":
				Hud.HudManager.LockCastleButton ();
				break;
			case "all":
				Hud.HudManager.LockAllFooterButtons ();
				break;
			default:
				throw new Exception ("Button Name is invalid: " + this.buttonName);
			}

			action ();
		}

		public override void PlayPostProcess () {
		}
	}
}
