/*
 * Turns a TutorialProcessModel into a tutorial step component attached to a given GameObject.
 * Build switches on the model's Command, adds the matching controller with AddComponent and
 * initializes it before returning, so the caller receives a controller that is ready for Play and
 * later PlayPostProcess. The TutorialActionDelegateHolder given to the constructor is kept and
 * passed only to the tutorial action controller, whose Initialize takes three arguments. An
 * unlisted command throws.
 */
using UnityEngine;
using TeldaRel;
using Landetix.Dao.MasterData;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.WarField;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Tutorial;
using Landetix.GameComponent.WarField.Command;
using Landetix.Model.Quest;

namespace Landetix.GameComponent.Tutorial
{
	public class TutorialProcessControllerFactory
	{
		/// <summary>
		/// Shared by every action-execute controller this factory builds; no other command uses it.
		/// </summary>
		TutorialActionDelegateHolder tutorialActionDelegateHolder;

		public TutorialProcessControllerFactory(TutorialActionDelegateHolder tutorialActionDelegateHolder)
		{
			this.tutorialActionDelegateHolder = tutorialActionDelegateHolder;
		}

		/// <summary>
		/// Each call adds a new component to parent; components added by earlier calls are not
		/// removed here.
		/// </summary>
		public ITutorialProcessController Build(GameObject parent, TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache)
		{
			ITutorialProcessController tutorialProcessController = null;
			// Each case maps one command to one controller type; for example, STAY adds a
			// StayProcessController and ENABLE_BUTTON adds an UnlockButtonProcessController.
			switch (tutorialProcessModel.Command)
			{
			case TutorialCommand.EXIT:
				tutorialProcessController = parent.AddComponent<ExitProcessController>();
				// Initialize runs right after AddComponent, so any objects, guards or back-key
				// registrations the controller makes in Initialize exist before Play.
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.CUTSCENE:
				tutorialProcessController = parent.AddComponent<CutSceneProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.TOUCH_GUARD:
				tutorialProcessController = parent.AddComponent<GuardNGUITouchProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.STAY:
				tutorialProcessController = parent.AddComponent<StayProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.DISPLAY_TEXTBALLOON:
				tutorialProcessController = parent.AddComponent<ShowSystemMessageProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.ENABLE_BUTTON:
				tutorialProcessController = parent.AddComponent<UnlockButtonProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.REGISTER_PLAYER:
				tutorialProcessController = parent.AddComponent<PlayerRegisterProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.DISABLE_BUTTON:
				tutorialProcessController = parent.AddComponent<LockButtonProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.SETUP_INITIAL_PLAYER_DATA:
				tutorialProcessController = parent.AddComponent<SetupInitialPlayerDataProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.EXEC_TUTORIAL_ACTION:
				// Typed as the concrete class because its Initialize overload takes the delegate
				// holder, which the interface's Initialize does not.
				TutorialActionExecuteProcessController tutorialActionExecuteProcessController = parent.AddComponent<TutorialActionExecuteProcessController>();
				tutorialActionExecuteProcessController.Initialize(this.tutorialActionDelegateHolder, tutorialProcessModel, resourceCache);
				tutorialProcessController = tutorialActionExecuteProcessController;
				break;
			case TutorialCommand.DO_NOTHING:
				tutorialProcessController = parent.AddComponent<DoNothingProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.SETUP_NEXT_TUTORIAL:
				tutorialProcessController = parent.AddComponent<SetupNextTutorialProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			case TutorialCommand.CLEAR_TUTORIAL:
				tutorialProcessController = parent.AddComponent<ClearTutorialProcessController>();
				tutorialProcessController.Initialize(tutorialProcessModel, resourceCache);
				break;
			default:
				// Throws before anything is added to parent, so an unknown command leaves no
				// component behind.
				throw new System.Exception("invalid command:" + tutorialProcessModel.Command);
			}
			return tutorialProcessController;
		}
	}
}
