/*
 * Declares the coroutine for entering opponent selection. It receives all that screen needs in one
 * call: the opponent list, and the player's status, rating and settings.
 */
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterOpponentSelectionHandler
    {
        IEnumerator Execute(List<IPvpOpponent> opponents, IPvpUserStatus userStatus, IPvpUserRating userRating, IPvpUserSetting userSetting);
    }
}
