/*
 * Supplies a shop's capacity display: current and maximum counts, a limit, title and limit texts,
 * and flags for available products and for showing the limit text.
 */
namespace Landetix.GameComponent.Shop
{
    public interface IShopProductCapacityProvider
    {
        string Title { get; }
        string TitleText { get; }
        int Current { get; }
        int Max { get; }
        int Limitation { get; }
        bool HasAvailableProducts { get; }
        string LimitationText { get; }
        bool ShowLimitationText { get; }
    }
}
