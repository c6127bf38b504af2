namespace Landetix.GameComponent.AdventCalendar.State
{
    /// <summary>
    /// Runs the states of type T; a state asks it to move on with Change.
    /// </summary>
    public interface IStateManager<T>
    {
        T State { get; }

        void Change(T state);
    }
}
