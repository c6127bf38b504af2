/*
 * Declares a coroutine told whether the opponent list changed through expiry or a grade change.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpOpponentsUpdatedHandler
    {
        IEnumerator Execute(PvpOpponentsUpdatedType type);
    }
}
