/*
 * Finds PvP opponents for an event and builds a model for each from their player data. Initialize
 * must run first to set the event, the transaction channel and the blacklist. FindOpponents then
 * starts a coroutine that requests a battle listing, retrying while the job fails with a
 * tracking-ID error. Once a listing with opponents exists, it starts a second coroutine that
 * fetches those players' data and joins it onto the listing. Results are exposed through
 * OpponentModels and Condition, and the callback passed to FindOpponents runs on each exit path,
 * failures included, so callers check Condition to tell the outcomes apart.
 */
using Landetix.Dao.PlayerData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Library.Boumaru.Transaction;
using Landetix.Model;
using Landetix.Model.Pvp;
using Landetix.TransactionObject;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpOpponentFinder : GameBehaviour
    {
        #region Class 'constants'
        public static readonly int ValidOpponentCount = 3;
        #endregion
        
        #region Instance fields
        private int eventID;
        /// <summary>
        /// Channel handed to each listing job that the routine creates.
        /// </summary>
        private TransactionCommunication transactionCommunication;
        #endregion
        
        #region Instance properties
        /// <summary>
        /// Moves from Initialized to Waiting when a search starts. It then becomes NotFound for a
        /// listing with no opponents, or Available once opponent models are built; other failures
        /// leave it at Waiting.
        /// </summary>
        public PvpOpponentFinderConditionType Condition { get; private set; }
        public List<PvpOpponentModel> OpponentModels { get; private set; }
        /// <summary>
        /// Passed to each listing request together with the event ID and the win and battle counts.
        /// </summary>
        public List<UserBlackListDataEntry> UserBlackListEntryList { get; private set; }
        #endregion

        #region Constructors
        public PvpOpponentFinder () : base () {}
        #endregion
        
        #region Instance methods
        /// <summary>
        /// Must be called before FindOpponents, which reads the event ID, the communication channel
        /// and the blacklist set here.
        /// </summary>
        public void Initialize(
            int eventID,
            TransactionCommunication txComm,
            List<UserBlackListDataEntry> userBlackListEntryList)
        {
            this.eventID = eventID;
            this.transactionCommunication = txComm;
            this.Condition = PvpOpponentFinderConditionType.Initialized;
            this.UserBlackListEntryList = userBlackListEntryList;
        }

        public void FindOpponents (int consecutiveWinCount, int battleCount, Action callback)
        {
            StartCoroutine (FindOpponentsRoutine (consecutiveWinCount, battleCount, callback));
        }

        private IEnumerator FindOpponentsRoutine (int consecutiveWinCount, int battleCount, Action callback)
        {
            // Each search replaces OpponentModels, so earlier results are gone even if this search
            // fails.
            OpponentModels = new List<PvpOpponentModel> ();
            Condition = PvpOpponentFinderConditionType.Waiting;
            Dao.ImmutableDao.PvpListingDaoEntry pvpListing = null;

            // When UseSakasho is false no listing is requested, pvpListing stays null, and the
            // routine ends below after only calling the callback.
            if (TransactionSetting.UseSakasho) {
                BoumaruGetEventBattleListingTransaction getEventBattleListingTransaction = null;
                BoumaruGetEventBattleListingTransaction.DebugParameter debugParameter = null;
                TransactionJob getEventBattleListingTransactionJob = null;

                // Polls once per frame. The first pass starts a job, and a success stops polling.
                // A tracking-ID error starts a new job with the same arguments, and any other
                // finished failure stops polling with no listing.
                while (true) {
                    var runJob = false;
                    if (getEventBattleListingTransactionJob != null) {
                        if (getEventBattleListingTransactionJob.IsSuccess) {
                            break;
                        } else if (getEventBattleListingTransactionJob.IsDone) {
                            var currentTransactionJobError = getEventBattleListingTransactionJob.ErrorObj as TransactionJobError;
                            if (currentTransactionJobError != null && currentTransactionJobError.TransactionJobErrorType == TransactionJobErrorType.TrackingIdError) {
                                runJob = true;
                            } else {
                                break;
                            }
                        }
                    } else {
                        runJob = true;
                    }

                    if (runJob) {
                        getEventBattleListingTransaction = new BoumaruGetEventBattleListingTransaction (
                            eventID,
                            consecutiveWinCount,
                            battleCount,
                            UserBlackListEntryList,
                            debugParameter);
                        getEventBattleListingTransactionJob = new TransactionJob (
                            getEventBattleListingTransaction,
                            "BoumaruGetEventBattleListingTransaction",
                            transactionCommunication);
                        JobManager.Run (getEventBattleListingTransactionJob);
                    }
                    
                    yield return null;
                }

                // A null listing ends the search here with Condition still Waiting.
                pvpListing = getEventBattleListingTransaction.PvpListing;
                if (pvpListing == null) {
                    if (callback != null) {
                        callback ();
                    }
                    yield break;
                }
                Debug.Log ("pvpListing: " + pvpListing.ToString ());

                // Only a listing that arrived with no opponents is reported as NotFound.
                if (pvpListing == null || pvpListing.Opponents.Count == 0) {
                    Condition = PvpOpponentFinderConditionType.NotFound;

                    if (callback != null) {
                        callback ();
                    }
                    yield break;
                }
            }

            if (pvpListing == null) {
                if (callback != null) {
                    callback ();
                }
                yield break;
            }
            var waiting = true;
            // The player data fetch runs as its own coroutine. This routine waits on a flag that
            // the fetch's completion callback clears, so the caller's callback runs only after
            // OpponentModels is set.
            StartCoroutine (GetOpponentPlayerDataRoutine (pvpListing, () => {waiting = false;}));
            while (waiting) {
                yield return null;
            }

            if (callback != null) {
                callback ();
            }
        }

        /// <summary>
        /// Fetches the user, character, deck character and facility data of every listed opponent
        /// in one request. It then builds OpponentModels from the listing and whatever players came
        /// back.
        /// </summary>
        private IEnumerator GetOpponentPlayerDataRoutine (Dao.ImmutableDao.PvpListingDaoEntry pvpListing, Action callback)
        {
            var userIDs = new List<int> ();
            pvpListing.Opponents.ForEach ((opponent) => {
                userIDs.Add ((int)opponent.PlayerID);
            });
            
            var namespaces = new string[] {"UserData",
                                          "UserCharacterData",
                                          "UserDeckCharacterData",
                                          "UserFacilityData"};

            var waiting = true;
            List<Dao.ImmutableDao.PlayerDaoEntry> players = null;
            if (TransactionSetting.UseSakasho) {
                var getPlayerData = new SakashoGetPlayerData (
                    userIDs.ToArray (),
                    namespaces,
                    (resultPlayerDao) => {
                        players = resultPlayerDao.Entries<Dao.ImmutableDao.PlayerDaoEntry>();
                        waiting = false;
                    },
                    () => {
                        // On failure players stays null, so the routine resumes with an empty
                        // opponent list.
                        waiting = false;
                    });
                TransactionManager.EnqueueAndExec (getPlayerData);
            }

            while (waiting) {
                yield return null;
            }
            if (players == null) {
                OpponentModels = new List<PvpOpponentModel> ();
            }

            List<PvpOpponentModel> opponentModels = BuildOpponentModels (pvpListing, players);
            OpponentModels = opponentModels;

            if (callback != null) {
                callback ();
            }
        }

        /// <summary>
        /// Returns an empty list without setting Condition when either side is null or empty.
        /// Otherwise it reorders the listing and keeps only the opponents whose player data came
        /// back.
        /// </summary>
        private List<PvpOpponentModel> BuildOpponentModels (Dao.ImmutableDao.PvpListingDaoEntry pvpListing, List<Dao.ImmutableDao.PlayerDaoEntry> players)
        {
            var opponentModels = new List<PvpOpponentModel> ();

            if (players == null || players.Count == 0 || pvpListing == null || pvpListing.Opponents.Count == 0) {
                return opponentModels;
            }

            // When a player ID appears more than once, the first entry returned is kept.
            var playerByID = new Dictionary<uint, Dao.ImmutableDao.PlayerDaoEntry> ();
			players.ForEach ((player) => {
                if (!playerByID.ContainsKey (player.ID)) {
                    playerByID.Add (player.ID, player);
                }
			});
	            
            // Sorts the listing's own opponent list in place, highest Rating first; ratings 1500,
            // 1620 and 1480 end up as 1620, 1500, 1480, and the models follow that order.
            pvpListing.Opponents.Sort ((Dao.ImmutableDao.PvpListingDaoEntry.OpponentData a, Dao.ImmutableDao.PvpListingDaoEntry.OpponentData b) => {
                return b.Rating - a.Rating;
            });
	            
            // Every model gets the owner's internal and displayed ratings and both sides' gauge
            // weights from the same listing.
            var ownerInternalRating = pvpListing.OwnerRating.InternalRating;
            var ownerRating = pvpListing.OwnerRating.Rating;
            pvpListing.Opponents.ForEach((Dao.ImmutableDao.PvpListingDaoEntry.OpponentData opponentData) => {
                Dao.ImmutableDao.PlayerDaoEntry player;
                // An opponent with no matching player data is skipped, so there can be fewer
                // models than listed opponents.
                playerByID.TryGetValue (opponentData.PlayerID, out player);
                if (player != null) {
                    var opponentModel = new PvpOpponentModel (opponentData.PlayerID,
                                                            opponentData.InternalRating,
                                                            opponentData.Rating,
														    opponentData.RatingGrade,
	                                                        ownerInternalRating,
	                                                        ownerRating,
	                                                        pvpListing.OpponentBattleGaugeWeights,
	                                                        pvpListing.OwnerBattleGaugeWeights,
	                                                        player);
                    opponentModels.Add (opponentModel);
				}
			});

            // Available is set once the guard passes, even if no opponent matched any player data
            // and the list is empty.
            Condition = PvpOpponentFinderConditionType.Available;
            return opponentModels;
        }
        #endregion
    }
}
