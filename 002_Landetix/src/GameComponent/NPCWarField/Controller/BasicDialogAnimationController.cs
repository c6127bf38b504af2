using System;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// The NPC war field's dialogs play the war field's common dialog animation, named with this
	/// fork's transition mode; a show without a mode is the normal one.
	/// </summary>
	public class BasicDialogAnimationController : Landetix.GameComponent.WarField.Controller.BasicDialogAnimationController
	{
		public void Show(DialogTransitionMode mode, Action callback)
		{
			Show((Landetix.GameComponent.WarField.Controller.DialogTransitionMode)mode, callback);
		}

		public void Show(Action callback)
		{
			Show(DialogTransitionMode.Normal, callback);
		}

		public void Hide(DialogTransitionMode mode, Action callback)
		{
			Hide((Landetix.GameComponent.WarField.Controller.DialogTransitionMode)mode, callback);
		}
	}
}
