/*
 * Publishing returns an IObservable<Unit> that callers subscribe to in order to follow the
 * asynchronous handling.
 */
namespace UniRx
{
    // Async/Await support

    public interface IAsyncMessagePublisher
    {
        IObservable<Unit> PublishAsync<T>(T message);
    }
}
