/*
 * Declares a coroutine moving to deck organization. Its argument order, opponent index first,
 * differs from IPvpDeckCostOverHandler, which takes the event ID first.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpTransitToDeckOrganizeHandler
    {
        IEnumerator Execute(int opponentIndex, byte deckID, int eventID);
    }
}
