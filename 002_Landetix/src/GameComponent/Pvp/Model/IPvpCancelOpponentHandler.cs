/*
 * Declares a coroutine step, run through IEnumerator, for cancelling the chosen opponent.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpCancelOpponentHandler
    {
        IEnumerator Execute();
    }
}
