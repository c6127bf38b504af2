/*
 * Works out and stores a player's result in one ranking, found by the mapper's key and opening
 * time. Process starts a coroutine that first reads the stored result; a result already confirmed
 * as valid or no-record is handed straight back. Otherwise it downloads the list of rankings,
 * picks the one whose opening time matches, and asks for the player's own row in it, turning the
 * reply or error into a result. The fields targetRankingRank and requestUnixTime are set at the
 * start of each run and read by the later callbacks and by ApplySakashoRankResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model;
using Landetix.Model.Ranking;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Common.Ranking
{
	/// <summary>
	/// Subclasses supply the storage: FindUserRankingResult reads the saved entry for a key and
	/// InsertUserRankingResult saves a new one; the new() constraint lets fresh entries be built
	/// here.
	/// </summary>
	public abstract class RankingResultUpdater<TRankingResultDataEntry> : GameBehaviour, IRankingResultUpdater
		where TRankingResultDataEntry : UserRankingResultDataEntryBase, new()
	{
		// 現在の順位
		private IUserRankingRank targetRankingRank;

		// 順位取得リクエスト時刻
		private long requestUnixTime;

		public class VirtualUserRankingRank : IUserRankingRank
		{
			/// <summary>
			/// In-memory result that is never inserted into storage; it is built for outcomes seen
			/// while the competition is still open, so they are reported without being saved.
			/// </summary>
			public string Key { get; set; }
			public int Rank { get; set; }
			public UserRankingRankStatusType Status { get; set; }

			public override string ToString ()
			{
				return string.Format ("[VirtualUserRankingRank: Key={0}, Rank={1}, Status={2}]", Key, Rank, Status);
			}
		}

		private class SakashoRankResult
		{
			/// <summary>
			/// Carries one rank lookup: the ranking asked about, the player's row if one matched,
			/// the error ID if any, and the ranking itself, which ProcessRoutine attaches after the
			/// lookup.
			/// </summary>
			public uint RankingID { get; set; }
			public ISakashoRankingRank RankingRank { get; set; }
			public SakashoErrorId? ErrorID { get; set; }
			public ISakashoRanking SakashoRanking { get; set; }
		}

		protected abstract TRankingResultDataEntry FindUserRankingResult(string key);
		protected abstract void InsertUserRankingResult(TRankingResultDataEntry entry);

		protected RankingResultUpdater ()
		{
		}

		public void Process(ISakashoRankingMapper rankingMapper, Action<IUserRankingRank> requestCallback)
		{
			// The lambda only forwards the result; each branch of ProcessRoutine calls it once to
			// end the run.
			StartCoroutine(
				ProcessRoutine(rankingMapper,
				(IUserRankingRank rank) => {
					requestCallback(rank);
				}));
		}

		// 順位表の更新が必要か
		// true: 順位表を取得し順位結果を書き換える
		// false: 順位結果が確定している為、更新しない
		private bool ShouldUpdateResult(string key, IUserRankingRank existingRank)
		{
			// No stored entry means nothing is known yet, so a lookup is needed.
			if (existingRank == null) {
				Debug.Log("UserChallengeWarFieldRankingResultDataEntry not exists. Should update ranking key: " + key);
				return true;
			} else {
				// ValidConfirmed and NoRecordConfirmed are final; InvalidConfirmed and any other
				// status are looked up again on every run.
				if (existingRank.Status == UserRankingRankStatusType.ValidConfirmed || existingRank.Status == UserRankingRankStatusType.NoRecordConfirmed) {
					Debug.Log("Sealed UserChallengeWarFieldRankingResultDataEntry exists. Should not update ranking key: " + key);
					return false;
				} else {
					Debug.Log("Unsealed UserChallengeWarFieldRankingResultDataEntry exists. Should update ranking key: " + key);
					return true;
				}
			}
		}

		// SakashoGetRanking & SakashoGetRanksAroundSelfからのレスポンスを反映させる
		// 返り値：更新結果
		private IUserRankingRank ApplySakashoRankResult(string key, SakashoRankResult sakashoRankResult, IUserRankingRank existingUserRankingRank)
		{
			IUserRankingRank result = null;

			ISakashoRankingRank rankingRank = sakashoRankResult.RankingRank;
			ISakashoRanking sakashoRanking = sakashoRankResult.SakashoRanking;
			// Below, the closing time is multiplied by 1000 to match requestUnixTime's units; for
			// example CompetitionClosedAt 500 gives 500000, so a request made at 499999 or 500000
			// counts as inside the term and one at 500001 as after it. A null ranking is treated
			// as inside the term.
			SakashoErrorId? errorID = sakashoRankResult.ErrorID;

			// ランキング取得時点が有効期限内か
			if (sakashoRanking == null || requestUnixTime <= sakashoRanking.CompetitionClosedAt * 1000) {
				// 有効期限内
				if (rankingRank != null) {
					// 順位データあり
					result = new VirtualUserRankingRank {
						Key = key,
						Status = UserRankingRankStatusType.ValidConfirmed,
						Rank = rankingRank.Rank
					};
					Debug.Log("Virtual ranking rank under competition: " + result);
				} else {
					// Without a row the error decides: a null error is treated as UNKNOWN, and
					// every error but NORECORD gives InvalidConfirmed. Nothing in this branch is
					// saved, so the next run looks the ranking up again.
					switch (errorID ?? SakashoErrorId.UNKNOWN) {
						case SakashoErrorId.SAKASHO_RANKING_NORECORD:
							// 順位データなし
							result = new VirtualUserRankingRank {
								Key = key,
								Status = UserRankingRankStatusType.NoRecordConfirmed
							};
							Debug.Log("Virtual no record ranking rank under competition: " + result);
							break;
						case SakashoErrorId.SAKASHO_RANKING_LOST:
							result = new VirtualUserRankingRank {
								Key = key,
								Status = UserRankingRankStatusType.InvalidConfirmed // 無効だと確定した
							};
							Debug.Log("Virtual lost ranking rank under competition: " + result);
							break;
						case SakashoErrorId.SAKASHO_RANKING_BAN:
						case SakashoErrorId.SAKASHO_RANKING_RULEINVALID:
							result = new VirtualUserRankingRank {
								Key = key,
								Status = UserRankingRankStatusType.InvalidConfirmed // 無効だと確定した
							};
							Debug.Log("Virtual invalid ranking rank under competition: " + result);
							break;
						default:
							result = new VirtualUserRankingRank {
								Key = key,
								Status = UserRankingRankStatusType.InvalidConfirmed // 無効だと確定した
							};
							Debug.Log("Virtual invalid ranking rank under competition: " + result + " errorID: " + errorID);
							break;
					}
				}
			} else {
				// 有効期限切れ
				if (existingUserRankingRank != null) {
					// After the term a stored entry is changed in place and that same object is
					// returned, rather than a new one.
					result = existingUserRankingRank;

					if (rankingRank != null) {
						// 順位データあり
						result.Status = UserRankingRankStatusType.ValidConfirmed; // 順位が確定した
						result.Rank = rankingRank.Rank;
						Debug.Log("Updated valid ranking rank: " + result);
					} else {
						switch (errorID ?? SakashoErrorId.UNKNOWN) {
							case SakashoErrorId.SAKASHO_RANKING_NORECORD:
								// 順位データなし
								result.Status = UserRankingRankStatusType.NoRecordConfirmed;
								Debug.Log("Updated no record ranking rank: " + result);
								break;
							case SakashoErrorId.SAKASHO_RANKING_LOST:
								result.Status = UserRankingRankStatusType.InvalidConfirmed; // 無効だと確定した
								Debug.Log("Updated lost ranking rank: " + result);
								break;
							// BAN, RULEINVALID and unknown errors leave the stored status and rank
							// as they were.
							case SakashoErrorId.SAKASHO_RANKING_BAN:
							case SakashoErrorId.SAKASHO_RANKING_RULEINVALID:
								break;
							default:
								// 未知のエラー
								break;
						}
					}
				} else {
					// With no stored entry after the term, a new entry is always built and
					// inserted, whatever the reply; every error but NORECORD gives
					// InvalidConfirmed.
					var newResult = new TRankingResultDataEntry();

					if (rankingRank != null) {
						// 順位データあり
						newResult.Key = key;
						newResult.Status = UserRankingRankStatusType.ValidConfirmed; // 順位が確定した
						newResult.Rank = rankingRank.Rank;
						Debug.Log("New valid ranking rank: " + newResult);
					} else {
						switch (errorID ?? SakashoErrorId.UNKNOWN) {
							case SakashoErrorId.SAKASHO_RANKING_NORECORD:
								// 順位データなし
								newResult.Key = key;
								newResult.Status = UserRankingRankStatusType.NoRecordConfirmed;
								result = newResult;
								Debug.Log("New no record ranking rank: " + newResult);
								break;
							case SakashoErrorId.SAKASHO_RANKING_LOST:
								newResult.Key = key;
								newResult.Status = UserRankingRankStatusType.InvalidConfirmed; // 無効だと確定した
								result = newResult;
								Debug.Log("New lost ranking rank: " + newResult);
								break;
							case SakashoErrorId.SAKASHO_RANKING_BAN:
							case SakashoErrorId.SAKASHO_RANKING_RULEINVALID:
								newResult.Key = key;
								newResult.Status = UserRankingRankStatusType.InvalidConfirmed; // 無効だと確定した
								Debug.Log("Virtual invalid ranking rank: " + result);
								break;
							default:
								newResult.Key = key;
								newResult.Status = UserRankingRankStatusType.InvalidConfirmed; // 未知のエラー
								Debug.Log("Virtual invalid ranking rank: " + newResult + " errorID: " + errorID);
								break;
						}
					}

					// This assignment covers every branch above, including those that did not set
					// result themselves.
					result = newResult;
					InsertUserRankingResult(newResult);
				}
			}

			return result;
		}

		private IEnumerator ProcessRankingRoutine(uint rankingID, Action<bool, SakashoRankResult> callback)
		{
			ISakashoRankingRank sakashoRankingRank = null;
			SakashoErrorId? errorID = null;

			// Declared before construction so the swallow handler can read the request's ErrorObj
			// through the closure once the request has run.
			SakashoGetRanksAroundSelf sakashoGetRanksAroundSelf = null;
			// Asking for zero players before and after limits the reply to the player's own
			// position; the first row is used only if its PlayerID matches the logged-in player.
			sakashoGetRanksAroundSelf = new SakashoGetRanksAroundSelf(
				rankingID: rankingID,
				targetUserBefore: 0,
				targetUserAfter: 0,
				friendRankingFlag: 0,
				doWhenSuccess: (SakashoRankingRankDao sakashoRankingRankDao) => {
					if (sakashoRankingRankDao != null) {
						List<SakashoRankingRankDaoEntry> sakashoRankingRankDaoEntryList = sakashoRankingRankDao.Entries<SakashoRankingRankDaoEntry> ();
						if (sakashoRankingRankDaoEntryList.Count > 0 && sakashoRankingRankDaoEntryList [0].PlayerID == SakashoLoginSetting.PlayerId) {
							sakashoRankingRank = sakashoRankingRankDaoEntryList [0];
						}
					}
				},
				doWhenSwallow: () => {
					var nativeException = sakashoGetRanksAroundSelf.ErrorObj;
					if (nativeException != null) {
						// errorID stays null when no error object is set, and is later reported as
						// UNKNOWN.
						errorID = nativeException.ErrorId;
					}
				});

			ITransactionRequest request = TransactionManager.EnqueueAndExec (sakashoGetRanksAroundSelf);
			while (request.IsDone == false) {
				yield return null;
			}

			// Success needs either a completed request with a matched row, or a known no-record,
			// lost, ban or rule-invalid error. Any other outcome reports
			// failure with an error ID, defaulting to UNKNOWN when none was captured.
			if ((request.IsSuccess && sakashoRankingRank != null)
				|| errorID == SakashoErrorId.SAKASHO_RANKING_NORECORD
				|| errorID == SakashoErrorId.SAKASHO_RANKING_LOST
				|| errorID == SakashoErrorId.SAKASHO_RANKING_BAN
				|| errorID == SakashoErrorId.SAKASHO_RANKING_RULEINVALID) {
				callback(true, new SakashoRankResult {
						RankingID = rankingID, 
						RankingRank = sakashoRankingRank, 
						ErrorID = errorID
					});
			} else {
				if (!errorID.HasValue) {
					errorID = SakashoErrorId.UNKNOWN;
				}
				callback(false, new SakashoRankResult {
						RankingID = rankingID, 
						RankingRank = null, 
						ErrorID = errorID
					});
			}
		}

		private IEnumerator GetRankingsRoutine(Action<List<ISakashoRanking>> callback)
		{
			var sakashoRankings = new List<ISakashoRanking> ();

			SakashoGetRankings sakashoGetRankings = null;
			sakashoGetRankings = new SakashoGetRankings(
				doWhenSuccess: delegate(SakashoRankingDao sakashoRankingDao) {
					if (sakashoRankingDao != null) {
						sakashoRankingDao.Entries<SakashoRankingDaoEntry>().ForEach(delegate(SakashoRankingDaoEntry entry) {
							sakashoRankings.Add(entry);
						});
					}
				},
				doWhenSwallow: delegate {
					throw new Exception("SakashoGetRankings should not be swallowed.");
				});

			ITransactionRequest request = TransactionManager.EnqueueAndExec (sakashoGetRankings);
			// The loop waits on IsDone. Because a swallowed error throws, the rankings reach the
			// callback only after a successful download; a download given up hands back null.
			while (request.IsDone == false) {
				yield return null;
			}

			callback(request.IsSuccess ? sakashoRankings : null);
		}

		private IEnumerator ProcessRoutine(ISakashoRankingMapper rankingMapper, Action<IUserRankingRank> requestCallback)
		{
			string key = rankingMapper.RankingKey;
			long? openedAt = rankingMapper.OpenedAt;

			// 現在の順位を探す
			this.targetRankingRank = null;
			// The stored entry is both the starting result and the fallback returned when no
			// lookup can be done.
			UserRankingResultDataEntryBase existingUserRankingResultBase = FindUserRankingResult(key);
			IUserRankingRank existingUserRankingRank = existingUserRankingResultBase;

			this.targetRankingRank = existingUserRankingRank;

			bool shouldUpdateResult = ShouldUpdateResult(key, existingUserRankingRank);
			if (shouldUpdateResult == false) {
				Debug.Log("Callback sealed ranking");
				requestCallback(this.targetRankingRank);
			} else {
				ISakashoRanking targetSakashoRanking = null;
				IUserRankingRank outOfTermSakashoUserRankingRank = null;

				// Taken once, before any download, so both term checks compare against when the
				// request was made, not when replies arrive.
				this.requestUnixTime = DateUtil.UnixTime();

				bool downloadingSakashoRankings = true;

				StartCoroutine(GetRankingsRoutine (delegate (List<ISakashoRanking> resultSakashoRankings) {
					// Cleared before anything else, including when the download failed and null is
					// passed, so the wait loop below always ends once the callback runs.
					downloadingSakashoRankings = false;
					// A failed download leaves both locals null, so the stored result is returned
					// unchanged below.
					if (resultSakashoRankings == null) {
						return;
					}

					// 対象のランキングを抽出する
					resultSakashoRankings.ForEach(delegate(ISakashoRanking resultSakashoRanking) {
						// The server opening time is scaled by 1000 to the mapper's units; for
						// example server OpenedAt 300 matches a mapper OpenedAt of 300000. If
						// several match, the last in the list wins; a null mapper OpenedAt matches
						// none.
						long resultRankingOpenedAt = resultSakashoRanking.OpenedAt * 1000;
						if (openedAt.HasValue && openedAt.Value == resultRankingOpenedAt) {
							Debug.Log(string.Format("[Ranking] OpenedAt:{0} Key:{1} ID:{2}", resultRankingOpenedAt, key, resultSakashoRanking.ID));
							targetSakashoRanking = resultSakashoRanking;
						} else {
							Debug.Log("Ignore ranking: " + resultSakashoRanking);
						}
					});

					// No matching ranking: if the ranking opened before the request time, the
					// result becomes InvalidConfirmed, inserting a new entry when none was stored;
					// if it has not opened yet or OpenedAt is null, nothing changes.
					if (targetSakashoRanking == null) {
						// 期間外なら順位無効にする
						if (openedAt.HasValue && openedAt.Value < this.requestUnixTime) {
							if (this.targetRankingRank == null) {
								var newResult = new TRankingResultDataEntry {
									Key = key,
									Status = UserRankingRankStatusType.InvalidConfirmed, // 無効だと確定した
									Rank = 0
								};

								InsertUserRankingResult(newResult);
								outOfTermSakashoUserRankingRank = newResult;
								Debug.Log("New out of term ranking rank: " + outOfTermSakashoUserRankingRank);
							} else {
								outOfTermSakashoUserRankingRank = this.targetRankingRank;
								if (outOfTermSakashoUserRankingRank.Status != UserRankingRankStatusType.InvalidConfirmed) {
									outOfTermSakashoUserRankingRank.Status = UserRankingRankStatusType.InvalidConfirmed;
								}
								Debug.Log("Updated out of term ranking rank: " + outOfTermSakashoUserRankingRank);
							}
						} else {
							Debug.Log("Ranking rank before term:" + key + " OpenedAt:" + (openedAt.HasValue?openedAt.Value.ToString():string.Empty));
						}
					}
				}));

				while(downloadingSakashoRankings) {
					yield return null;
				}

				if (outOfTermSakashoUserRankingRank != null) {
					// 順位表では該当する順位データがダウンロードできなかった時の処理
					Debug.Log("Callback out of term ranking");
					requestCallback(outOfTermSakashoUserRankingRank);
				} else if (targetSakashoRanking == null) {
					// Reached when the download failed or the ranking has not opened yet; the
					// stored result, possibly null, is returned.
					requestCallback(this.targetRankingRank);
				} else {
					// 対象期間内
					StartCoroutine(ProcessRankingRoutine (targetSakashoRanking.ID, delegate(bool isResultSucceeded, SakashoRankResult resultSakashoRankResult) {
						// The ID check ties the reply to the ranking asked about; on failure the
						// stored result is returned unchanged. On success the ranking is attached
						// so ApplySakashoRankResult can check its closing time.
						if (isResultSucceeded && targetSakashoRanking.ID == resultSakashoRankResult.RankingID) {
							resultSakashoRankResult.SakashoRanking = targetSakashoRanking;
							IUserRankingRank resultUserRankingRank = ApplySakashoRankResult (key, resultSakashoRankResult, this.targetRankingRank);
							requestCallback (resultUserRankingRank);
						} else {
							requestCallback (this.targetRankingRank);
						}
					}));
				}
			}
		}
	}
}
