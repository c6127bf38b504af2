namespace Landetix.GameComponent.FeaturedContent
{
    /// <summary>
    /// A piece of a featured content screen: initialized, closed, and known to be closed.
    /// </summary>
    public interface IFeaturedContentObject
    {
        bool IsClosed { get; set; }

        void Initialize();

        void Close();
    }
}
