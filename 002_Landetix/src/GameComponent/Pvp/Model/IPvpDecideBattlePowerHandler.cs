/*
 * Declares a parameterless coroutine step for confirming the battle power choice.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpDecideBattlePowerHandler
    {
        IEnumerator Execute();
    }
}
