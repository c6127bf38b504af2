/*
 * Supplies three web view URLs: how-to-play, ranking rewards, and the closed page.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpWebViewSetting
    {
        string HowToPlayUrl { get; }
        string RankingRewardsUrl { get; }
        string ClosedUrl { get; }
    }
}
