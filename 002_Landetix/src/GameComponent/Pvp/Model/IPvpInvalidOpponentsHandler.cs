/*
 * Declares a parameterless coroutine step for when the opponent list is invalid.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpInvalidOpponentsHandler
    {
        IEnumerator Execute();
    }
}
