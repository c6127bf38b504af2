/*
 * Declares a coroutine step entering battle preparation with the player's status and the chosen
 * opponent.
 */
using Landetix.Dao.MasterData;
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterBattlePreparationHandler
    {
        IEnumerator Execute(IPvpUserStatus userStatus, IPvpOpponent opponent);
    }
}
