using System.Collections;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// A component that plays one cut scene action. CutSceneController initializes it once when it
	/// adds it, sets each action up, runs Play as a coroutine until IsPlaying turns false, and
	/// runs Skip when the player taps.
	/// </summary>
	public interface ICutSceneActionController
	{
		bool IsPlaying { get; }

		void Initialize();

		void SetupAction(ICutSceneAction cutSceneAction);

		IEnumerator Play();

		IEnumerator Skip();
	}
}
