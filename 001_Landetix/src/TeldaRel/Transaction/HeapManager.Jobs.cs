using System;
using System.Collections;
using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// The jobs that fill HeapManager from the server: the master data and the player's saved data.
    /// </summary>
    public static partial class HeapManager
    {
        /// <summary>
        /// Fetches the named master Daos (full class names) and keeps each in the heap, in place of
        /// one held before.
        /// </summary>
        public static IJob CreateGetMastersJob(string[] masterClassFullNames, string jobName)
        {
            return CreateMastersJob(masterClassFullNames, jobName, false);
        }

        /// <summary>
        /// Like CreateGetMastersJob, but a Dao already in the heap (fetched earlier or read from the
        /// assets) keeps its entries and takes in the fetched ones.
        /// </summary>
        public static IJob CreateGetAndMergeMastersJob(string[] masterClassFullNames, string jobName)
        {
            return CreateMastersJob(masterClassFullNames, jobName, true);
        }

        private static IJob CreateMastersJob(string[] masterClassFullNames, string jobName, bool merge)
        {
            if (masterClassFullNames == null || masterClassFullNames.Length == 0)
            {
                return new Job(() => { }, jobName);
            }
            var names = (string[])masterClassFullNames.Clone();
            var transaction = new SakashoGetMasters(names, request =>
            {
                if (request.IsSuccess)
                {
                    foreach (Dao dao in request.DaoArray)
                    {
                        var held = merge ? Get(dao.DictionaryKey) as Dao : null;
                        if (held != null)
                        {
                            held.AddEntries(dao.Entries<DaoEntry>());
                        }
                        else
                        {
                            Add(dao.DictionaryKey, dao);
                        }
                    }
                }
            });
            return new TransactionJob(transaction, jobName);
        }

        /// <summary>
        /// Reads the player's saved data into the named player Daos (full class names), each kept
        /// in the heap; each is read from the save under its class's short name, and one with
        /// nothing saved starts empty. A Dao that cannot be read is handed
        /// to exceptionLogger and fails the job.
        /// </summary>
        public static IJob CreateLoadPlayerDataJob(string[] playerClassFullNames, string jobName, Action<Exception> exceptionLogger)
        {
            return new LoadPlayerDataJob(playerClassFullNames, jobName, exceptionLogger);
        }

        private class LoadPlayerDataJob : JobBase
        {
            private readonly string[] classFullNames;

            private readonly Action<Exception> exceptionLogger;

            public LoadPlayerDataJob(string[] classFullNames, string name, Action<Exception> exceptionLogger)
            {
                this.classFullNames = classFullNames;
                this.Name = name;
                this.exceptionLogger = exceptionLogger;
            }

            protected override IEnumerator Process()
            {
                var names = Array.ConvertAll(this.classFullNames, ShortName);
                string answer = null;
                SakashoError failure = null;
                bool waiting = true;
                SakashoPlayerData.GetPlayerData(new[] { SakashoLoginSetting.PlayerId }, names,
                    json => { answer = json; waiting = false; },
                    error => { failure = error; waiting = false; });
                while (waiting)
                {
                    yield return null;
                }
                if (failure != null)
                {
                    this.ErrorObj = new TransactionError(SakashoApiCode.FAILED_TO_GET_PLAYER_DATA, failure);
                    yield break;
                }

                IDictionary saved = SavedData(answer);
                for (int i = 0; i < this.classFullNames.Length; i++)
                {
                    try
                    {
                        Type daoType = typeof(HeapManager).Assembly.GetType(this.classFullNames[i], true);
                        // Saved data comes back as an object that the Dao reads itself.
                        object data = saved != null ? saved[names[i]] : null;
                        var dao = (Dao)Activator.CreateInstance(daoType, data is IList || data is IDictionary ? data : new ArrayList());
                        Add(dao.DictionaryKey, dao);
                    }
                    catch (Exception exception)
                    {
                        var error = new PlayerDataDeserializeException(this.classFullNames[i], exception);
                        if (this.exceptionLogger != null)
                        {
                            this.exceptionLogger(error);
                        }
                        this.ErrorObj = new TransactionError(TransactionError.ErrorType.InvalidTransaction, error.Message);
                        yield break;
                    }
                    yield return null;
                }
                this.IsSuccess = true;
            }

            private static string ShortName(string classFullName)
            {
                return classFullName.Substring(classFullName.LastIndexOf('.') + 1);
            }

            /// <summary> The "player_data" of the first player in the answer, or null. </summary>
            private static IDictionary SavedData(string json)
            {
                var answer = global::Sakasho.JSON.MiniJSON.jsonDecode(json) as IDictionary;
                var players = answer != null ? answer["players"] as IList : null;
                var player = players != null && players.Count > 0 ? players[0] as IDictionary : null;
                return player != null ? player["player_data"] as IDictionary : null;
            }
        }
    }
}
