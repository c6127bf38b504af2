/*
 * Declares a coroutine run when PvP is closed, given an EventRankingRewardClaimHandler for ranking
 * rewards.
 */
using Landetix.Events.Ranking;
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpClosedHandler
    {
        IEnumerator Execute(EventRankingRewardClaimHandler eventRankingRewardClaimHandler);
    }
}
