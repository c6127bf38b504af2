/*
 * Declares a coroutine handler given the chain, the score, a win condition type and whether the
 * session expired.
 */
using System.Collections;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.WarField.Model.WinCondition;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    interface IRetireChainHandler
    {
        IEnumerator Execute(WarFieldChain warFieldChain, IWarFieldScore score, WinConditionType winConditionType, bool isExpired);
    }
}
