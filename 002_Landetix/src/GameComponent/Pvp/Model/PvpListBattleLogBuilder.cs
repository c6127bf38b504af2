/*
 * Turns raw PvP battle logs into display-ready list entries. It fetches the player data of each
 * distinct opponent in one request and joins it back onto the logs. BuildByBattleLogs only starts
 * a coroutine. The routine waits for the request's success or failure callback, then builds one
 * entry per input log, in input order. Each entry carries the opponent's name, main character
 * model and last rating grade for the given event, and the finished list goes to the callback.
 * Empty input returns an empty list with no request; a failed request throws instead of calling
 * back.
 */
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.TransactionObject;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Pvp.Model {
    public class PvpListBattleLogBuilder : GameBehaviour {

        public PvpListBattleLogBuilder() : base() {
        }

        /// <summary>
        /// Returns at once. The callback runs later from the coroutine, once the player data
        /// arrives, or without any request when battleLogs is empty.
        /// </summary>
        public void BuildByBattleLogs(Action<IList<IPvpListBattleLog>> callback, IList<IPvpBattleLog> battleLogs, int eventID) {
            StartCoroutine(BuildByBattleLogsRoutine(callback, battleLogs, eventID));
        }

        private IEnumerator BuildByBattleLogsRoutine(Action<IList<IPvpListBattleLog>> callback, IList<IPvpBattleLog> battleLogs, int eventID) {
            // These checks run inside the iterator body, so they throw when the coroutine is first
            // advanced, not when BuildByBattleLogsRoutine is called.
            if (callback == null) {
                throw new ArgumentNullException("callback");
            }

            if (battleLogs == null) {
                throw new ArgumentNullException("battleLogs");
            }

            if (battleLogs.Count == 0) {
                callback(new List<IPvpListBattleLog> ());
                yield break;
            }

            // The dictionary acts as a set so each opponent is requested only once; logs against
            // players 7, 7 and 9 give playerIds of 7 and 9.
            var idMap = new Dictionary<int, bool> ();
            foreach (var battleLog in battleLogs) {
                idMap[battleLog.OpponentPlayerID] = true;
            }
            int[] playerIds = new List<int> (idMap.Keys).ToArray ();

            var namespaces = new string[] { "UserData", "UserEventResultData" };

            // The request callbacks write these flags, and the loop below polls them once per
            // frame; either flag ends the wait.
            bool success = false;
            bool fail = false;
            PlayerDao playerDao = null;
            var getPlayerData = new SakashoGetPlayerData (playerIds,
                                    namespaces,
                                    (myPlayerDao) => {
                                        playerDao = myPlayerDao;
                                        success = true;
                                    },
                                    () => fail = true);
            TransactionManager.EnqueueAndExec (getPlayerData);

            while (!success && !fail) {
                yield return null;
            }

            if (success) {
                // Entries are keyed by their uint ID, so the logs' int opponent IDs are cast to
                // match. Every opponent ID must come back in the response, or the indexer below
                // throws KeyNotFoundException.
                var playerDaoEntryMap = new Dictionary<uint, PlayerDaoEntry> ();
                foreach (var playerDaoEntry in playerDao.Entries<PlayerDaoEntry>()) {
                    playerDaoEntryMap[playerDaoEntry.ID] = playerDaoEntry;
                }

                var listBattleLogs = new List<IPvpListBattleLog> ();
                // One CharacterTypeBuilder is shared by all entries, and its methods are handed to
                // each character model as delegates.
                var characterTypeBuilder = new CharacterTypeBuilder ();
                foreach (var battleLog in battleLogs) {
                    var playerDaoEntry = playerDaoEntryMap[(uint)battleLog.OpponentPlayerID];

                    var eventResultData = new PvpUserEventResultSchemeDataModel ();
                    // The event result data is looked up by eventID, so the grade shown is the
                    // opponent's last grade in that event.
                    eventResultData.Initialize (playerDaoEntry.FindEventResultDataByEventID (eventID));
                    var userCharacterDataEntry = new UserCharacterDataEntry (playerDaoEntry.User.CharacterID);
                    var listBattleLog = new PvpListBattleLog (battleLog.Result,
                                                battleLog.OpponentPlayerID,
                                                playerDaoEntry.User.Name,
                                                BattleLogMainCharacter (userCharacterDataEntry, characterTypeBuilder),
                                                eventResultData.LastRatingGrade,
                                                battleLog.RatingDiff,
                                                battleLog.ExceededDispMaximumRating,
                                                battleLog.CreatedAt);

                    listBattleLogs.Add (listBattleLog);
                }
                callback (listBattleLogs);
            } else {
                throw new Exception ("Failed to retrieve sakasho user data");
            }
        }

        /// <summary>
        /// Builds the opponent's main character from the character ID in their user data. It pairs
        /// the character built from that ID with a fresh inherited-trait slot strategy and the
        /// trait, type, matured-effect and resistance builder methods, which are passed as
        /// delegates.
        /// </summary>
        private UserCharacterModel BattleLogMainCharacter (Landetix.Dao.PlayerData.IUserCharacterDataEntry userCharacterDataEntry, CharacterTypeBuilder characterTypeBuilder) {
            var charcterModel = new CharacterBuilder().BuildByCharacterID(userCharacterDataEntry.CharacterID);
            InheritedTraitSlotStrategyBuilder strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();
            var userCharacterModel = new UserCharacterModel(userCharacterDataEntry,
                                             charcterModel,
                                             strategy,
                                             TraitModelBuilder.BuildByTraitIDs,
                                             characterTypeBuilder.BuildByID,
                                             characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs,
                                             LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter);
            return userCharacterModel;
        }
    }
}
