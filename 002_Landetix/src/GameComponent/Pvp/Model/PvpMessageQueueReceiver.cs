/*
 * Drains PvP-labelled server message queues into the locally stored battle log data and returns
 * the stored logs newest first. Each pass fetches up to messageIpp messages and converts them,
 * through a shared callback, into battle logs and message IDs. It inserts the logs that meet the
 * optional purge threshold and trims the store with Purge. It then saves the data and deletes the
 * fetched messages in one request, and passes repeat while that request reports a non-zero count.
 * HasNewMessage runs the same fetch with a page size of one to test whether any message is
 * pending.
 */
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.TransactionObject;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpMessageQueueReceiver : GameBehaviour
    {
        /// <summary>
        /// Page size for each fetch of PvP messages in the drain loop.
        /// </summary>
        private readonly int messageIpp = 30;
        /// <summary>
        /// Upper bound passed to Purge on the stored battle logs after each pass.
        /// </summary>
        private readonly uint maxLogs = 50;

        public PvpMessageQueueReceiver() : base () {}

        /// <summary>
        /// A null purgeThreshold keeps every fetched log; otherwise logs with CreatedAt below it
        /// are not stored.
        /// </summary>
        public void GetLatestBattleLogAndTransfer (Action<IList<IPvpBattleLog>> callback, long? purgeThreshold = null)
        {
            StartCoroutine (GetLatestBattleLogAndTransferRoutine (callback, purgeThreshold));
        }
        
        public void HasNewMessage (Action<bool> callback)
        {
            StartCoroutine (HasNewMessageRoutine (callback));
        }
        
        private IEnumerator GetLatestBattleLogAndTransferRoutine (Action<IList<IPvpBattleLog>> callback, long? purgeThreshold)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }
            
            var pvpBattleLogData = TeldaRel.Transaction.Dao.GetInstance<UserPvpBattleLogData> ();
            var userModel = ModelFacade.Get<UserModel> ();
            
            while (true) {
                // The lists are fresh on each pass, because the processor callback only appends to
                // the lists it was given.
                var battleLogs = new List<IPvpBattleLog> ();
                var messageQueueIds = new List<int> ();
                
                var criteria = new SakashoMessageCriteria { Label = (int)MessagePackTypes.Pvp };
                var transactionObject = new SakashoGetMessageQueues (criteria, messageIpp, GetMessageQueueProcessor(battleLogs, messageQueueIds));
                var waitObject = TransactionManager.EnqueueAndExec (transactionObject);
                
                while (!waitObject.IsDone) {
                    yield return null;
                }
                
                // Nothing fetched and nothing stored means there is nothing to save, so the loop
                // ends without a save request and the result is an empty list.
                if (battleLogs.Count == 0 && !pvpBattleLogData.HasEntry ()) {
                    break;
                }
                
                foreach (var log in battleLogs) {
                    // A log is kept when no threshold is set or when threshold <= CreatedAt; with
                    // a threshold of 1000, a log at 999 is dropped and one at 1000 is kept.
                    if (!purgeThreshold.HasValue || purgeThreshold.Value <= log.CreatedAt) {
                        pvpBattleLogData.Insert (log.OpponentPlayerID, log.RatingDiff, (int)log.Result, log.ExceededDispMaximumRating, log.CreatedAt);
                    }
                }
                pvpBattleLogData.Purge (maxLogs, purgeThreshold);
                userModel.Money = userModel.Money;
                
                uint messageQueueCount = 0;
                ITransactionRequest transactionRequest = null;
                // Fetched messages are deleted in the same call that saves the dirty data. With
                // nothing fetched only the save runs, and messageQueueCount stays 0.
                if (1 <= battleLogs.Count) {
                    transactionRequest = HeapManager.UpdateDirtyDaoAndDeleteMessageQueues (messageQueueIds.ToArray (), (createdAt, updatedAt, dataStatus, count) => {
                        messageQueueCount = count;
                    });
                } else {
                    transactionRequest = HeapManager.UpdateDirtyDao (false);
                }
                while (!transactionRequest.IsDone) {
                    yield return null;
                }
                
                // Zero ends the drain; any other count reported by the delete call starts another
                // fetch pass.
                if (messageQueueCount == 0) {
                    break;
                }
            }
            
            var result = new List<IPvpBattleLog> ();
            foreach (var entry in pvpBattleLogData.Entries<UserPvpBattleLogDataEntry>()) {
                result.Add (new PvpBattleLog (entry));
            }
            // Sorts by CreatedAt in descending order, so the newest log comes first.
            result.Sort ((IPvpBattleLog a, IPvpBattleLog b) => {
                return b.CreatedAt.CompareTo (a.CreatedAt);
            });
                
            callback (result);
        }
        
        /// <summary>
        /// Returns a callback that appends each fetched message to the given lists, as a battle log
        /// and as its ID cast to int. The caller reads the lists once the request is done.
        /// </summary>
        private SakashoGetMessageQueuesCallback GetMessageQueueProcessor (List<IPvpBattleLog> battleLogs, List<int> messageQueueIds)
        {
            SakashoGetMessageQueuesCallback callback = (MessageQueueDao messageQueueDao) => {
                List<MessageQueueDaoEntry> entries = messageQueueDao.Entries<MessageQueueDaoEntry>();
                Debug.LogWarning (string.Format ("MessageQueueDao Entries: {0}", entries.Count));
                foreach (var entry in entries) {
                    IPvpBattleLog log = new PvpBattleLog (entry);
                    battleLogs.Add (log);
                    messageQueueIds.Add ((int)entry.ID);
                }
            };
            
            return callback;
        }
        
        private IEnumerator HasNewMessageRoutine (Action<bool> callback)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }
            
            var battleLogs = new List<IPvpBattleLog> ();
            var messageQueueIds = new List<int> ();
            
            var criteria = new SakashoMessageCriteria { Label = (int)MessagePackTypes.Pvp };
            // A page size of one is enough because the result only says whether any PvP message is
            // waiting; nothing is stored or deleted here.
            var transactionObject = new SakashoGetMessageQueues (criteria, 1, GetMessageQueueProcessor(battleLogs, messageQueueIds));
            var waitObject = TransactionManager.EnqueueAndExec (transactionObject);
            
            while (!waitObject.IsDone) {
                yield return null;
            }
            
            callback (1 <= battleLogs.Count);
        }
    }
}
