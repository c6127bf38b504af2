/*
 * Declares a coroutine handler whose only input is the chain.
 */
using System.Collections;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    internal interface IChainUpdateScoreHandler
    {
        IEnumerator Execute(WarFieldChain warFieldChain);
    }
}
