using System.Collections;

namespace Landetix.GameComponent.AdventCalendar.State
{
    /// <summary>
    /// One state of a state machine run by an IStateManager: entered and left as coroutines,
    /// updated every frame while it is current.
    /// </summary>
    public interface IState<T>
    {
        T State { get; }

        void Initialize(IStateManager<T> stateManager);

        IEnumerator OnEnter();

        void OnUpdate();

        IEnumerator OnExit();
    }
}
