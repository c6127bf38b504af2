/*
 * Declares a coroutine step, taking an event ID and then an opponent index, for a deck over its
 * cost.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpDeckCostOverHandler
    {
        IEnumerator Execute(int eventID, int opponentIndex);
    }
}
