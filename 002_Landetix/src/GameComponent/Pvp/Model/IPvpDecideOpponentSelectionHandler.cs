/*
 * Declares a coroutine step that receives the opponent whose selection is being confirmed.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpDecideOpponentSelectionHandler
    {
        IEnumerator Execute(IPvpOpponent opponent);
    }
}
