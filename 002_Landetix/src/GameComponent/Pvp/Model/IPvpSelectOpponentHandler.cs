/*
 * Declares a coroutine step that receives the opponent being selected.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpSelectOpponentHandler
    {
        IEnumerator Execute(IPvpOpponent opponent);
    }
}
