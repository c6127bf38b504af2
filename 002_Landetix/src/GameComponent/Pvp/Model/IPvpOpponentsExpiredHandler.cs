/*
 * Declares a parameterless coroutine step for when the opponents have expired.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpOpponentsExpiredHandler
    {
        IEnumerator Execute();
    }
}
