/*
 * Declares a handler that runs as a coroutine over one chain. It receives the user player, the
 * score, each slot's life before and after recovery, the current and next remaining rounds, the
 * chain setting, the chain count and whether this is the last chain level.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.WarField.Model.Chain
{
    interface IChainConfirmationHandler
    {
        /// <summary>
        /// Both life maps are keyed by a byte slot ID, so an entry in one can be compared with the
        /// same slot in the other.
        /// </summary>
        IEnumerator Execute(
            WarFieldChain warFieldChain, 
            IPlayer userPlayer, 
            IWarFieldScore score,
            Dictionary<byte, uint> lifeBeforeRecoveryBySlotID, 
            Dictionary<byte, uint> lifeAfterRecoveryBySlotID, 
            uint currentRemainingRound, 
            uint nextRemainingRound,
            IWarFieldChainSetting chainSetting,
            uint currentChainCount,
            bool isLastChainLevel);
    }
}
