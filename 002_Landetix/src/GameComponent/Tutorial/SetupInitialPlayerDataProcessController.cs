/*
 * Creates the default user data at the first-login tutorial step. Initialize blocks touch under
 * guardKey. Play builds and initializes the user data, saves the changed data, finishes the model,
 * advances the director with END_FIRST_LOGIN and calls back before returning. PlayPostProcess
 * releases the guard.
 */
using System;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Tutorial;
using TeldaRel.Transaction;
using Landetix.Model.User;

namespace Landetix.GameComponent.Tutorial
{
	public class SetupInitialPlayerDataProcessController : TutorialProcessControllerBase
	{
		string guardKey = "SetupInitialPlayerDataProcessController.guard";

		public override void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			base.Initialize(tutorialProcessModel, resourceCache);
			TouchGuardManager.Guard(guardKey);
		}

		public override void Play(System.Action callback = null)
		{
			Debug.Log("SetupInitialPlayerDataProcessController Play");
			//初期化時に使用するデータを作成する
			var userFacade = new UserFacadeBuilder().BuildDefault();
			userFacade.InitializeUserData();
			// Called right after the user data is built, and before the model is finished and the
			// tutorial advances.
			HeapManager.UpdateDirtyDao(false, null, true);

			tutorialProcessModel.Finish();
			TeldaRel.Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.END_FIRST_LOGIN);

			if(callback!=null) callback();
		}

		public override void PlayPostProcess()
		{
			TouchGuardManager.Unguard(guardKey);
		}
	}
}
