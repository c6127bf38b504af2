namespace UniRx
{
    /// <summary>
    /// Lets operators ask a source about its threading needs before subscribing.
    /// </summary>
    public interface IOptimizedObservable<T> : IObservable<T>
    {
        /// <summary>If true, explicit ObserveOnMainThread before subscribe.</summary>
        bool IsRequiredSubscribeOnCurrentThread();
    }
}
