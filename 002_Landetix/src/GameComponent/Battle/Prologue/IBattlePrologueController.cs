using System.Collections;

namespace Landetix.GameComponent.Battle.Prologue
{
	/// <summary>
	/// The versus screen shown before a battle: the scene transition runs StartSceneOut while the
	/// screen hides the scene being left, and StartSceneIn when the battle scene is ready.
	/// </summary>
	public interface IBattlePrologueController
	{
		IEnumerator StartSceneOut();

		IEnumerator StartSceneIn();
	}
}
