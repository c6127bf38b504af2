/*
 * Declares a coroutine step for new battle logs, with a flag for whether to notify.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpNewBattleLogHandler
    {
        IEnumerator Execute(bool notification);
    }
}
