/*
 * Declares a parameterless coroutine step for leaving the battle log view.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveBattleLogHandler
    {
        IEnumerator Execute();
    }
}
