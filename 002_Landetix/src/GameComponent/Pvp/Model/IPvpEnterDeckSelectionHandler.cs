/*
 * Declares a coroutine step entering deck selection with a byte deck ID.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterDeckSelectionHandler
    {
        IEnumerator Execute(byte deckID);
    }
}
