/*
 * Works out the player's ranking standing for a set of events and reports it through a callback in
 * several partial deliveries, each with a flag that is true when more results are expected.
 * Process maps each event to a ranking key through its schedule. ProcessKeysRoutine then sorts the
 * keys against master data and stored records in SeparateKeys, and answers at once the keys that
 * need no server call. It also fetches the ranking list to find keys that are out of term. The
 * remaining rankings are requested in batches of parallelRankingCount, and ApplySakashoRankResult
 * turns each answer into a virtual, updated or newly inserted rank record. The per-run fields are
 * rebuilt by Process and read by these coroutines across their yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Ranking;
using Landetix.TransactionObject;

namespace Landetix.Events
{
	/// <summary>
	/// Holds per-run state in fields that Process resets and the coroutines read after yielding.
	/// The two DAOs are looked up lazily.
	/// </summary>
	public class UserEventRankingResultRetriever : GameBehaviour, IUserEventRankingResultRetriever
	{
		/// <summary>
		/// Ranking keys of selected events that have already closed. SeparateKeys uses it to decide
		/// whether a stored non-LOST record is final.
		/// </summary>
		private HashSet<string> closedEventRankingKeySet;
		/// <summary>
		/// Primary ranking mappers keyed by their openedAt value. Fetched rankings are matched back
		/// to keys through this map after their OpenedAt is multiplied by 1000.
		/// </summary>
		private Dictionary<long, ISakashoRankingMapper> rankingMapperByOpenedAt;

		/// <summary>
		/// Keys that need a server answer, filled by SeparateKeys.
		/// </summary>
		private List<string> keysToUpdate;
		/// <summary>
		/// Keys absent from RankingMaster. They are answered as virtual LOST without any request.
		/// </summary>
		private Dictionary<string, IUserRankingRank> nonExistentUserRankingRankMap;
		/// <summary>
		/// Stored records of closed events whose status is not LOST. They are returned as they
		/// stand.
		/// </summary>
		private Dictionary<string, IUserRankingRank> sealedUserRankingRankMap;
		/// <summary>
		/// Stored records that a server answer may change in place, keyed by ranking key.
		/// </summary>
		private Dictionary<string, UserRankingResultDataEntry> unsealedUserRankingRankMap;

		/// <summary>
		/// Taken just before the ranking list fetch. It is compared directly with mapper openedAt
		/// and with CompetitionClosedAt multiplied by 1000, so it shares their scale.
		/// </summary>
		private long requestUnixTime = 0;
		/// <summary>
		/// Batch size for the per-ranking requests. A value of 0 or less acts as 1, because Count
		/// &gt;= parallelRankingCount holds after every add.
		/// </summary>
		private int parallelRankingCount = 3;

		private RankingMaster _rankingMasterDao = null;
		/// <summary>
		/// Resolved from HeapManager on first use and cached. A null result is looked up again on
		/// the next access.
		/// </summary>
		private RankingMaster rankingMasterDao {
			get {
				if (_rankingMasterDao == null) {
					_rankingMasterDao = (RankingMaster)HeapManager.Get(typeof(RankingMaster).ToString());
				}
				return _rankingMasterDao;
			}
		}
		private UserRankingResultData _userRankingResultDataDao = null;
		/// <summary>
		/// Same lazy lookup as rankingMasterDao. New rank entries are inserted into this DAO.
		/// </summary>
		private UserRankingResultData userRankingResultDataDao {
			get {
				if (_userRankingResultDataDao == null) {
					_userRankingResultDataDao = (UserRankingResultData)HeapManager.Get(typeof(UserRankingResultData).ToString());
				}
				return _userRankingResultDataDao;
			}
		}
		
		//------------------------------------------------------------------------------
		public void Initialize(int parallelRankingCount)
		{
			// Only changes batching in ProcessRankingsRoutine, so it affects requests started
			// after the call.
			this.parallelRankingCount = parallelRankingCount;
		}

		//------------------------------------------------------------------------------
		public void Process(List<int> eventIDs, bool closedEventOnly, Action<Dictionary<int, IUserRankingRank>, bool> requestCallback)
		{
			//RankingMapperの準備
			closedEventRankingKeySet = new HashSet<string>();
			// Rebuilt at the start of every run, because the coroutines started below read these
			// fields later.
			rankingMapperByOpenedAt = new Dictionary<long, ISakashoRankingMapper>();

			requestUnixTime = 0;

			EventScheduleBuilder eventScheduleBuilder = new EventScheduleBuilder();
			Dictionary<int, string> rankingKeyByEventID = new Dictionary<int, string>();
			Dictionary<string, int> eventIDByRankingKey = new Dictionary<string, int>();
			List<int> filteredEventIDs = new List<int>();
			long currentUnixTime = DateUtil.UnixTime();
			// For each event ID, this builds the schedule, drops events that are still open when
			// closedEventOnly is set, and records the first primary mapper that has an openedAt.
			eventIDs.ForEach ((eventID) => {
				EventSchedule eventSchedule = eventScheduleBuilder.BuildByEventID((uint)eventID, false);
				bool isEventClosed = eventSchedule.IsAfterClosed(currentUnixTime);
				bool isEventSelected = true;
				if (closedEventOnly) {
					//終了のみ
					if (!isEventClosed) {
						isEventSelected = false;
					}
				}
				if (!isEventSelected) {
					return;
				}
				filteredEventIDs.Add(eventID);
				//ランキングID抽出
				eventSchedule.Schemes.ForEach ((scheme) => {
					//スケジュールパターンからは主スケジュールのみ採用
					ISakashoRankingMapper rankingMapper = scheme.PrimarySakashoRankingMapper;
					if (rankingMapper != null) {
						// Only the first usable mapper per event is kept. A mapper without
						// openedAt does not count, so a later scheme can still supply one.
						if (!rankingKeyByEventID.ContainsKey(eventID)) {
							long? openedAt = rankingMapper.OpenedAt;
							if (openedAt != null) {
								// Dictionary.Add throws on a repeated key, so two selected mappers
								// must not share an openedAt value.
								rankingMapperByOpenedAt.Add((long)openedAt, rankingMapper);

								string rankingKey = rankingMapper.RankingKey;
								if (isEventClosed) {
									//終了済の競技をリストに追加
									closedEventRankingKeySet.Add(rankingKey);
								}
								rankingKeyByEventID.Add(eventID, rankingKey);
								// Likewise, each ranking key must belong to one event. This
								// one-to-one map lets per-key results be turned back into event
								// IDs.
								eventIDByRankingKey.Add(rankingKey, eventID);

								Debug.Log(string.Format("RankingMapper eventID:{0} rankingKey:{1} openedAt:{2}", eventID, rankingKey, (long)openedAt));
							} else {
								Debug.Log(string.Format("RankingMapper without openedAt. eventID:{0}", eventID));
							}
						}
					}
				});
			});

			//---------------------
			//ランキングのリクエスト対象としてランキングキーのリストを上記フィルタリング済みのイベントIDsから収集する
			List<string> keys = new List<string>();

			// Selected events that produced no ranking key get a virtual LOST rank with a null
			// key, reported before any request.
			Dictionary<int, IUserRankingRank> invalidRankByEventID = new Dictionary<int, IUserRankingRank>();
			filteredEventIDs.ForEach ((eventID) => {
				if (rankingKeyByEventID.ContainsKey(eventID)) {
					keys.Add(rankingKeyByEventID[eventID]);
				} else {
					IUserRankingRank virtualUserRankingRank = new VirtualUserRankingRank {
						Key = null,
						Status = UserRankingRankStatusType.LOST
					};
					invalidRankByEventID.Add(eventID, virtualUserRankingRank);
					Debug.Log("Virtual no ranking event ranking rank: " + virtualUserRankingRank);
				}
			});

			//本メソッドの引数に含まれていてもランキング対象外のイベントはInvalidランクを返す
			if (invalidRankByEventID.Count > 0) {
				Debug.Log("Callback no ranking event");
				// hasNext is true when some keys still go to the server. For example, two selected
				// events where only one has a key give one LOST entry with true.
				requestCallback(invalidRankByEventID, keys.Count > 0);
			}

			// With nothing to request, an empty false callback is sent only if no invalid ranks
			// were reported above.
			if (keys.Count == 0) {
				if (invalidRankByEventID.Count == 0) {
					requestCallback(new Dictionary<int, IUserRankingRank>(), false);
				}
				return;
			}
			// Each partial result keyed by ranking key is translated to event IDs through
			// eventIDByRankingKey and forwarded with its flag unchanged.
			StartCoroutine(ProcessKeysRoutine(keys, (rankByKey, hasNext) => {
				//(key, rankable) → (eventID, rankable) 
				Dictionary<int, IUserRankingRank> rankByEventID = new Dictionary<int, IUserRankingRank>();
				foreach (KeyValuePair<string, IUserRankingRank> rankingRankPair in rankByKey) {
					string key = rankingRankPair.Key;
					int eventID = eventIDByRankingKey[key];
					if (!rankByEventID.ContainsKey(eventID)) {
						rankByEventID.Add(eventID, rankByKey[key]);
					}
				}
				requestCallback(rankByEventID, hasNext);
			}));
		}

		//------------------------------------------------------------------------------
		private IEnumerator ProcessKeysRoutine(List<string> keys, Action<Dictionary<string, IUserRankingRank>, bool> requestCallback)
		{
			// Cleared first, and SeparateKeys rebuilds all four.
			keysToUpdate = null;
			nonExistentUserRankingRankMap = null;
			sealedUserRankingRankMap = null;
			unsealedUserRankingRankMap = null;

			if (keys.Count == 0) {
				if (requestCallback != null) {
					requestCallback(new Dictionary<string, IUserRankingRank>(), false);
				}
				yield break;
			}

			//事前準備
			SeparateKeys(keys);
			//存在しないキーは結果を返す
			if (nonExistentUserRankingRankMap.Count > 0) {
				Debug.Log("Callback non existent ranking");
				// The flag is true while sealed keys or server keys are still to be reported.
				requestCallback(nonExistentUserRankingRankMap, keysToUpdate.Count > 0 || sealedUserRankingRankMap.Count > 0);
			}
			//シール済キーは結果を返す
			if (sealedUserRankingRankMap.Count > 0) {
				Debug.Log("Callback sealed ranking");
				// The flag is true only when keys still need the server.
				requestCallback(sealedUserRankingRankMap, keysToUpdate.Count > 0);
			}

			// No key needs the server. If nothing was reported above, one empty false callback
			// closes the run.
			if (keysToUpdate.Count == 0) {
				if (nonExistentUserRankingRankMap.Count == 0 && sealedUserRankingRankMap.Count == 0) {
					requestCallback(new Dictionary<string, IUserRankingRank>(), false);
				}
				yield break;
			}

			HashSet<string> keySetToUpdate = new HashSet<string>(keysToUpdate);

			// The first map holds fetched rankings for keys being updated. The second holds LOST
			// results for keys whose ranking is missing from the fetched list.
			Dictionary<string, ISakashoRanking> sakashoRankingByKey = new Dictionary<string, ISakashoRanking>();
			Dictionary<string, IUserRankingRank> outOfTermRankByKey = new Dictionary<string, IUserRankingRank>();

			// Set before the fetch so that every time check in this run uses one reference point.
			requestUnixTime = DateUtil.UnixTime();
			// Cleared by the fetch callback, and the loop below polls it once per frame.
			bool waitingGetRankings = true;

			StartCoroutine(GetRankingsRoutine((resultSakashoRankings) => {
				waitingGetRankings = false;
				// A failed fetch leaves both maps empty, so the run ends below with one empty
				// false callback.
				if (resultSakashoRankings == null) {
					return;
				}

				resultSakashoRankings.ForEach(sakashoRanking => {
					// Server OpenedAt is multiplied by 1000 to match the mapper scale. For
					// example, 5 becomes 5000 and finds the mapper stored under 5000.
					long openedAt = sakashoRanking.OpenedAt * 1000;
					if (rankingMapperByOpenedAt.ContainsKey(openedAt)) {
						string key = rankingMapperByOpenedAt[openedAt].RankingKey;
						// Only keys chosen for update are kept. A ranking that matches another key
						// is logged and ignored.
						if (keySetToUpdate.Contains(key)) {
							Debug.Log(string.Format("[Ranking] OpendAt:{0} Key:{1} ID:{2}", openedAt, key, sakashoRanking.ID));
							sakashoRankingByKey.Add(key, sakashoRanking);
						} else {
							Debug.Log("Ignore sealed ranking: " + sakashoRanking);
						}
					} else {
						Debug.Log("Ignore ranking: " + sakashoRanking);
					}
				});

				//RankingMapper(By RankingKey)の作成
				Dictionary<string, ISakashoRankingMapper> rankingMapperByKey = new Dictionary<string, ISakashoRankingMapper>();
				// Reindexes the mappers by ranking key, keeping the first per key, so that
				// openedAt can be looked up for keys missing from the fetch.
				foreach (KeyValuePair<long, ISakashoRankingMapper> rankinMapperPair in rankingMapperByOpenedAt) {
					ISakashoRankingMapper rankingMapper = rankinMapperPair.Value;
					string key = rankingMapper.RankingKey;
					if (!rankingMapperByKey.ContainsKey(key)) {
						rankingMapperByKey.Add(key, rankingMapper);
					}
				}

				// Handles keys with no fetched ranking. A key that has no mapper either gets no
				// result here.
				keysToUpdate.ForEach(key => {
					if (!sakashoRankingByKey.ContainsKey(key)) {//対象キーに対応するランキングが圏外(指定のOpenedAtパターンがヒットしない)
						if (rankingMapperByKey.ContainsKey(key)) {//キーに対応するマスターデータが存在する
							ISakashoRankingMapper rankingMapper = rankingMapperByKey[key];
							long? openedAt = rankingMapper.OpenedAt;
							// The ranking opened before the request but is absent from the list,
							// so the key is out of term. For example, openedAt 8000 with
							// requestUnixTime 9000 becomes LOST.
							if (openedAt != null && (long)openedAt < requestUnixTime) {
								if (unsealedUserRankingRankMap.ContainsKey(key)) {
									//キーに対応する本来のランクレコードがある
									unsealedUserRankingRankMap[key].Status = UserRankingRankStatusType.LOST;
									outOfTermRankByKey.Add(key, unsealedUserRankingRankMap[key]);
									Debug.Log("Updated out of term ranking rank: " + unsealedUserRankingRankMap[key]);
								} else {
									// A record with Rank 0 is created and inserted, unless the key
									// was already answered as sealed.
									if (!sealedUserRankingRankMap.ContainsKey(key)) {
										//対応する本来のランクレコードは無い
										UserRankingResultDataEntry newUserRankingRank = new UserRankingResultDataEntry {
											Key = key,
											Status = UserRankingRankStatusType.LOST,
											Rank = 0
										};
										userRankingResultDataDao.InsertEntry(newUserRankingRank);

										outOfTermRankByKey.Add(key, newUserRankingRank);
										Debug.Log("New out of term ranking rank: " + newUserRankingRank);
									}
								}
							} else {
								//OpenedAtが未設定か、まだ開始していないパターンにヒット
								IUserRankingRank virtualUserRankingRank = new VirtualUserRankingRank {
									Key = key,
									Status = UserRankingRankStatusType.LOST
								};
								// Reached when openedAt is at or after the request time. The key
								// is reported as LOST but nothing is stored.
								outOfTermRankByKey.Add(key, virtualUserRankingRank);
								Debug.Log("Virtual out of term ranking rank: " + virtualUserRankingRank);
							}
						}
					}
				});
			}));

			while (waitingGetRankings) {
				yield return null;
			}

			//圏外情報を配布
			if (outOfTermRankByKey.Count > 0) {
				Debug.Log("Callback out of term ranking");
				requestCallback(outOfTermRankByKey, sakashoRankingByKey.Count > 0);
			}
			//圏外のみの場合はすぐに戻る
			if (sakashoRankingByKey.Count == 0) {
				// Only out-of-term keys were found, or none at all, so the run closes with an
				// empty false callback.
				requestCallback(new Dictionary<string, IUserRankingRank>(), false);
				yield break;
			}
			// Fetched rankings go on to per-ranking rank requests.
			StartCoroutine(ProcessUnsealedRankingsRoutine(sakashoRankingByKey, requestCallback));
		}

		private IEnumerator ProcessUnsealedRankingsRoutine(Dictionary<string, ISakashoRanking> sakashoRankingByKey, Action<Dictionary<string, IUserRankingRank>, bool> requestCallback)
		{
			List<uint> rankingIDs = new List<uint>();
			Dictionary<uint, string> keyByRankingID = new Dictionary<uint, string>();
			foreach (KeyValuePair<string, ISakashoRanking> keyAndRankingIDPair in sakashoRankingByKey) {
				ISakashoRanking sakashoRanking = keyAndRankingIDPair.Value;
				uint rankingID = sakashoRanking.ID;
				rankingIDs.Add(rankingID);
				// The first key per ranking ID wins, while the ID list itself is not deduplicated.
				if (!keyByRankingID.ContainsKey(rankingID)) {
					keyByRankingID.Add(rankingID, keyAndRankingIDPair.Key);
				}
			}

			// Shared across batches, so each callback carries every result so far rather than just
			// the latest batch. Process converts the whole map each time.
			Dictionary<string, IUserRankingRank> rankByKey = new Dictionary<string, IUserRankingRank>();

			StartCoroutine(ProcessRankingsRoutine(rankingIDs, (sakashoRankResultByRankingID, hasNext) => {
				foreach (KeyValuePair<uint, SakashoRankResult> sakashoRankResultPair in sakashoRankResultByRankingID) {
					string key = keyByRankingID[sakashoRankResultPair.Key];
					ISakashoRanking sakashoRanking = sakashoRankingByKey[key];
					SakashoRankResult sakashoRankResult = sakashoRankResultPair.Value;
					// Attaches the fetched ranking so that ApplySakashoRankResult can compare its
					// CompetitionClosedAt.
					sakashoRankResult.SakashoRanking = sakashoRanking;
					// The stored record that may be updated, or null when the key had none.
					UserRankingResultDataEntry exitingUserRankingRank = unsealedUserRankingRankMap.ContainsKey(key) ? unsealedUserRankingRankMap[key] : null;
					IUserRankingRank appliedRankResult = ApplySakashoRankResult(key, sakashoRankResult, exitingUserRankingRank);
					// A key already answered in an earlier batch keeps its first result.
					if (!rankByKey.ContainsKey(key) && appliedRankResult != null) {
						rankByKey.Add(key, appliedRankResult);
					}
				}
				requestCallback(rankByKey, hasNext);
			}));
			// Ends at once, while the started coroutine keeps running and reports through
			// requestCallback.
			yield break;
		}

		//------------------------------------------------------------------------------
		private void SeparateKeys(List<string> keys)
		{
			// Each key goes to exactly one of nonExistent, sealed or keysToUpdate. Keys to update
			// that already have a stored record are also placed in unsealed.
			keysToUpdate = new List<string>();
			nonExistentUserRankingRankMap = new Dictionary<string, IUserRankingRank>();
			sealedUserRankingRankMap = new Dictionary<string, IUserRankingRank>();
			unsealedUserRankingRankMap = new Dictionary<string, UserRankingResultDataEntry>();

			//キー重複登録を避けてマップを作る
			Dictionary<string, UserRankingResultDataEntry> userRankingRankMap =new Dictionary<string, UserRankingResultDataEntry>();
			//ランキングレコードを取り出す
			userRankingResultDataDao.Entries<UserRankingResultDataEntry>().ForEach(userRankingResultDataEntry => {
				//キー重複を避ける
				if (!userRankingRankMap.ContainsKey(userRankingResultDataEntry.Key)) {
					// The first stored entry per key wins when the DAO holds duplicates.
					userRankingRankMap.Add(userRankingResultDataEntry.Key, userRankingResultDataEntry);
				}
			});

			//リクエストするキーの分別
			keys.ForEach(key => {
				//存在しないランキングはマスターで判断する
				if (rankingMasterDao.FindByKey(key) == null) {
					Debug.Log("non existent ranking: " + key);
					nonExistentUserRankingRankMap.Add(key, new VirtualUserRankingRank {
						Key = key,
						Status = UserRankingRankStatusType.LOST
					});
				} else {
					//マスタが存在するキーを確認
					if (userRankingRankMap.ContainsKey(key)) {
						//キーに対応する本来のランクレコードがある
						UserRankingResultDataEntry userRankingRank = userRankingRankMap[key];
						// Relies on closedEventRankingKeySet, so Process must fill it first. A
						// closed event's non-LOST record is final, while a LOST one is asked for
						// again.
						if (closedEventRankingKeySet.Contains(key)) {//終了済の競技だったら酌量の余地があるかもしれない
							if (userRankingRank.Status == UserRankingRankStatusType.LOST) {
								//未達成(圏外相当)のランキングの要更新キーを抽出
								Debug.Log("unsealed ranking having user ranking (lost rank): " + key);
								unsealedUserRankingRankMap.Add(key, userRankingRank);
								keysToUpdate.Add(key);
							} else {
								Debug.Log("sealed ranking having user ranking: " + key);
								sealedUserRankingRankMap.Add(key, userRankingRank);
							}
						} else {
							//終了予定の競技だったら抽選できるので要更新キーを抽出
							Debug.Log("unsealed ranking having user ranking: " + key);
							unsealedUserRankingRankMap.Add(key, userRankingRank);
							keysToUpdate.Add(key);
						}
					} else {
						//レコードが無いから要更新キーを抽出
						Debug.Log("unsealed ranking not having user ranking: " + key);
						// With no stored record, the server answer decides, and
						// ApplySakashoRankResult may insert one.
						keysToUpdate.Add(key);
					}
				}
			});
		}

		/// <summary>
		/// Chooses the rank for one key in one of three cases: the competition is still open (or no
		/// ranking is attached), a stored record exists to update, or there is no record. Only the
		/// third case inserts into the DAO, and only for RANKED, VALID or LOST answers.
		/// </summary>
		private IUserRankingRank ApplySakashoRankResult(string key, SakashoRankResult sakashoRankResult, UserRankingResultDataEntry existingUserRankingRank)
		{
			//扱うユーザーランキング
			IUserRankingRank resultUserRankingRank = null;
			ISakashoRankingRank sakashoRankingRank = sakashoRankResult.RankingRank;
			ISakashoRanking sakashoRanking = sakashoRankResult.SakashoRanking;
			SakashoErrorId errorID = sakashoRankResult.ErrorID;
			//取得したランキングの挑戦受付終了時間かつ取得した時間前
			if (sakashoRanking == null || requestUnixTime <= sakashoRanking.CompetitionClosedAt * 1000) {
				// A rank entry means the player appears in the ranking. While the competition is
				// open this yields VALID, not RANKED.
				if (sakashoRankingRank != null) {//一番楽観的状態
					resultUserRankingRank = new VirtualUserRankingRank {
						Key = key,
						Status = UserRankingRankStatusType.VALID
					};
					Debug.Log("Virtual valid ranking rank under competition: " + resultUserRankingRank);
				} else {//成績不振者の疑いが推測できる
					// Only NO_SCORE_IN_RANKING stays VALID, and every other code maps to LOST.
					switch (errorID) {
					case SakashoErrorId.NO_SCORE_IN_RANKING://No data from server
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.VALID
						};
						Debug.Log("Virtual no record ranking rank under competition: " + resultUserRankingRank);
						break;
					case SakashoErrorId.NO_TARGET_IN_RANKING:
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						Debug.Log("Virtual lost ranking rank under competition: " + resultUserRankingRank);
						break;
					case SakashoErrorId.NO_RANKING:
					case SakashoErrorId.NO_SCORING_INTERVAL:
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						Debug.Log("Virtual invalid ranking rank under competition: " + resultUserRankingRank);
						break;
					default:
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						Debug.Log("Virtual invalid ranking rank under competition: " + resultUserRankingRank + " errorID: " + errorID);
						break;
					}
				}
			} else if (existingUserRankingRank != null) {//リクエスト対象キーに対応するレコードが存在した
				// The stored record is updated in place and returned. NO_RANKING,
				// NO_SCORING_INTERVAL and other codes leave its status as it was.
				resultUserRankingRank = existingUserRankingRank;
				if (sakashoRankingRank != null) {//(キーに対応する本来のランクレコードがある)
					existingUserRankingRank.Status = UserRankingRankStatusType.RANKED;
					// Takes the rank number from the server entry.
					existingUserRankingRank.Rank = sakashoRankingRank.Rank;
					Debug.Log("Updated valid ranking rank: " + existingUserRankingRank);
				} else {//リクエストの順位がない
					switch (errorID) {
					case SakashoErrorId.NO_SCORE_IN_RANKING://No data from server
						existingUserRankingRank.Status = UserRankingRankStatusType.VALID;
						Debug.Log("Updated no record ranking rank: " + existingUserRankingRank);
						break;
					case SakashoErrorId.NO_TARGET_IN_RANKING:
						existingUserRankingRank.Status = UserRankingRankStatusType.LOST;
						Debug.Log("Updated lost ranking rank: " + existingUserRankingRank);
						break;
					case SakashoErrorId.NO_RANKING:
					case SakashoErrorId.NO_SCORING_INTERVAL:
						break;
					default:
						break;
					}
				}
			} else {//キーに対応するレコードがない
				UserRankingResultDataEntry newUserRankingRank = null;
				// A rank entry yields a new RANKED record carrying the server rank.
				if (sakashoRankingRank != null) {//一番最初の状態
					newUserRankingRank = new UserRankingResultDataEntry {
						Key = key,
						Status = UserRankingRankStatusType.RANKED,
						Rank = sakashoRankingRank.Rank
					};
					resultUserRankingRank = newUserRankingRank;
					Debug.Log("New valid ranking rank: " + newUserRankingRank);
				} else {
					switch (errorID) {
					case SakashoErrorId.NO_SCORE_IN_RANKING://No data from server
						newUserRankingRank = new UserRankingResultDataEntry {
							Key = key,
							Status = UserRankingRankStatusType.VALID,
						};
						resultUserRankingRank = newUserRankingRank;
						Debug.Log("New no record ranking rank: " + newUserRankingRank);
						break;
					case SakashoErrorId.NO_TARGET_IN_RANKING:
						newUserRankingRank = new UserRankingResultDataEntry {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						resultUserRankingRank = newUserRankingRank;
						Debug.Log("New lost ranking rank: " + newUserRankingRank);
						break;
					case SakashoErrorId.NO_RANKING:
					case SakashoErrorId.NO_SCORING_INTERVAL:
						// These codes get a virtual LOST, so newUserRankingRank stays null and
						// nothing is inserted.
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						Debug.Log("Virtual invalid ranking rank: " + resultUserRankingRank);
						break;
					default:
						resultUserRankingRank = new VirtualUserRankingRank {
							Key = key,
							Status = UserRankingRankStatusType.LOST
						};
						Debug.Log("Virtual invalid ranking rank: " + resultUserRankingRank + " errorID: " + errorID);
						break;
					}
				}

				// Stores only the RANKED, VALID or LOST entries built above.
				if (newUserRankingRank != null) {
					userRankingResultDataDao.InsertEntry(newUserRankingRank);
				}
			}

			return resultUserRankingRank;
		}

		//------------------------------------------------------------------------------
		private IEnumerator ProcessRankingsRoutine(List<uint> rankingIDs, Action<Dictionary<uint, SakashoRankResult>, bool> requestCallback)
		{
			// With no IDs, sends one empty false callback.
			if (rankingIDs.Count == 0) {
				if (requestCallback != null) {
					requestCallback(new Dictionary<uint, SakashoRankResult>(), false);
				}
				yield break;
			}

			// Example with batch size 3 and 7 IDs: groups end at index 2 and 5 with hasNext true,
			// and the leftover ID 6 goes out with false. With 6 IDs, the group at index 5 already
			// carries false.
			int lastIndex = rankingIDs.Count - 1;
			List<uint> rankingIDsPerRequest = new List<uint>();
			
			for (int index = 0; index <= lastIndex; index++) {
				rankingIDsPerRequest.Add(rankingIDs[index]);
				if (rankingIDsPerRequest.Count >= parallelRankingCount) {
					// yield return waits for the group to finish, so groups run one after another
					// while the rankings inside a group run together.
					yield return StartCoroutine(ProcessRankingGroupRoutine(rankingIDsPerRequest, index < lastIndex, requestCallback));
					// A fresh list is needed because the running group coroutine still holds the
					// old one.
					rankingIDsPerRequest = new List<uint>();
				}
			}
			// The leftover partial group is always the last, so hasNext is false.
			if (rankingIDsPerRequest.Count > 0) {
				yield return StartCoroutine(ProcessRankingGroupRoutine(rankingIDsPerRequest, false, requestCallback));
			}
		}

		//------------------------------------------------------------------------------
		private IEnumerator ProcessRankingGroupRoutine(List<uint> rankingIDs, bool hasNext, Action<Dictionary<uint, SakashoRankResult>, bool> callback)
		{
			// Counts outstanding requests in this group, and the loop below waits until it returns
			// to zero.
			int waitCount = 0;
			Dictionary<uint, SakashoRankResult> resultByRakingID = new Dictionary<uint, SakashoRankResult>();

			foreach (uint rankingID in rankingIDs) {
				waitCount++;
				// ProcessRankingRoutine calls back on every path, so each increment is matched by
				// one decrement.
				StartCoroutine(ProcessRankingRoutine(rankingID, (isResultSucceeded, resultSakashoRankResult) => {
					// A repeated ID within a group keeps its first result.
					if (!resultByRakingID.ContainsKey(resultSakashoRankResult.RankingID)) {
						resultByRakingID.Add(resultSakashoRankResult.RankingID, resultSakashoRankResult);
					}
					waitCount--;
				}));
			}
			while (waitCount > 0) {
				yield return null;
			}
			callback(resultByRakingID, hasNext);
		}

		/// <summary>
		/// Carries one ranking's answer: the player's rank entry or null, the error code, and later
		/// the fetched ranking attached in ProcessUnsealedRankingsRoutine.
		/// </summary>
		private class SakashoRankResult
		{
			public uint RankingID { get; set; }
			public ISakashoRankingRank RankingRank { get; set; }
			public SakashoErrorId ErrorID { get; set; }
			public ISakashoRanking SakashoRanking { get; set; }
		}

		private IEnumerator ProcessRankingRoutine(uint rankingID, Action<bool, SakashoRankResult> callback)
		{
			SakashoRankingRankDaoEntry sakashoRankingRank = null;
			// 0 stands for no error. The error callback replaces it with ErrorId when an error
			// object exists.
			SakashoErrorId errorID = 0;

			SakashoGetRanksAroundSelf sakashoGetRanksAroundSelf = null;
			// The success callback accepts only a first entry that belongs to the logged-in
			// player, so any other first entry leaves no rank.
			sakashoGetRanksAroundSelf = new SakashoGetRanksAroundSelf(rankingID, 0, 0, 0, (sakashoRankingRankDao) => {
				if (sakashoRankingRankDao != null) {
					List<SakashoRankingRankDaoEntry> sakashoRankingRanks = sakashoRankingRankDao.Entries<SakashoRankingRankDaoEntry>();
					if (sakashoRankingRanks.Count > 0) {
						if (sakashoRankingRanks[0].PlayerID == SakashoLoginSetting.PlayerId) {
							sakashoRankingRank = sakashoRankingRanks[0];
						}
					}
				}
			}, () => {
				TransactionError transactionError = sakashoGetRanksAroundSelf.ErrorObj;
				if (transactionError != null) {
					errorID = transactionError.ErrorId;
				} else {
					errorID = 0;
				}
			});

			ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetRanksAroundSelf);
			while (!transactionRequest.IsDone) {
				yield return null;
			}
			// A failed request yields no rank, with whatever errorID the error callback set.
			if (!transactionRequest.IsSuccess) {
				callback(false, new SakashoRankResult {
					RankingID = rankingID,
					RankingRank = null,
					ErrorID = errorID
				});
				yield break;
			}

			if (sakashoRankingRank != null) {
				callback(true, new SakashoRankResult {
					RankingID = rankingID,
					RankingRank = sakashoRankingRank,
					ErrorID = errorID
				});
			} else {
				// A successful request without the player's own entry is also reported as false.
				// Its errorID lets ApplySakashoRankResult choose VALID or LOST.
				callback(false, new SakashoRankResult {
					RankingID = rankingID,
					RankingRank = null,
					ErrorID = errorID
				});
			}
			
			yield break;
		}

		private IEnumerator GetRankingsRoutine(Action<List<ISakashoRanking>> callback)
		{
			List<ISakashoRanking> sakashoRankings = new List<ISakashoRanking>();

			SakashoGetRankings sakashoGetRankings = null;
			sakashoGetRankings = new SakashoGetRankings((sakashoRankingDao) => {
				if (sakashoRankingDao != null) {
					// Collects every entry of the fetched list.
					sakashoRankingDao.Entries<SakashoRankingDaoEntry>().ForEach(entry => {
						sakashoRankings.Add(entry);
					});
				}
			}, () => {
				throw new Exception("SakashoGetRankings should not be swallowed.");
			});

			ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(sakashoGetRankings);
			// Waits for completion; a fetch given up hands back null instead of the rankings, so
			// the caller ends without taking its keys as out of term.
			while (!transactionRequest.IsDone) {
				yield return null;
			}
			callback(transactionRequest.IsSuccess ? sakashoRankings : null);
			
			yield break;
		}

		/// <summary>
		/// An in-memory rank that is never inserted into the DAO here. Rank stays 0 unless set.
		/// </summary>
		public class VirtualUserRankingRank : IUserRankingRank
		{
			public string Key { get; set;}
			public int Rank { get; set;}
			public UserRankingRankStatusType Status { get; set;}
			public override string ToString()
			{
				return string.Format("[VirtualUserRankingRank: Key={0}, Rank={1}, Status={2}]", Key, Rank, Status);
			}
		}
	}
}
