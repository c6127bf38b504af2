/*
 * Gives static access to rank-match data from three sources. Per-player save rows come from Dao
 * instances, and a default row is inserted when none exists. Master tables are read directly. A
 * family of data objects that implement RmcBoumaruDataInterface is built by reflection on first
 * use and then cached in HeapManager under the type's full name. Callers read the typed
 * properties, change the returned entries, and then call UpdateDirtyDao or UpdateDirtyDaoAndWait
 * to send the pending changes through HeapManager.
 */
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.RankMatch
{
	public static class RmcDaoAPI
	{
		public static UserModel UserSaveData
		{
			get
			{
				return ModelFacade.Get<UserModel>();
			}
		}

		public static UserMainUnitDataEntry MainUnitData
		{
			get
			{
				UserMainUnitData instance = TeldaRel.Transaction.Dao.GetInstance<UserMainUnitData>();
				if (instance == null)
				{
					throw new System.Exception("failed to load UserMainUnitData dao.");
				}
				System.Collections.Generic.List<UserMainUnitDataEntry> entries = instance.Entries<UserMainUnitDataEntry>();
				// An empty table gets a new default entry inserted and returned, so the first
				// access creates the row; later reads get entries[0], and any extra rows are ignored.
				if (entries.Count == 0)
				{
					UserMainUnitDataEntry userMainUnitDataEntry = new UserMainUnitDataEntry();
					instance.InsertEntry(userMainUnitDataEntry);
					return userMainUnitDataEntry;
				}
				return entries[0];
			}
		}

		/// <summary>
		/// Uses the same pattern as MainUnitData. It throws when the Dao instance can't be
		/// obtained, inserts and returns a new default row when the table is empty, and otherwise
		/// returns the first row.
		/// </summary>
		public static UserRankMatchDataEntry RankSaveData
		{
			get
			{
				UserRankMatchData instance = TeldaRel.Transaction.Dao.GetInstance<UserRankMatchData>();
				if (instance == null)
				{
					throw new System.Exception("failed to load UserRankMatchData dao.");
				}
				System.Collections.Generic.List<UserRankMatchDataEntry> entries = instance.Entries<UserRankMatchDataEntry>();
				if (entries.Count == 0)
				{
					UserRankMatchDataEntry userRankMatchDataEntry = new UserRankMatchDataEntry();
					instance.InsertEntry(userRankMatchDataEntry);
					return userRankMatchDataEntry;
				}
				return entries[0];
			}
		}

		/// <summary>
		/// Keeps one row per event, keyed by RmcSessionAPI.EventID. For example, if the current
		/// event is 7 and only rows for events 5 and 6 exist, a new row with EventID 7 is inserted
		/// and returned, and later reads during event 7 find that row.
		/// </summary>
		public static UserRankMatchScoreDataEntry ScoreData
		{
			get
			{
				UserRankMatchScoreData instance = TeldaRel.Transaction.Dao.GetInstance<UserRankMatchScoreData>();
				if (instance == null)
				{
					throw new System.Exception("failed to load UserRankMatchScoreData dao.");
				}
				int currentEventID = RmcSessionAPI.EventID;
				UserRankMatchScoreDataEntry userRankMatchScoreDataEntry = instance.GetFirstMatchedEntry((UserRankMatchScoreDataEntry n) => n.EventID == currentEventID);
				if (userRankMatchScoreDataEntry == null)
				{
					userRankMatchScoreDataEntry = new UserRankMatchScoreDataEntry();
					userRankMatchScoreDataEntry.EventID = currentEventID;
					instance.InsertEntry(userRankMatchScoreDataEntry);
				}
				return userRankMatchScoreDataEntry;
			}
		}

		public static UserRankMatchSessionDataEntry SessionData
		{
			get
			{
				UserRankMatchSessionData instance = TeldaRel.Transaction.Dao.GetInstance<UserRankMatchSessionData>();
				if (instance == null)
				{
					throw new System.Exception("failed to load UserRankMatchSessionData dao.");
				}
				System.Collections.Generic.List<UserRankMatchSessionDataEntry> entries = instance.Entries<UserRankMatchSessionDataEntry>();
				if (entries.Count == 0)
				{
					UserRankMatchSessionDataEntry userRankMatchSessionDataEntry = new UserRankMatchSessionDataEntry();
					instance.InsertEntry(userRankMatchSessionDataEntry);
					return userRankMatchSessionDataEntry;
				}
				return entries[0];
			}
		}

		public static GradeMaster GradeData
		{
			get
			{
				return TeldaRel.Transaction.Dao.GetInstance<GradeMaster>();
			}
		}

		/// <summary>
		/// Returns the first grade-master row whose ID equals grade, or null when no row has that
		/// ID.
		/// </summary>
		public static GradeMasterEntry GetGradeDataEntry(uint grade)
		{
			return GradeData.GetFirstMatchedEntry((GradeMasterEntry n) => n.ID == grade);
		}

		public static RankMatchRewardMaster RewardMaster
		{
			get
			{
				return TeldaRel.Transaction.Dao.GetInstance<RankMatchRewardMaster>();
			}
		}

		/// <summary>
		/// Returns null when the reward master isn't loaded. Otherwise it returns the first row
		/// matching both the event and the grade, or null if none matches.
		/// </summary>
		public static RankMatchRewardMasterEntry GetRewardMasterEntry(int eventID, uint grade)
		{
			if (RewardMaster == null)
			{
				return null;
			}
			return RewardMaster.GetFirstMatchedEntry((RankMatchRewardMasterEntry n) => n.EventID == eventID && n.Grade == grade);
		}

		public static RmcEventPeriodData EventPeriodData
		{
			get
			{
				// Each of these typed properties passes its own type to GetRankMatchBoumaruDataDao
				// and casts the result with "as". They return null when that lookup or
				// construction fails.
				return GetRankMatchBoumaruDataDao(typeof(RmcEventPeriodData)) as RmcEventPeriodData;
			}
		}

		public static RmcFevertimePeriodData FevertimePeriodData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcFevertimePeriodData)) as RmcFevertimePeriodData;
			}
		}

		public static RmcMatchMakingParamData MatchMakingParamData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcMatchMakingParamData)) as RmcMatchMakingParamData;
			}
		}

		public static RmcMatchMakingBasicRateData MatchMakingBasicRateData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcMatchMakingBasicRateData)) as RmcMatchMakingBasicRateData;
			}
		}

		public static RmcLeagueMakingParamData LeagueMakingParamData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcLeagueMakingParamData)) as RmcLeagueMakingParamData;
			}
		}

		public static RmcDeterminationRivalSpotParamData DeterminationRivalSpotParamData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcDeterminationRivalSpotParamData)) as RmcDeterminationRivalSpotParamData;
			}
		}

		public static RmcTermRewardData TermRewardData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcTermRewardData)) as RmcTermRewardData;
			}
		}

		public static RmcRewardSetsData RewardSetsData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcRewardSetsData)) as RmcRewardSetsData;
			}
		}

		public static RmcMiscData MiscData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcMiscData)) as RmcMiscData;
			}
		}

		public static RmcLeagueMemberData LeagueMemberData
		{
			get
			{
				return GetRankMatchBoumaruDataDao(typeof(RmcLeagueMemberData)) as RmcLeagueMemberData;
			}
		}

		/// <summary>
		/// Returns the cached instance for dataType, creating it once if needed. A type that
		/// doesn't implement RmcBoumaruDataInterface gets a warning and null. On a cache miss, the
		/// constructor that takes an IDictionary is invoked with an empty dictionary parsed from a
		/// JSON object, and the result is stored in HeapManager so later calls reuse it.
		/// </summary>
		public static RmcBoumaruDataInterface GetRankMatchBoumaruDataDao(System.Type dataType)
		{
			if (dataType == null)
			{
				global::Debug.LogWarning("the data type is null.");
				return null;
			}
			System.Type typeFromHandle = typeof(RmcBoumaruDataInterface);
			if (!typeFromHandle.IsAssignableFrom(dataType))
			{
				global::Debug.LogWarning("the data type isnt subclass of RankMatchBoumaruDataInterface. type:" + dataType.Name);
				return null;
			}
			TeldaRel.Transaction.Dao dao = HeapManager.Get(dataType.FullName) as TeldaRel.Transaction.Dao;
			if (dao == null)
			{
				System.Reflection.ConstructorInfo constructor = dataType.GetConstructor(new System.Type[1]
				{
					typeof(System.Collections.IDictionary)
				});
				// Any exception from construction is logged and turns into a null result, and
				// nothing is cached. If the type has no IDictionary constructor, constructor is
				// null and Invoke throws inside this try, which gives the same outcome.
				try
				{
					dao = (TeldaRel.Transaction.Dao)constructor.Invoke(new object[1]
					{
						(MiniJSON.Json.Deserialize("{}", false) as System.Collections.IDictionary)
					});
					HeapManager.Add(dataType.FullName, dao);
				}
				catch (System.Exception ex)
				{
					global::Debug.LogError(ex);
					dao = null;
				}
			}
			return dao as RmcBoumaruDataInterface;
		}

		/// <summary>
		/// Starts the update of dirty Daos and returns at once without waiting.
		/// </summary>
		public static void UpdateDirtyDao()
		{
			HeapManager.UpdateDirtyDao(false, null, true);
		}

		/// <summary>
		/// A coroutine that yields once per frame until the update request reports IsDone. Run it
		/// when later steps need the update to have finished.
		/// </summary>
		public static System.Collections.IEnumerator UpdateDirtyDaoAndWait()
		{
			ITransactionRequest request = HeapManager.UpdateDirtyDao(false, null, true);
			while (!request.IsDone)
			{
				yield return null;
			}
		}
	}
}
