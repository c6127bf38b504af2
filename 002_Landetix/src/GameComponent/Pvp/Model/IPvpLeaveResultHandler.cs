/*
 * Declares the coroutine for leaving the result screen. It carries the win flag, user, rating,
 * status, last opponent, and whether to replay the battle.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveResultHandler
    {
        IEnumerator Execute(bool didUserWin, IPvpUser user, IPvpUserRating userRating, IPvpUserStatus userStatus, IPvpOpponent lastOpponent, bool replayBattle);
    }
}
