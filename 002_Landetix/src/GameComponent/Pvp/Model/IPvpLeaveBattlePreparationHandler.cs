/*
 * Declares a coroutine step for leaving battle preparation, given the selected opponent.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveBattlePreparationHandler
    {
        IEnumerator Execute(IPvpOpponent selectedOpponent);
    }
}
