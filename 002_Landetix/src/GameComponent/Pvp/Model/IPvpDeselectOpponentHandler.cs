/*
 * Declares a coroutine step that receives the opponent being deselected.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpDeselectOpponentHandler
    {
        IEnumerator Execute(IPvpOpponent opponent);
    }
}
