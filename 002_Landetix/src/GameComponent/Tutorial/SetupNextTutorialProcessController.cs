/*
 * Chains one tutorial to the next. Initialize reads NextTutorialID from the command settings and
 * takes over the back key. Play prepares that tutorial as a first-time run, advances the director
 * with END_TUTORIAL_DONE, finishes the model and calls back. While this step holds the back key,
 * Back opens a quit dialog and tracks it. PlayPostProcess gives back the key and cancels the
 * dialog if it is still open.
 */
using System;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial
{
	public class SetupNextTutorialProcessController : TutorialProcessControllerBase, IBackKeyAcceptable
	{
		private uint nextTutorialID;

		private bool isBackPressed = false;

		private AlertDialog alertDialog;


		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);
			// Parsing throws unless the value's text is an unsigned integer within uint range; for
			// example, "12" becomes 12, which Play casts to TutorialID.
			nextTutorialID = uint.Parse(this.tutorialProcessModel.CommandSettings["NextTutorialID"].ToString());

			// Backキーの無効化
			HistoryManager.PushBackableElem(this);
		}

		public override void Play(System.Action callback = null)
		{
			TeldaRel.Singleton<TutorialDirector>.Instance.PrepareFirstTime((TutorialID)nextTutorialID);
			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.END_TUTORIAL_DONE);
			tutorialProcessModel.Finish();
			if (callback != null) callback();
		}

		public override void PlayPostProcess()
		{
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
