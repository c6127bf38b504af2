/*
 * Declares the result-screen entry coroutine. It takes the win flag, the last opponent, the point
 * reward, and the current and next point-range rewards.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterResultHandler
    {
        IEnumerator Execute(bool didUserWin, IPvpOpponent lastOpponent, IPvpPointReward pointReward, IPvpPointRangeReward pointRangeReward, IPvpNextPointRangeReward nextPointRangeReward);
    }
}
