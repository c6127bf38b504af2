/*
 * Wraps rank-match server calls as coroutines. Each call enqueues a transaction through
 * TransactionManager, yields null every frame until the request reports IsDone, and then parses
 * the result. Master data goes into the RmcDaoAPI singletons, the grade goes onto UserModel, and
 * league members, scores, user data and opponents go into buffers the caller supplies. League and
 * score calls read RmcSystemAPI.EventID, so that must be set first. The *IfOld variants throttle
 * requests with timestamps kept in RmcSessionAPI. Callers must run each enumerator to the end, as
 * the nested MoveNext loops do, or nothing is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using MiniJSON;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MasterData;
using Landetix.Events;
using Landetix.Library.Boumaru.Transaction;
using Landetix.TransactionObject;

namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// ランマルトランザクション周辺のWebAPIラッパーを提供
	/// ラップされたトランザクションのディサービスを担う
	/// 各トランザクションのJSON出力されたデータをDaoに登録する
	/// </summary>
	public static class RmcTransactionAPI
	{
		public static IEnumerator GetAllBoumaruMaster(int eventID)
		{
			var names = RmcBoumaruMaster.All;

			IEnumerator getter = GetBoumaruMaster(eventID, names);

			while (getter.MoveNext()) yield return null;
		}

		/// <summary>
		/// Downloads the masters again only when strictly more than UpdateBoumaruMasterIntervalTime
		/// seconds have passed. For example, with an interval of 600 and a last update at 1000, a
		/// call at 1600 does nothing and a call at 1601 reloads. The reload uses the currently
		/// loaded RmcSystemAPI.EventID.
		/// </summary>
		public static IEnumerator GetAllBoumaruMasterIfOld(long? now = null)
		{
			if (now == null) now = RmcTime.Now;

			if (now.Value - RmcSessionAPI.LastUpdateBoumaruMasterTime > RmcParams.UpdateBoumaruMasterIntervalTime)
			{
				IEnumerator getBoumaruMasters = GetAllBoumaruMaster(RmcSystemAPI.EventID);
				while (getBoumaruMasters.MoveNext()) yield return null;

				// Stored only after the reload finishes. A call made during the download still
				// sees the old time and may start a second download.
				RmcSessionAPI.LastUpdateBoumaruMasterTime = now.Value;

				Debug.Log("--------------- get all boumaru master again. ");
			}
		}

		/// <summary>
		/// ランマルマスターを取得して、RmcDaoAPIに登録する
		/// </summary>
		/// <returns>
		/// </returns>
		/// <param name='eventID'>
		/// ランマルのイベントID
		/// </param>
		/// <param name='names'>
		/// 取得するランマルマスターの名前一覧
		/// </param>
		public static IEnumerator GetBoumaruMaster(int eventID, string[] names)
		{
			IDictionary deserializedDict = null;

			if (deserializedDict == null)
			{
				// The completion callback is null; the result is read from DeserializedDict after
				// IsDone.
				var transaction = new BoumaruGetRmcMasterTransaction(eventID, names, null);
				ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);
				
				while (!req.IsDone) yield return null;
				
				deserializedDict = transaction.DeserializedDict;
			}
			// A null result is passed on, and the call below only logs a warning for it.
			DeserializeBoumaruMaster(deserializedDict);
		}

		/// <summary>
		/// 汎用の BoumaruGetRmcMasterTransaction を解析し、DaoEntryを使用する場合の各データを初期化する。
		/// 各データが存在しない場合、不完全な状態ではあるが、初期化されていることが保証される。
		/// </summary>
		public static void DeserializeBoumaruMaster(IDictionary dict)
		{
			// Each section is parsed only when its key is present. A missing section leaves that
			// Dao with its previous contents, which the callers then still see.
			if (dict == null)
			{
				Debug.LogWarning("the deserialize json data is null.");
				return;
			}

			if (dict.Contains(RmcBoumaruMaster.EventPeriod))
			{
				RmcDaoAPI.EventPeriodData.Deserialize(dict, RmcBoumaruMaster.EventPeriod);
			}
			if (dict.Contains(RmcBoumaruMaster.FevertimePeriod))
			{
				RmcDaoAPI.FevertimePeriodData.Deserialize(dict, RmcBoumaruMaster.FevertimePeriod);
			}
			if (dict.Contains(RmcBoumaruMaster.MatchMakingParam))
			{
				RmcDaoAPI.MatchMakingParamData.Deserialize(dict, RmcBoumaruMaster.MatchMakingParam);
			}
			if (dict.Contains(RmcBoumaruMaster.MatchMakingBasicRate))
			{
				RmcDaoAPI.MatchMakingBasicRateData.Deserialize(dict, RmcBoumaruMaster.MatchMakingBasicRate);
			}
			if (dict.Contains(RmcBoumaruMaster.LeagueMakingParam))
			{
				RmcDaoAPI.LeagueMakingParamData.Deserialize(dict, RmcBoumaruMaster.LeagueMakingParam);
			}
			if (dict.Contains(RmcBoumaruMaster.DeterminationRivalSpotParam))
			{
				RmcDaoAPI.DeterminationRivalSpotParamData.Deserialize(dict, RmcBoumaruMaster.DeterminationRivalSpotParam);
			}
			if (dict.Contains(RmcBoumaruMaster.TermReward))
			{
				RmcDaoAPI.TermRewardData.Deserialize(dict, RmcBoumaruMaster.TermReward);
			}
			if (dict.Contains(RmcBoumaruMaster.RewardSets))
			{
				RmcDaoAPI.RewardSetsData.Deserialize(dict, RmcBoumaruMaster.RewardSets);
			}
			if (dict.Contains(RmcBoumaruMaster.Misc))
			{
				RmcDaoAPI.MiscData.Deserialize(dict, RmcBoumaruMaster.Misc);
			}
		}

		/// <summary>
		/// Requests the grade of the local player only. Its ID comes from
		/// RmcParams.SakashoPlayerID.
		/// </summary>
		public static IEnumerator UpdateUserGrade()
		{
			UserModel user = ModelFacade.Get<UserModel>();
			int userPlayerID = RmcParams.SakashoPlayerID;

			Dictionary<int, uint> grades = null;

			if (grades == null)
			{
				var transaction = new BoumaruGetPlayerGradeTransaction(new int[] { userPlayerID } , null);
				ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);

				while (!req.IsDone) yield return null;

				grades = transaction.Grades;
			}

			// Indexes the result by the local player's ID. If the response lacks that ID, the
			// Dictionary indexer throws KeyNotFoundException; if Grades is null, it throws
			// NullReferenceException.
			user.Grade = grades[userPlayerID];
		}
		
		public static IEnumerator UpdateUserGradeIfOld(long? time = null)
		{
			if (time == null) time = RmcTime.Now;

			// Compares event-day numbers, not elapsed seconds, so the grade is fetched at most
			// once per day as RmcEventPeriodAPI.GetDay counts days.
			int theDay = RmcEventPeriodAPI.GetDay(time.Value);
			int lastUpdateDay = RmcEventPeriodAPI.GetDay(RmcSessionAPI.LastUpdateUserGradeTime);

			if (theDay == lastUpdateDay) yield break;

			// The timestamp is written before the request, so any further call on the same day
			// returns at once. That holds even while this fetch is still in progress.
			RmcSessionAPI.LastUpdateUserGradeTime = time.Value;

			{
				IEnumerator updateUserGrade = UpdateUserGrade();
				while (updateUserGrade.MoveNext()) yield return null;
			}
		}
		
		/// <summary>
		/// 第N日目のリーグメンバー一覧を取得する
		/// </summary>
		/// <returns>
		/// </returns>
		/// <param name='out_data'>
		/// 所属リーグのデータがはいる
		/// </param>
		public static IEnumerator GetLeagueMember(int[] days, RmcLeagueMemberData out_data)
		{
			// A null buffer stops the call before any request is sent.
			if (out_data == null) {
				Debug.LogWarning("null is specified for RmcLeagueMemberData buffer.");
				yield break;
			}

			IDictionary deserializedDict = null;

			if (deserializedDict == null)
			{
				var transaction = new BoumaruGetRmcLeaguesDaysTransaction(RmcSystemAPI.EventID, days, null);
				ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);

				while (!req.IsDone) yield return null;

				deserializedDict = transaction.DeserializedDict;
			}
			DeserializeLeagueMember(deserializedDict, out_data);
		}

		/// <summary>
		/// 汎用の BoumaruGetRmcLeaguesDaysTransaction を解析し、RmcLeagueMemberDataを取得します。
		/// </summary>
		public static void DeserializeLeagueMember(IDictionary dict, RmcLeagueMemberData out_data)
		{
			if (dict == null)
			{
				Debug.LogWarning("the deserialize json data is null.");
				return;
			}
			if (out_data == null)
			{
				Debug.LogWarning("the deserialize json data is null.");
				return;
			}

			// Only the "LeagueMember" section is read. Without it, out_data keeps whatever it
			// held.
			if (dict.Contains("LeagueMember"))
			{
				out_data.Deserialize(dict, "LeagueMember");
			}
		}

		/// <summary>
		/// Registers the player in the league for the given day under the current event. out_data
		/// is optional; when it is null the response is discarded.
		/// </summary>
		public static IEnumerator EntryToLeague(int day, RmcLeagueMemberData out_data)
		{
			IDictionary deserializedDict = null;

			if (deserializedDict == null)
			{
				var transaction = new BoumaruPostRmcLeaguesDayPlayers(RmcSystemAPI.EventID, day, null);
				ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);

				while (!req.IsDone) yield return null;

				deserializedDict = transaction.DeserializedDict;
			}
			if (out_data != null) {
				DeserializeLeagueMember(deserializedDict, out_data);
			}
		}
		
		public static IEnumerator GetPlayerScoreData(int[] playerIDs, Dictionary<int, Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry> out_score)
		{
			// An empty ID list returns without a request and leaves out_score untouched.
			if (playerIDs.Length == 0) yield break;

			IDictionary deserializedDict = null;

			if (deserializedDict == null)
			{
				var transaction = new SakashoGetPlayerDataEx(playerIDs, new string[] { "UserRankMatchScoreData" });
				ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);

				while (!req.IsDone) yield return null;

				deserializedDict = transaction.DeserializedDict;
			}

			// Parsing clears out_score first. When the response is null, parsing is skipped, so
			// earlier contents of out_score survive into the fill-in loop below.
			if (deserializedDict != null)
			{
				DeserializePlayerScoreData(deserializedDict, out_score);
			}

			// Guarantees one entry per requested ID. A player with no score for the current event
			// gets an entry built from an empty JSON object, tagged with RmcSystemAPI.EventID.
			foreach (int playerID in playerIDs)
			{
				// coding guideline. 空の場合の初期値設定は、取得したクライアント側の責任とする。サーバからは異常終了させること。
				if (!out_score.ContainsKey(playerID))
				{
					Debug.LogWarning("the GetPlayerData result doesn't have the entry of PlayerID " + playerID + ", created empty entry and push the out_score buffer.");
					var entry = new Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry(Json.Deserialize("{}") as IDictionary);
					entry.EventID = RmcSystemAPI.EventID;
					out_score[playerID] = entry;
				}
			}
		}

		public static IEnumerator GetPlayerUserDataAndScoreData(int[] playerIDs, Dictionary<int, Landetix.Dao.PlayerData.UserDataEntry> out_user_data, Dictionary<int, Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry> out_score)
		{
			if (playerIDs.Length == 0) yield break;

			// One request fetches both data kinds, so both buffers are filled from the same
			// response.
			var transaction = new SakashoGetPlayerDataEx(playerIDs, new string[] { "UserData", "UserRankMatchScoreData" });
			ITransactionRequest req = TransactionManager.EnqueueAndExec(transaction);
			
			while (!req.IsDone) yield return null;
			
			if (transaction.DeserializedDict != null)
			{
				DeserializeUserDataAndScoreData(transaction.DeserializedDict, out_user_data, out_score);
			}
			
			foreach (int playerID in playerIDs)
			{
				// coding guideline. 空の場合の初期値設定は、取得したクライアント側の責任とする。サーバからは異常終了させること。
				if (!out_score.ContainsKey(playerID))
				{
					Debug.LogWarning("the GetPlayerData result doesn't have the UserRankMatchScoreDataEntry of PlayerID " + playerID + ", created empty entry and push the out_score buffer.");
					var entry = new Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry(Json.Deserialize("{}") as IDictionary);
					entry.EventID = RmcSystemAPI.EventID;
					out_score[playerID] = entry;
				}
				// Missing user data is filled with UserModel.InitialUserDataEntry. Because this
				// runs after the score check, a player missing both gets both placeholders.
				if (!out_user_data.ContainsKey(playerID))
				{
					Debug.LogWarning("the GetPlayerData result doesn't have the UserDataEntry of PlayerID " + playerID + ", created empty entry and push the out_score buffer.");
					out_user_data[playerID] = UserModel.InitialUserDataEntry;
				}
			}
		}
		
		/// <summary>
		/// sakashoParsedDict内のUserRankMatchScoreDataを全プレイヤー分out_scoreにセットする。
		/// </summary>
		private static void DeserializePlayerScoreData(System.Collections.IDictionary sakashoParsedDict, Dictionary<int, Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry> out_score)
		{
			if (sakashoParsedDict == null || out_score == null)
			{
				throw new Exception("Inputs cannot be null.");
			}
			// Clearing here means the result holds only players present in this response. Players
			// whose score does not parse are left out, and the caller's fill-in loop adds them
			// back.
			out_score.Clear();
			
			var dataByPlayerID = new Dictionary<int, Dictionary<string, object>>();
			DeserializeGetPlayerDataResponce(sakashoParsedDict, dataByPlayerID);

			foreach(var playerData in dataByPlayerID)
			{
				var pid = playerData.Key;
				var dataByPlayerDataName = playerData.Value;

				var score = ParseScoreData(dataByPlayerDataName);
				if (score != null)
				{
					out_score.Add(pid, score);
				}
			}
		}

		/// <summary>
		/// sakashoParsedDict内のUserData, UserRankMatchScoreDataを全プレイヤー分out_user_data、out_scoreにセットする。
		/// </summary>
		private static void DeserializeUserDataAndScoreData(System.Collections.IDictionary sakashoParsedDict, Dictionary<int, Landetix.Dao.PlayerData.UserDataEntry> out_user_data, Dictionary<int, Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry> out_score)
		{
			if (sakashoParsedDict == null || out_user_data == null || out_score == null)
			{
				throw new Exception("Inputs cannot be null.");
			}
			out_user_data.Clear();
			out_score.Clear();

			var dataByPlayerID = new Dictionary<int, Dictionary<string, object>>();
			DeserializeGetPlayerDataResponce(sakashoParsedDict, dataByPlayerID);
			
			foreach(var playerData in dataByPlayerID)
			{
				var pid = playerData.Key;
				var dataByPlayerDataName = playerData.Value;

				var score = ParseScoreData(dataByPlayerDataName);
				if (score != null)
				{
					out_score.Add(pid, score);
				}

				var userdata = ParseUserData(dataByPlayerDataName);
				if (userdata != null)
				{
					out_user_data.Add(pid, userdata);
				}
			}
		}

		private static Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry ParseScoreData(Dictionary<string, object> dataByPlayerDataName)
		{
			// 登録がなかった場合は何もせず終了。
			if (!dataByPlayerDataName.ContainsKey("UserRankMatchScoreData")) return null;
			
			// UserRankMatchScoreData holds score records of any events, keyed by strings. Each
			// record's own "event_id" decides the match, not its key.
			var scoresByEventID = dataByPlayerDataName["UserRankMatchScoreData"] as Dictionary<string, object>;

			// 存在しなかった場合は nullを返す。
			Dictionary<string, object> scoreDict = null;
			var evIDStr = RmcSystemAPI.EventID.ToString();

			foreach(var scoreByEvID in scoresByEventID)
			{
				var scoreEntry = scoreByEvID.Value as Dictionary<string, object>;
				if (scoreEntry == null) continue;
				if (!scoreEntry.ContainsKey("event_id") || scoreEntry["event_id"] == null) continue;
				// The comparison is done as strings, so a numeric event_id and the formatted
				// EventID match. If several records match, the last one iterated wins.
				if (scoreEntry["event_id"].ToString() == evIDStr)
				{
					scoreDict = scoreEntry;
				}
			}
			if (scoreDict == null)
			{
				return null;
			}
			
			Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry scoreResult = null;
			// A record that the entry constructor rejects is treated like a missing one, returning
			// null instead of failing the whole response.
			try {
				scoreResult = new Landetix.Dao.PlayerData.UserRankMatchScoreDataEntry(scoreDict);
			} catch {
				return null;
			}
			return scoreResult;
		}

		private static Landetix.Dao.PlayerData.UserDataEntry ParseUserData(Dictionary<string, object> dataByPlayerDataName)
		{
			// 存在しないかnullの場合は何もしない。
			if (!dataByPlayerDataName.ContainsKey("UserData")) return null;

			var o = dataByPlayerDataName["UserData"];
			// Validation and any fallback are left to UserDataEntry.CreateWithValidation, which
			// receives the raw object.
			return Landetix.Dao.PlayerData.UserDataEntry.CreateWithValidation(o);
		}

		/// <summary>
		/// <param name="dict">サクショのDeserializeBody(Deserialize結果は object 型) </param>
		/// <param name="out_playerDataDict">
		/// [out]playerIDごとに playerData(player_data内)を格納する。Dictionaryは呼び出し側で初期化必須。
		/// </param>
		/// </summary>
		private static void DeserializeGetPlayerDataResponce(System.Collections.IDictionary dict, Dictionary<int, Dictionary<string, object>> out_playerDataDict)
		{
			if (dict == null || out_playerDataDict == null) {
				return;
			}
			out_playerDataDict.Clear();
			// Expects a "players" list of player objects. A player missing "player_id" or
			// "player_data" is skipped.
			var plist = dict["players"] as System.Collections.Generic.IList<object>;
			foreach (object oPlayerData in plist)
			{
				var playerDataEntry = oPlayerData as Dictionary<string, object>;
				// 登録がない人は何もしない。
				if (!playerDataEntry.ContainsKey("player_id") || !playerDataEntry.ContainsKey("player_data")) continue;

				// The ID goes through ToString and int.Parse, so both numeric and string IDs
				// parse. A non-numeric ID throws FormatException.
				var pid = int.Parse(playerDataEntry["player_id"].ToString());
				
				var dataByPlayerDataName = playerDataEntry["player_data"] as Dictionary<string, object>;
				
				// Add throws ArgumentException if the same player_id appears twice in the list.
				out_playerDataDict.Add(pid, dataByPlayerDataName);
			}
		}

		/// <summary>
		/// プレイヤー一覧からのIDから、対戦者のマイユニットデータを含む IDSearchedOpponentDataEntryを取得
		/// </summary>
		public static IEnumerator GetOpponentPlayerData(List<int> playerIDs, Dictionary<int, RmcIDSearchedOpponentDataEntry> out_rmcIDSearchedOpponentDataEntryDict)
		{
			// The output is emptied before the request, so it is empty if the callback never runs.
			out_rmcIDSearchedOpponentDataEntryDict.Clear();

			RmcIDSearchedOpponentData idSearchedOpponentDataDao = null;
			{
				// The Dao is built inside the completion callback, from the raw result list.
				SakashoGetAnyPlayerDataCallback callback = (IList resultList) => {
					idSearchedOpponentDataDao = new RmcIDSearchedOpponentData(resultList);
				};
				var transaction = new SakashoGetAnyPlayerData(playerIDs.ToArray(), new string[]{"UserMainUnitData", "UserFacilityData"}, callback, null);
				ITransactionRequest transactionRequest = TransactionManager.EnqueueAndExec(transaction);
				
				while (!transactionRequest.IsDone)
					yield return null;
			}

			if (idSearchedOpponentDataDao != null)
			{
				foreach (var entry in idSearchedOpponentDataDao.Entries<RmcIDSearchedOpponentDataEntry>())
				{
					// Keys by each entry's ID cast to int. A later entry with the same ID replaces
					// the earlier one.
					out_rmcIDSearchedOpponentDataEntryDict[(int)entry.ID] = entry;
				}
			}
		}

		private class ResultContainer {
			public IDictionary dict = null;
		}
	}
}
