/*
 * Sends a PvP battle result to a single opponent as a PvP-labelled server message queue entry.
 * Both public methods encode the same parameters through GetMessageQueueParams. SendPvpBattleLog
 * only enqueues the send, while UpdateDirtyDaoAndSendPvpBattleLog passes the parameters to
 * HeapManager so that dirty data is saved along with the send. Both return the transaction
 * request, so callers can wait on it.
 */
using TeldaRel.Transaction;
using Landetix.TransactionObject;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpMessageQueueSender : GameBehaviour
    {
        /// <summary>
        /// Bundles the arguments that both send paths pass on.
        /// </summary>
        private struct MessageQueueParams
        {
            public int[] TargetPlayerIds;
            public string Message;
            public int Label;
            public string ExpiredAt;
            public bool ServerDeleteFlag;
        }

        public PvpMessageQueueSender () : base() {}

        public ITransactionRequest SendPvpBattleLog (
            int targetPlayerID,
            int? ratingDiff,
            PvpBattleResultType result,
            bool exceededDispMaximumRating,
            SakashoSendMessageQueuesCallback successCallback = null)
        {
            MessageQueueParams messageQueueParams = GetMessageQueueParams(
                targetPlayerID,
                ratingDiff,
                result,
                exceededDispMaximumRating
            );
            
            var transactionObject = new SakashoSendMessageQueues (messageQueueParams.TargetPlayerIds, messageQueueParams.Message, messageQueueParams.Label, messageQueueParams.ExpiredAt, messageQueueParams.ServerDeleteFlag, successCallback);
            return TransactionManager.EnqueueAndExec (transactionObject);
        }
        
        public ITransactionRequest UpdateDirtyDaoAndSendPvpBattleLog (
            int targetPlayerID,
            int? ratingDiff,
            PvpBattleResultType result,
            bool exceededDispMaximumRating,
            SakashoSendMessageQueuesAndSaveCallback successCallback = null)
        {
            MessageQueueParams messageQueueParams = GetMessageQueueParams(
                targetPlayerID,
                ratingDiff,
                result,
                exceededDispMaximumRating
            );
            
            return HeapManager.UpdateDirtyDaoAndSendMessageQueues (
                messageQueueParams.TargetPlayerIds,
                messageQueueParams.Message,
                messageQueueParams.Label,
                messageQueueParams.ExpiredAt,
                messageQueueParams.ServerDeleteFlag,
                successCallback
            );
        }
        
        /// <summary>
        /// Builds the message as a flat JSON object of strings: "rd" only when ratingDiff has a
        /// value, "rs" as the result's integer value, and "edmr" from bool.ToString. For example, a
        /// rating change of -12, a result of value 1 and false give
        /// {"rd":"-12","rs":"1","edmr":"False"}.
        /// </summary>
        private MessageQueueParams GetMessageQueueParams (
            int targetPlayerID,
            int? ratingDiff,
            PvpBattleResultType result,
            bool exceededDispMaximumRating)
        {
            var js = new Dictionary<string, object> ();
            if (ratingDiff.HasValue) {
                js ["rd"] = ratingDiff.ToString ();
            }
            js ["rs"] = ((int)result).ToString ();
            js ["edmr"] = exceededDispMaximumRating.ToString ();
            string message = MiniJSON.Json.Serialize (js);
            
            MessageQueueParams messageQueueParams = new MessageQueueParams() {
                TargetPlayerIds = new int[] { targetPlayerID },
                Message = message,
                Label = (int)MessagePackTypes.Pvp,
                ExpiredAt = "+" + 60 * 60 * 24 * 7,
                ServerDeleteFlag = false
            };
            return messageQueueParams;
        }
    }
}
