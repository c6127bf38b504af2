/*
 * Fetches leaderboard ranks through Sakasho transactions in coroutines and hands the result to one
 * callback. Each public entry point wraps its query range in a routine maker, then either resolves
 * a ranking ID by matching the mapper's opening time against the full ranking list, or uses a
 * given ID directly. ProcessRankingIDRoutine runs the rank query, waits on a flag that the query's
 * callback clears, then fetches user data for the listed players and attaches it before reporting.
 * Top ranks are requested as parallel fixed-size pages and merged in page order, while ranks
 * around the player come from one request. When TransactionSetting.UseSakasho is off, no request
 * is sent and empty or null lists are reported.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.TransactionObject;
using Landetix.Model.Ranking;
using Landetix.Dao.ImmutableDao;
using Landetix.GameComponent.Common.Sakasho;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;
using System.Linq;

namespace Landetix.GameComponent.Common.Ranking
{
	public class RankingRankRetriever : GameBehaviour
	{
		#region Const definition
		/// <summary>
		/// Page size for top-rank requests; GetTopRanksRoutine splits any requested range into
		/// pages of this many ranks.
		/// </summary>
		private const int topRanksIppMax = 50;
		private const int defaultTopRanksStart = 1;
		private const int defaultTopRanksCount = 100;
		private const int defaultRanksAroundSelfFrom = 0;
		private const int defaultRanksAroundSelfTo = 0;
		#endregion


		public class RankingPlayerData
		{
			/// <summary>
			/// The rank entry from the server; UserData is filled in later by ApplyPlayerData, and
			/// stays null for the local player and for IDs the lookup did not return.
			/// </summary>
			public ISakashoRankingRank RankingRank { get; set; }
			public UserDataEntry UserData { get; set; }
		}

		public class SakashoRankResult
		{
			/// <summary>
			/// Zero when no ranking matched the mapper's key and opening time.
			/// </summary>
			public uint RankingID { get; set; }
			/// <summary>
			/// Null on error, or when UseSakasho is off for around-self queries; otherwise holds
			/// only ranks inside the requested range.
			/// </summary>
			public List<RankingPlayerData> RankingPlayers { get; set; }
			public SakashoErrorId? ErrorID { get; set; }
			public ISakashoRanking SakashoRanking { get; set; }
		}

		#region GetRanks

		public void GetTopRanks(ISakashoRankingMapper rankingMapper, Action<SakashoRankResult> requestCallback, int start = defaultTopRanksStart, int count = defaultTopRanksCount)
		{
			// The maker captures start and count, so ProcessRankingIDRoutine can run the query
			// once it knows the ranking ID.
			Func<uint, Action<bool, SakashoRankResult>, IEnumerator> routineMaker = GetTopRanksRoutineMaker(start, count);
			StartCoroutine(ProcessKeyRoutine(rankingMapper, requestCallback, routineMaker));
		}

		public void GetRanksAroundSelf(ISakashoRankingMapper rankingMapper, Action<SakashoRankResult> requestCallback, int from = defaultRanksAroundSelfFrom, int to = defaultRanksAroundSelfTo)
		{
			Func<uint, Action<bool, SakashoRankResult>, IEnumerator> routineMaker = GetRanksAroundSelfRoutineMaker(from, to);
			StartCoroutine(ProcessKeyRoutine(rankingMapper, requestCallback, routineMaker));
		}

		/// <summary>
		/// Skips the ranking-list lookup and queries the given ID directly.
		/// </summary>
		public void GetRanksAroundSelfByRankingID(uint rankingID, Action<SakashoRankResult> requestCallback, int from = defaultRanksAroundSelfFrom, int to = defaultRanksAroundSelfTo)
		{
			// Replaced with a no-op so later code can invoke the callback without null checks.
			if (requestCallback == null) {
				requestCallback = (RankingRankRetriever.SakashoRankResult sakashoRankResult) => {};
			}
			Func<uint, Action<bool, SakashoRankResult>, IEnumerator> routineMaker = GetRanksAroundSelfRoutineMaker(from, to);
			StartCoroutine(ProcessRankingIDRoutine(rankingID, requestCallback, routineMaker));
		}

		private IEnumerator ProcessKeyRoutine(ISakashoRankingMapper rankingMapper, Action<SakashoRankResult> requestCallback, Func<uint, Action<bool, SakashoRankResult>, IEnumerator> getRanksRoutineMaker)
		{
			if (requestCallback == null) {
				requestCallback = (RankingRankRetriever.SakashoRankResult sakashoRankResult) => {};
			}

			// A ranking is chosen by opening time alone; the key is only logged.
			string targetRankingKey = rankingMapper.RankingKey;
			long? targetRankingOpenedAt = rankingMapper.OpenedAt;
			ISakashoRanking targetSakashoRanking = null;

			bool waitingGetRankings = true;
			// The callback runs before GetRankingsRoutine ends, so clearing the flag first lets
			// the loop below resume on the next frame.
			StartCoroutine(GetRankingsRoutine((List<ISakashoRanking> resultSakashoRankings) => {
				waitingGetRankings = false;

				resultSakashoRankings.ForEach((ISakashoRanking resultSakashoRanking) => {
					// The server value is scaled by 1000 before comparison with the mapper's
					// value, e.g. 1700 becomes 1700000. If several rankings match, the last one in
					// the list wins.
					long rankingOpenedAt = resultSakashoRanking.OpenedAt * 1000;
					if (targetRankingOpenedAt.HasValue && targetRankingOpenedAt.Value == rankingOpenedAt) {
						Debug.Log(string.Format("[Ranking] OpenedAt:{0} Key:{1} ID:{2}", rankingOpenedAt, targetRankingKey, resultSakashoRanking.ID));
						targetSakashoRanking = resultSakashoRanking;
					}
					else {
						Debug.Log("Ignore ranking: " + resultSakashoRanking);
					}
				});

				if (targetSakashoRanking == null)
				{
					Debug.Log("SakashoRanking not found:" + targetRankingKey + " OpenedAt:" + (targetRankingOpenedAt.HasValue ? targetRankingOpenedAt.Value.ToString() : string.Empty));
				}
			}));

			while(waitingGetRankings)
			{
				yield return null;
			}

			// Also reached when OpenedAt is null, or when UseSakasho is off and the ranking list
			// is empty.
			if (targetSakashoRanking == null) {
				requestCallback(new SakashoRankResult() {
					RankingID = 0,
					RankingPlayers = null,
					ErrorID = SakashoErrorId.HighscoreUnavailable,
				});

				yield break;
			}

			// Started as a separate coroutine, so this routine ends here while the rank query
			// continues on its own.
			StartCoroutine(ProcessRankingIDRoutine(targetSakashoRanking.ID, requestCallback, getRanksRoutineMaker));
		}

		private IEnumerator ProcessRankingIDRoutine(uint rankingID, Action<SakashoRankResult> requestCallback, Func<uint, Action<bool, SakashoRankResult>, IEnumerator> getRanksRoutineMaker)
		{
			SakashoRankResult rankResult = null;

			bool waitingGetRanks = true;
			// Every rank routine calls this exactly once with a non-null result, so the wait below
			// always ends once the request finishes.
			IEnumerator getRanksRoutine = getRanksRoutineMaker(rankingID, (bool isResultSucceeded, SakashoRankResult resultSakashoRankResult) => {
				rankResult = resultSakashoRankResult;
				waitingGetRanks = false;
			});

			StartCoroutine(getRanksRoutine);

			while(waitingGetRanks)
			{
				yield return null;
			}

			// Player data is requested only when there is a list to enrich; errors and null lists
			// go straight to the caller.
			if (rankResult != null && rankResult.RankingPlayers != null)
			{
				bool waitingGetPlayerData = true;
				GetPlayerData(rankResult.RankingPlayers, (List<PlayerDaoEntry> players) => {
					ApplyPlayerData(rankResult.RankingPlayers, players);
					waitingGetPlayerData = false;
				});

				while(waitingGetPlayerData)
				{
					yield return null;
				}
			}

			requestCallback(rankResult);
		}

		private Func<uint, Action<bool, SakashoRankResult>, IEnumerator> GetTopRanksRoutineMaker(int start, int count)
		{
			return (rankingID, callback) => {
				return GetTopRanksRoutine(rankingID, start, count, callback);
			};
		}

		private Func<uint, Action<bool, SakashoRankResult>, IEnumerator> GetRanksAroundSelfRoutineMaker(int from, int to)
		{
			return (rankingID, callback) => {
				return GetRanksAroundSelfRoutine(rankingID, from, to, callback);
			};
		}

		private IEnumerator GetTopRanksRoutine(uint rankingID, int start, int count, Action<bool, SakashoRankResult> callback)
		{
			// Fixed page size, independent of count.
			int ipp = topRanksIppMax;

			List<RankingPlayerData> rankingPlayers = new List<RankingPlayerData>();
			Dictionary<int, List<RankingPlayerData>> rankingPlayersPerPage = new Dictionary<int, List<RankingPlayerData>>();

			int lastPos = start + count - 1;
			int startPos = start;

			// Counts page requests still running; each page callback decrements it, whether the
			// page succeeded or failed.
			int waitCount = 0;

			SakashoErrorId? errorID = null;

			// Each page runs in its own coroutine, so results are keyed by page number and a
			// duplicate page is kept only once.
			Func<int, IEnumerator> routineMaker = (int currentPage) => {
				return GetTopRanksPageRoutine(rankingID, currentPage, ipp, (List<RankingPlayerData> resultRankingPlayers, SakashoErrorId? resultErrorID) => {
					if (resultErrorID.HasValue) {
						errorID = resultErrorID;
					}
					else if (resultRankingPlayers != null && !rankingPlayersPerPage.ContainsKey(currentPage)) {
						rankingPlayersPerPage.Add(currentPage, resultRankingPlayers);
					}
					waitCount--;
				});
			};

			while(startPos <= lastPos) {
				// Maps a 1-based rank to its page. With start 30, count 40 and page size 50:
				// lastPos is 69, rank 30 gives page 1, startPos jumps to 51, which gives page 2,
				// then to 101 and the loop stops.
				int page = (int)((startPos - 1) / ipp) + 1;
				waitCount++;
				StartCoroutine(routineMaker(page));

				startPos = page * ipp + 1;
			}

			// Stops waiting at the first error, even if other pages are still running; the error
			// result below replaces anything gathered.
			while(waitCount > 0 && !errorID.HasValue)
			{
				yield return null;
			}

			List<int> pages = new List<int>(rankingPlayersPerPage.Keys);
			// Pages finish in any order, so sorting the keys keeps ranks in ascending page order.
			pages.Sort(new Comparison<int>((int a, int b) => { return a.CompareTo(b); }));
			pages.ForEach((int page) => {
				if (rankingPlayersPerPage.ContainsKey(page)) {
					List<RankingPlayerData> pagedRankingPlayers = rankingPlayersPerPage[page];
					pagedRankingPlayers.ForEach((RankingPlayerData rankingPlayer) => {
						int rank = rankingPlayer.RankingRank.Rank;
						// Drops ranks on the fetched pages that fall outside start..lastPos, e.g.
						// ranks 1 to 29 and 70 to 100 in the example above.
						if (start <= rank && rank <= lastPos) {
							rankingPlayers.Add(rankingPlayer);
						}
					});
				}
			});

			if (errorID.HasValue) {
				callback(false, new SakashoRankResult() {
					RankingID = rankingID,
					RankingPlayers = null,
					ErrorID = errorID,
				});

				yield break;
			}

			callback(true, new SakashoRankResult() {
				RankingID = rankingID,
				RankingPlayers = rankingPlayers,
				ErrorID = errorID,
			});
		}

		private IEnumerator GetTopRanksPageRoutine(uint rankingID, int page, int ipp, Action<List<RankingPlayerData>, SakashoErrorId?> callback)
		{
			List<RankingPlayerData> rankingPlayers = null;
			SakashoErrorId? errorID = null;
			// With UseSakasho off, both values are null; the page caller then records neither a
			// page nor an error, so the top-rank result is an empty, successful list.
			if (!TransactionSetting.UseSakasho) {
				callback(rankingPlayers, errorID);
				yield break;
			}

			SakashoGetTopRanks sakashoGetTopRanks = null;
			sakashoGetTopRanks = new SakashoGetTopRanks(
				rankingID,
				0, // global
				page,
				ipp,
				(SakashoRankingRankDao sakashoRankingRankDao) => {

					if (sakashoRankingRankDao != null)
					{
						// A non-null list marks success; the check after the request relies on it.
						rankingPlayers = new List<RankingPlayerData>();

						List<SakashoRankingRankDaoEntry> sakashoRankingRankEntries = sakashoRankingRankDao.Entries<SakashoRankingRankDaoEntry>();
						sakashoRankingRankEntries.ForEach((SakashoRankingRankDaoEntry rankingRank) => {
							RankingPlayerData rankingPlayer = new RankingPlayerData();
							rankingPlayer.RankingRank = rankingRank;
							rankingPlayers.Add(rankingPlayer);
						});
					}
				},
				() => {
					// Reads the transaction's own error object, which is why the variable is
					// declared before the constructor call.
					TransactionError transactionError = sakashoGetTopRanks.ErrorObj;
					if (transactionError != null)
					{
						errorID = transactionError.ErrorId;
					}
				}
			);

			ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetTopRanks);
			while(!transactionRequest.IsDone) {
				yield return null;
			}

			// A finished request that produced no list counts as failure too, and gets Undefined
			// when the transaction gave no error ID.
			if (!transactionRequest.IsSuccess || rankingPlayers == null) {
				// エラーよ
				if (!errorID.HasValue)
				{
					errorID = SakashoErrorId.Undefined;
				}
				callback(rankingPlayers, errorID);

				yield break;
			}

			callback(rankingPlayers, null);
		}

		private IEnumerator GetRanksAroundSelfRoutine(uint rankingID, int from, int to, Action<bool, SakashoRankResult> callback)
		{
			List<RankingPlayerData> rankingPlayers = null;
			SakashoErrorId? errorID = null;
			// Reports success with a null player list, so ProcessRankingIDRoutine skips the
			// player-data lookup.
			if (!TransactionSetting.UseSakasho) {
				callback(true, new SakashoRankResult() {
					RankingID = rankingID,
					RankingPlayers = null,
					ErrorID = errorID,
				});
				yield break;
			}

			SakashoGetRanksAroundSelf sakashoGetRanksAroundSelf = null;
			sakashoGetRanksAroundSelf = new SakashoGetRanksAroundSelf(
				rankingID,
				0, // global
				from,
				to,
				(SakashoRankingRankDao sakashoRankingRankDao) => {

					if (sakashoRankingRankDao != null)
					{
						rankingPlayers = new List<RankingPlayerData>();

						List<SakashoRankingRankDaoEntry> sakashoRankingRankEntries = sakashoRankingRankDao.Entries<SakashoRankingRankDaoEntry>();
						sakashoRankingRankEntries.ForEach((SakashoRankingRankDaoEntry rankingRank) => {
							RankingPlayerData rankingPlayer = new RankingPlayerData();
							rankingPlayer.RankingRank = rankingRank;
							rankingPlayers.Add(rankingPlayer);
						});
					}
				},
				() => {
					TransactionError transactionError = sakashoGetRanksAroundSelf.ErrorObj;
					if (transactionError != null)
					{
						errorID = transactionError.ErrorId;
					}
				}
			);

			ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetRanksAroundSelf);
			while(!transactionRequest.IsDone) {
				yield return null;
			}

			// Same failure rule as the page routine: no list, or an unsuccessful request, means an
			// error result.
			if (!transactionRequest.IsSuccess || rankingPlayers == null) {
				// エラーよ
				if (!errorID.HasValue)
				{
					errorID = SakashoErrorId.Undefined;
				}

				callback(false, new SakashoRankResult() {
					RankingID = rankingID,
					RankingPlayers = null,
					ErrorID = errorID,
				});

				yield break;
			}

			callback(true, new SakashoRankResult() {
				RankingID = rankingID,
				RankingPlayers = rankingPlayers,
				ErrorID = errorID,
			});
		}
		#endregion


		#region GetRankings
		private IEnumerator GetRankingsRoutine(Action<List<ISakashoRanking>> callback)
		{
			if (!TransactionSetting.UseSakasho) {
				callback(new List<ISakashoRanking>());
				yield break;
			}

			List<ISakashoRanking> sakashoRankings = new List<ISakashoRanking>();
			SakashoGetRankings sakashoGetRankings = null;
			sakashoGetRankings = new SakashoGetRankings(
				(SakashoRankingDao sakashoRankingDao) => {
					if (sakashoRankingDao != null)
					{
						sakashoRankingDao.Entries<SakashoRankingDaoEntry>().ForEach((SakashoRankingDaoEntry entry) => {
							sakashoRankings.Add(entry);
						});
					}
				},
				() => {
					// Raises an exception from the failure handler instead of recording an error
					// ID.
					throw new Exception("SakashoGetRankings should not be swallowed.");
				}
			);

			ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetRankings);
			// Waits on IsDone: a fetch given up calls back with no rankings, so the caller ends
			// with HighscoreUnavailable instead of waiting.
			while(!transactionRequest.IsDone) {
				yield return null;
			}

			// Empty when the response had no entries, which leads ProcessKeyRoutine to report
			// HighscoreUnavailable.
			callback(sakashoRankings);
		}
		#endregion


		#region GetPlayerData
		private void GetPlayerData(List<RankingPlayerData> rankingPlayers, Action<List<PlayerDaoEntry>> callback)
		{
			// The local player is excluded from the lookup, so their entry keeps a null UserData.
			List<int> userIDs = new List<int>();
			rankingPlayers.ForEach((RankingPlayerData rankingPlayer) => {
				int userId = (int)rankingPlayer.RankingRank.PlayerID;
				if (userId != SakashoLoginSetting.PlayerId) {
					userIDs.Add(userId);
				}
			});

			// A fresh retriever component is added for each lookup and removed once its callback
			// has run.
			PlayerDataRetriever playerDataRetriever = this.gameObject.AddComponent<PlayerDataRetriever>();
			playerDataRetriever.Execute(userIDs, new string[] {"UserData"}, (List<PlayerDaoEntry> resultPlayers) => {
				callback(resultPlayers);

				Destroy(playerDataRetriever);
			});
		}

		private void ApplyPlayerData(List<RankingPlayerData> rankingPlayers, List<PlayerDaoEntry> players)
		{
			// A null response leaves every UserData unset; the caller still receives the ranks.
			if (players == null) {
				return;
			}

			// If an ID appears more than once, the first entry is kept and the rest are skipped
			// without error.
			Dictionary<uint, PlayerDaoEntry> playerMap = new Dictionary<uint, PlayerDaoEntry>();
			players.ForEach((PlayerDaoEntry player) => {
				if (!playerMap.ContainsKey(player.ID)) {
					playerMap.Add(player.ID, player);
				}
			});

			rankingPlayers.ForEach((RankingPlayerData rankingPlayer) => {
				uint userId = rankingPlayer.RankingRank.PlayerID;
				// Entries with no matching player, including the local player, keep their current
				// UserData.
				if (playerMap.ContainsKey(userId)) {
					rankingPlayer.UserData = playerMap[userId].User;
				}
			});
		}
		#endregion
	}
}
