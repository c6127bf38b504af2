namespace UniRx
{
    // Message Broker(for global event)
    public interface IMessagePublisher
    {
        // Publish XxxEvent() { publisher.Publish(this); }
        void Publish<T>(T message);
    }
}
