/*
 * Declares a parameterless coroutine step for leaving deck selection.
 */
using System.Collections;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpLeaveDeckSelectionHandler
    {
        IEnumerator Execute();
    }
}
