/*
 * Declares a parameterless coroutine step for leaving opponent selection.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveOpponentSelectionHandler
    {
        IEnumerator Execute();
    }
}
