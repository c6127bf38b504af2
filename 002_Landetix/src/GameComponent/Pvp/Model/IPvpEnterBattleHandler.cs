/*
 * Declares a parameterless coroutine step run when entering the battle.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpEnterBattleHandler
    {
        IEnumerator Execute();
    }
}
