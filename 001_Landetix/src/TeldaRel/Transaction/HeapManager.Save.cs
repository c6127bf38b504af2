using System;
using System.Collections;
using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary> Called when a save sent with message queues has succeeded. </summary>
    public delegate void SakashoSendMessageQueuesAndSaveCallback(long createdAt, long updatedAt, uint dataStatus);

    /// <summary> Called when a save that deleted message queues has succeeded. </summary>
    public delegate void SakashoDeleteMessageQueuesAndSaveCallback(long createdAt, long updatedAt, uint dataStatus, uint messageQueueCount);

    /// <summary>
    /// The saves of the player's data: each dirty Dao goes to the server under its class's short
    /// name (as CreateLoadPlayerDataJob reads it back), alone or in one request with another call.
    /// A Dao stops being dirty when it is sent, and is dirty again when the save fails.
    /// </summary>
    public static partial class HeapManager
    {
        /// <summary> The token the server gave the last save; the next save hands it back. </summary>
        private static string saveToken;

        /// <summary>
        /// Saves the dirty Daos. With inventoryIds, the server marks those inventory entries
        /// received in the same request; withCleanup, it drops the received entries. With
        /// showIndicator false, the communication hooks (TransactionManager.BeginCommunication and
        /// EndCommunication) are left out for this save.
        /// </summary>
        public static ITransactionRequest UpdateDirtyDao(bool showIndicator = true, int[] inventoryIds = null, bool withCleanup = false)
        {
            var save = new SaveDirtyDao((names, data, token, onSuccess, onError) =>
                SakashoPlayerData.SavePlayerData(names, data, inventoryIds, withCleanup, token, onSuccess, onError), null);
            save.ShowsIndicator = showIndicator;
            return TransactionManager.EnqueueAndExec(save);
        }

        /// <summary> Buys the product and saves the dirty Daos in one request. </summary>
        public static ITransactionRequest UpdateDirtyDaoAndPurchase(int productId, int quantity, int currencyId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
        {
            var save = new SaveDirtyDao((names, data, token, success, error) =>
                SakashoPayment.PurchaseAndSave(productId, quantity, currencyId, names, data, token, success, error),
                (json, answer) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(json);
                    }
                });
            save.OnSakashoError = onError;
            return TransactionManager.EnqueueAndExec(save);
        }

        /// <summary> Sends the message to the players and saves the dirty Daos in one request. </summary>
        public static ITransactionRequest UpdateDirtyDaoAndSendMessageQueues(int[] playerIds, string message, int label, string expiredAt, bool serverDeleteFlag, SakashoSendMessageQueuesAndSaveCallback callback)
        {
            return TransactionManager.EnqueueAndExec(new SaveDirtyDao((names, data, token, onSuccess, onError) =>
                SakashoMessageQueue.SendMessageQueuesAndSave(playerIds, message, label, expiredAt, serverDeleteFlag, names, data, onSuccess, onError),
                (json, answer) =>
                {
                    if (callback != null)
                    {
                        callback(Number(answer, "created_at"), Number(answer, "updated_at"), (uint)Number(answer, "data_status"));
                    }
                }));
        }

        /// <summary> Deletes the player's message queues ids and saves the dirty Daos in one request. </summary>
        public static ITransactionRequest UpdateDirtyDaoAndDeleteMessageQueues(int[] ids, SakashoDeleteMessageQueuesAndSaveCallback callback)
        {
            return TransactionManager.EnqueueAndExec(new SaveDirtyDao((names, data, token, onSuccess, onError) =>
                SakashoMessageQueue.DeleteMessageQueuesAndSave(ids, names, data, token, onSuccess, onError),
                (json, answer) =>
                {
                    if (callback != null)
                    {
                        callback(Number(answer, "created_at"), Number(answer, "updated_at"), (uint)Number(answer, "data_status"), (uint)Number(answer, "deleted_count"));
                    }
                }));
        }

        private static long Number(IDictionary answer, string key)
        {
            return answer[key] != null ? Convert.ToInt64(answer[key]) : 0;
        }

        private class SaveDirtyDao : SakashoTransactionObject
        {
            public delegate void Request(string[] names, string playerSaveData, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError);

            private readonly Request request;

            private readonly Action<string, IDictionary> onAnswer;

            private readonly List<Dao> sent = new List<Dao>();

            private string json;

            private IDictionary answer;

            public SaveDirtyDao(Request request, Action<string, IDictionary> onAnswer)
            {
                this.request = request;
                this.onAnswer = onAnswer;
            }

            public SakashoSystemCallback.OnError OnSakashoError { get; set; }

            /// <summary>
            /// Collects the dirty Daos (again those of a failed try) and sends them as one JSON
            /// object of their entry lists by name.
            /// </summary>
            protected override void SendSakashoRequest()
            {
                this.MarkSentDirty();
                var data = new Hashtable();
                foreach (object value in heap.Values)
                {
                    var dao = value as Dao;
                    if (dao != null && dao.IsDirty)
                    {
                        string name = dao.GetType().Name;
                        data[name] = dao.TakeSaveJson();
                        this.sent.Add(dao);
                    }
                }
                var names = new string[data.Count];
                data.Keys.CopyTo(names, 0);
                this.request(names, global::Sakasho.JSON.MiniJSON.jsonEncode(data), saveToken, this.SakashoSuccessCallback, this.SakashoErrorCallback);
            }

            protected override void Deserialize(string json)
            {
                this.json = json;
                this.answer = this.ParseSakashoResponseCommon(json);
                if (this.answer["token"] != null)
                {
                    saveToken = this.answer["token"].ToString();
                }
            }

            protected override void SakashoErrorCallback(SakashoError error)
            {
                base.SakashoErrorCallback(error);
                if (this.OnSakashoError != null)
                {
                    this.OnSakashoError(error);
                }
            }

            protected override void OnSuccess()
            {
                this.sent.Clear();
                if (this.onAnswer != null)
                {
                    this.onAnswer(this.json, this.answer);
                }
            }

            protected override void OnError()
            {
                this.MarkSentDirty();
            }

            protected override void OnSwallow()
            {
                this.MarkSentDirty();
            }

            private void MarkSentDirty()
            {
                foreach (Dao dao in this.sent)
                {
                    dao.IsDirty = true;
                }
                this.sent.Clear();
            }
        }
    }
}
