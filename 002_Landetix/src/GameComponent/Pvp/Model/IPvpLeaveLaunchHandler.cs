/*
 * Declares a parameterless coroutine step for leaving the launch screen.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveLaunchHandler
    {
        IEnumerator Execute();
    }
}
