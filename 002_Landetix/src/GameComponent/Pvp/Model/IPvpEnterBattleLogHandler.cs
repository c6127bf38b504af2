/*
 * Declares a coroutine step that enters the battle log view with the list of log entries.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterBattleLogHandler
    {
        IEnumerator Execute(IList<IPvpListBattleLog> listBattleLogs);
    }
}
