/*
 * Unlocks HUD footer buttons as a tutorial step, choosing them by the ButtonName setting.
 * Initialize reads the name, blocks touch and takes the back key. Play plays an unlock sound,
 * unlocks the named button or all footer buttons, then finishes the model, advances the director
 * with END_UNLOCK_ELEMENT and calls back. PlayPostProcess lifts the touch guard, gives back the
 * back key and cancels a quit dialog opened by Back if it is still open.
 */
using TeldaRel;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial
{
	public class UnlockButtonProcessController : TutorialProcessControllerBase, IBackKeyAcceptable
	{
		private string buttonName;

		private string touchguardKey = "UnlockButtonProcessController.TouchGuardKey";

		private bool isBackPressed = false;

		private AlertDialog alertDialog;



		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);
			this.buttonName = this.tutorialProcessModel.CommandSettings ["ButtonName"].ToString();
			TouchGuardManager.Guard (touchguardKey);

			// Backキーの無効化
			HistoryManager.PushBackableElem (this);
		}

		public override void Play(System.Action callback = null)
		{
			global::TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Unlock");

			System.Action callbackWithEndProcess = () => {
				tutorialProcessModel.Finish();
				TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.END_UNLOCK_ELEMENT);
				if (callback != null) callback();
			};
			// The accepted names are battle, castle, option and all; any other name throws after
			// the sound plays but before the model is finished or the callback runs.
			switch(this.buttonName) {
			case "battle":
				HudManager.UnlockBattleButton (); break;
			case "castle":
				HudManager.UnlockCastleButton (); break;
			case "option":
				HudManager.UnlockOptionButton (); break;
			case "all":
				HudManager.UnlockAllFooterButtons (); break;
			default:
				throw new System.Exception("Button Name is invalid: " + this.buttonName);
			}
			callbackWithEndProcess();
		}

		public override void PlayPostProcess()
		{
			TouchGuardManager.Unguard (touchguardKey);

			// Backキーの有効化.
			HistoryManager.RemoveBackableElem(this);

			if (isBackPressed) {
				alertDialog.Cancel ();
			}
		}

		public void Back()
		{
			isBackPressed = true;

			alertDialog = AlertDialog.OpenQuitApplicationDialog();
			alertDialog.OnDialogClosed += () => {
				isBackPressed = false;
			};
		}

	}
}
