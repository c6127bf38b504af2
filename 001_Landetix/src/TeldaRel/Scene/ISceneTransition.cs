using System.Collections;

namespace TeldaRel.Scene
{
    /// <summary>
    /// The effect that carries the game from one scene to the next, loading the target scene on the way.
    /// </summary>
    public interface ISceneTransition
    {
        IEnumerator DoTransition(string targetSceneName, object parameter);

        bool Cancel();
    }
}
