/*
 * Handles rank match rewards. It looks up gift master IDs in the immutable term-reward and
 * reward-set tables without server access, decides which calculated terms the player receives
 * rewards for, pays them out and records the outcome per event in save data. The lookup has two
 * steps: termID and grade select a term-reward row, and its RewardSetID selects reward-set rows,
 * optionally filtered by grade change. CheckRewards is a coroutine. It collects terms whose
 * calculation time has passed and whose history lookup returns -1, fetches the player's position
 * for each from the league API one after another, and sorts them into receivable and rejected
 * lists. GiveRewardsToPlayer and UpdateGotRewardHistory take those lists to pay out items and
 * write the per-term history that GetUncheckedRewards later checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Model.Item;
using Landetix.HadoopLogs;

namespace Landetix.Model.RankMatch {
	/// <summary>
	/// ﾗﾝｸﾏｯﾁの報酬周り処理のAPI
	/// </summary>
	public static class RmcRewardAPI {
		/// <summary>
		/// 報酬情報を格納したクラス
		/// </summary>
		public class RewardsInfo {
			public int Day = 0;
			public int TermID = 0;
			public bool IsDayReward = false;
			public uint Grade = 0;
			public uint Position = 0;
			/// <summary>
			/// A signed grade difference, used as a filter key into the reward-set rows.
			/// </summary>
			public int GradeChange = 0;
			public uint Point = 0;
			/// <summary>
			/// Starts as an empty list, so ToString and payout never meet null on a default
			/// instance.
			/// </summary>
			public List<uint> GiftMasterID = new List<uint>();

			// 通常のコンストラクタ
			public RewardsInfo() { }

			// 引数付きコンストラクタ
			public RewardsInfo(int inDay, int inTermID, bool inIsDayReward, uint inGrade, uint inPosition, int inGradeChange, uint inPoint, List<uint> inGiftMasterID) {
				this.Day = inDay;
				this.TermID = inTermID;
				this.IsDayReward = inIsDayReward;
				this.Grade = inGrade;
				this.Position = inPosition;
				this.GradeChange = inGradeChange;
				this.Point = inPoint;
				// Stores the caller's list itself, not a copy, so later changes to that list show
				// up here.
				this.GiftMasterID = inGiftMasterID;
			}

			/// <summary>
			/// 情報を文字列に変換します
			/// </summary>
			/// <returns>変換された文字列</returns>
			public override string ToString() {
				string ret = string.Empty;
				foreach(uint giftMasterID in this.GiftMasterID) {
					// Each gift ID is followed by a newline, and the whole block is placed at the
					// end of the message.
					ret = ret + giftMasterID.ToString() + "\n";
				}
				string msg = string.Format("[RewardsInfo Day:{0} TermID:{1} DayReward:{2}"
					+ " Grade:{3} Pos:{4} GradeChange:{5} Point:{6} Items:{7}"
					, this.Day, this.TermID, this.IsDayReward
					, this.Grade, this.Position, this.GradeChange, this.Point, ret);
				return msg;
			}
		}

		/// <summary>
		/// ターンIDとグレードから、Gorgorasu-と通信を行わずに報酬情報を取得します
		/// </summary>
		/// <param name="termID">ターンID</param>
		/// <param name="grade">グレード</param>
		/// <param name="gradeChange">グレードの差分</param>
		/// <returns>取得できた報酬のマスターデータIDリストを返す</returns>
		public static List<uint> GetRewards(int termID, uint grade, int gradeChange) {
			// Returns a new empty list when no term-reward row matches both termID and grade.
			List<uint> rewardIdList = new List<uint>();

			// 一致する報酬ｾｯﾄIDを取得
			RmcTermRewardDataEntry rewardSetIDData = GetTermRewardRecordWithGrade(termID, grade);
			if(rewardSetIDData == null) {
				return rewardIdList;
			}

			// 一致した報酬セットIDから、指定したGradeChangeの報酬情報を取得
			List<RmcRewardSetsDataEntry> rewardsData = GetRewardSetsRecordWithGradeChange(rewardSetIDData.RewardSetID, gradeChange);

			// 取得した報酬情報からアイテムIDを取得
			foreach(RmcRewardSetsDataEntry reward in rewardsData) {
				rewardIdList.Add(reward.GiftMasterID);
			}

			return rewardIdList;
		}

		/// <summary>
		/// ターンIDとグレードから、Gorgorasuと通信を行わずに報酬情報を取得します
		/// </summary>
		/// <param name="termID">ターンID</param>
		/// <param name="grade">グレード</param>
		/// <returns>GradeChangeごとの報酬のマスターデータIDリストを返す</returns>
		public static Dictionary<int, List<uint>> GetRewardsForAllGradeChange(int termID, uint grade) {
			// Keys are only the grade changes that actually occur in the set; a grade with no
			// matching term row gives an empty dictionary.
			Dictionary<int, List<uint>> dic = new Dictionary<int, List<uint>>();

			// 一致する報酬ｾｯﾄIDを取得
			RmcTermRewardDataEntry rewardSetIDData = GetTermRewardRecordWithGrade(termID, grade);
			if(rewardSetIDData == null) {
				return dic;
			}

			// 一致した報酬セットIDから、全GradeChangeの報酬情報を取得
			List<RmcRewardSetsDataEntry> rewardsData = GetRewardSetsRecord(rewardSetIDData.RewardSetID);

			// 取得した報酬情報からアイテムIDを取得
			foreach(RmcRewardSetsDataEntry reward in rewardsData) {
				// Rows are grouped by GradeChange in table order. Example: rows (+1,10), (0,20),
				// (+1,30) give {1:[10,30], 0:[20]}.
				int gradeChange = reward.GradeChange;
				if(!dic.ContainsKey(gradeChange)) {
					dic.Add(gradeChange, new List<uint>());
				}
				dic[gradeChange].Add(reward.GiftMasterID);
			}

			return dic;
		}

		/// <summary>
		/// 指定したターンの報酬データエントリーを返す
		/// </summary>
		/// <param name="termID"></param>
		/// <returns></returns>
		private static List<RmcTermRewardDataEntry> GetTermRewardRecord(int termID) {
			// Returns every term-reward row for the term, across all grades.
			var termRewardData = RmcDaoAPI.TermRewardData
				.GetAllMatchedEntry<RmcTermRewardDataEntry>((data) => {
					return (data.TermID == termID);
				}
			);
			return termRewardData;
		}

		/// <summary>
		/// 指定したターンの報酬データエントリーを返す
		/// </summary>
		/// <param name="termID"></param>
		/// <returns></returns>
		private static RmcTermRewardDataEntry GetTermRewardRecordWithGrade(int termID, uint grade) {
			var termRewardData = RmcDaoAPI.TermRewardData
				.GetFirstMatchedEntry<RmcTermRewardDataEntry>((data) => {
					// Only the first row matching both term and grade is used; any later
					// duplicates are ignored.
					return (data.TermID == termID) && (data.Grade == grade);
				}
			);
			return termRewardData;
		}

		/// <summary>
		/// 指定したIDに紐づく報酬データエントリーを返す
		/// </summary>
		/// <param name="rewardSetID"></param>
		/// <returns></returns>
		private static List<RmcRewardSetsDataEntry> GetRewardSetsRecord(int rewardSetID) {
			List<RmcRewardSetsDataEntry> rewardSetsData = RmcDaoAPI.RewardSetsData
				.GetAllMatchedEntry<RmcRewardSetsDataEntry>((data) => {
					return (data.RewardSetID == rewardSetID);
				}
			);
			return rewardSetsData;
		}

		/// <summary>
		/// 指定したIDに紐づく報酬データエントリーを返す
		/// </summary>
		/// <param name="rewardSetID"></param>
		/// <returns></returns>
		private static List<RmcRewardSetsDataEntry> GetRewardSetsRecordWithGradeChange(int rewardSetID, int gradeChange) {
			List<RmcRewardSetsDataEntry> rewardSetsData = RmcDaoAPI.RewardSetsData
				.GetAllMatchedEntry<RmcRewardSetsDataEntry>((data) => {
					return (data.RewardSetID == rewardSetID) && (data.GradeChange == gradeChange);
				}
			);
			return rewardSetsData;
		}

		/// <summary>
		/// ｱｲﾃﾑをプレイヤーに払出す
		/// </summary>
		/// <param name="giftMasterID"></param>
		public static void GiveRewardsToPlayer(uint giftMasterID) {
			// Wraps the single ID so it takes the same path and logging as the list overload.
			RmcRewardAPI.GiveRewardsToPlayer(new List<uint>() { giftMasterID });
		}

		/// <summary>
		/// ｱｲﾃﾑをプレイヤーに払出す
		/// </summary>
		/// <param name="giftMasterID"></param>
		public static void GiveRewardsToPlayer(List<uint> giftMasterID) {
			// A null or empty list only logs a warning; nothing is paid out and no item log is
			// sent.
			if(giftMasterID == null) {
				Debug.LogWarning("giftMasterID list is null.");
				return;
			}

			if(giftMasterID.Count <= 0) {
				Debug.LogWarning("giftMasterID list is empty list.");
				return;
			}

			// ｷﾞﾌﾄﾌｧｸﾄﾘｰでｷﾞﾌﾄﾓﾃﾞﾙのﾋﾞﾙﾄﾞを行います
			GiftBundleListModel model = new GiftBundleListModelBuilder().BuildByGiftIDs(giftMasterID);
			// 建設したﾓﾃﾞﾙには払出用APIが生えています
			model.Give();

			// ﾛｸﾞ出力
			foreach(AbstractGiftModel m in model.GetGiftList()) {
				// Sends one log per gift in the bundle, tagged with the rank match reward source.
				GetItemLog.Send(m.ItemType, m.ElementID, m.Amount, GetItemLog.ItemFromType.RANKMATCH_REWARD);
			}
		}

		/// <summary>
		/// ｱｲﾃﾑをプレイヤーに払出す
		/// </summary>
		/// <param name="rewards"></param>
		public static void GiveRewardsToPlayer(List<RmcRewardAPI.RewardsInfo> rewards) {
			// Each entry is paid separately, so an entry with an empty gift list only logs a
			// warning and the loop continues.
			foreach(RmcRewardAPI.RewardsInfo reward in rewards) {
				RmcRewardAPI.GiveRewardsToPlayer(reward.GiftMasterID);
			}
		}

		/// <summary>
		/// 獲得できる報酬を確認して、今まで報酬を受け取っていない報酬情報を返す
		/// </summary>
		/// <param name="time"></param>
		/// <param name="out_rewardsResults">報酬情報（受け取り可能）</param>
		/// <param name="out_rewardsFailedToGet">報酬情報（受け取り不可能）</param>
		/// <returns></returns>
		public static IEnumerator CheckRewards(long time, List<RewardsInfo> out_rewardsResults, List<RewardsInfo> out_rewardsFailedToGet) {
			// Both output lists are cleared first and are filled only after every position request
			// has finished.
			out_rewardsResults.Clear();
			out_rewardsFailedToGet.Clear();

			// 報酬確認ﾘｽﾄ作成する
			List<int> termIDs = GetUncheckedRewards(time);
			if(termIDs.Count == 0) {
				// With no pending terms, the coroutine ends without making any league requests.
				yield break;
			}

			// 獲得できる報酬を確認する
			Dictionary<int, RmcLeagueAPI.PositionInfo> termPositionPair = new Dictionary<int, RmcLeagueAPI.PositionInfo>();

			// 報酬確認ﾘｽﾄから順番に回して通信を行い報酬情報を取得する
			foreach(int term in termIDs) {
				RmcLeagueAPI.PositionInfo position = new RmcLeagueAPI.PositionInfo();
				// Drives the inner enumerator by hand and yields once per step, so the positions
				// are fetched one term after another.
				IEnumerator getUserPos = RmcLeagueAPI.GetUserPosition(term, position);
				while(getUserPos.MoveNext()) {
					yield return null;
				}
				// Uses indexer assignment, so a duplicated term ID overwrites its earlier position
				// rather than throwing.
				termPositionPair[term] = position;
			}

			// 報酬を与えるかどうか判別する
			foreach(int termID in termIDs) {
				bool bReject = false;

				RmcLeagueAPI.PositionInfo info = termPositionPair[termID];

				// A term is rejected if the player did not take part. For a term that is not the
				// day's final one, it is also rejected when its stored total is 0 or the grade and
				// grade change have no rewards. A participated final term is always accepted,
				// whatever its points or table match.
				if(!info.Participated) {
					// 参加してない場合は拒否する
					bReject = true;
				} else if(!RmcEventPeriodAPI.IsFinalTermOfTheDay(info.TermID)) {
					if(RmcPointAPI.GetTermTotalPoint(info.TermID) == 0) {
						// 指定したタームのポイントが0の場合は拒否する
						bReject = true;
					} else if(GetRewards(info.TermID, info.Grade, info.DiffGrade).Count == 0) {
						// 要求した報酬グレードがなかった場合もこちらに入る
						bReject = true;
					}
				} else {
					// その他は報酬を受け取れる
				}

				// 報酬情報を作る
				if(bReject) {
					// Rejected terms still get a full RewardsInfo, including the gift lookup, so
					// their history can be written later.
					out_rewardsFailedToGet.Add(RmcRewardAPI.ConvertToRewardsInfo(info));
				} else {
					out_rewardsResults.Add(RmcRewardAPI.ConvertToRewardsInfo(info));
				}
			}
		}

		/// <summary>
		/// ﾗﾝｸ情報から報酬情報に変換する
		/// </summary>
		/// <param name="positionInfo"></param>
		/// <returns></returns>
		public static RewardsInfo ConvertToRewardsInfo(RmcLeagueAPI.PositionInfo positionInfo) {
			// GiftMasterID is filled by a fresh GetRewards lookup, which returns an empty list
			// when the table has no match.
			RewardsInfo reward = new RewardsInfo() {
				Day = positionInfo.Day,
				TermID = positionInfo.TermID,
				IsDayReward = positionInfo.IsDayTotal,
				Position = positionInfo.Position,
				Point = positionInfo.Point,
				Grade = positionInfo.Grade,
				GradeChange = positionInfo.DiffGrade,
				GiftMasterID = RmcRewardAPI.GetRewards(positionInfo.TermID, positionInfo.Grade, positionInfo.DiffGrade)
			};
			return reward;
		}

		/// <summary>
		/// 報酬獲得履歴を更新する
		/// </summary>
		/// <param name="got"></param>
		/// <param name="failed"></param>
		public static void UpdateGotRewardHistory(List<RmcRewardAPI.RewardsInfo> got, List<RmcRewardAPI.RewardsInfo> failed) {
			// The history is keyed by the current RmcSystemAPI.EventID and each entry's TermID.
			// Received terms are written as true, rejected ones as false.
			UserRankMatchDataEntry data = RmcDaoAPI.RankSaveData;

			foreach(RmcRewardAPI.RewardsInfo info in got) {
				data.SetRewardHistory(RmcSystemAPI.EventID, info.TermID, true);
			}

			foreach(RmcRewardAPI.RewardsInfo info in failed) {
				data.SetRewardHistory(RmcSystemAPI.EventID, info.TermID, false);
			}
		}

		/// <summary>
		/// 獲得が適切に行われたタームﾘｽﾄを返す
		/// </summary>
		/// <returns></returns>
		public static List<int> GetAcquiredRewards() {
			List<int> retList = new List<int>();

			// An event with no history entry yields an empty list.
			if(RmcDaoAPI.RankSaveData.GotRewardHistory.ContainsKey(RmcSystemAPI.EventID)) {
				foreach(KeyValuePair<int, bool> data in RmcDaoAPI.RankSaveData.GotRewardHistory[RmcSystemAPI.EventID]) {
					// Only terms recorded as true are kept.
					if(data.Value == true) {
						retList.Add(data.Key);
					}
				}
			}

			return retList;
		}

		/// <summary>
		/// 獲得に失敗したタームﾘｽﾄを返す
		/// </summary>
		/// <returns></returns>
		public static List<int> GetFailedRewards() {
			List<int> retList = new List<int>();

			// Mirrors GetAcquiredRewards, but keeps only terms recorded as false.
			if(RmcDaoAPI.RankSaveData.GotRewardHistory.ContainsKey(RmcSystemAPI.EventID)) {
				foreach(KeyValuePair<int, bool> data in RmcDaoAPI.RankSaveData.GotRewardHistory[RmcSystemAPI.EventID]) {
					if(data.Value == false) {
						retList.Add(data.Key);
					}
				}
			}

			return retList;
		}

		/// <summary>
		/// 報酬獲得履歴を参照して、未獲得の報酬のあるタームIDを返す
		/// </summary>
		/// <returns>未確認のタームIDリスト</returns>
		/// <param name="time">基準となる時刻</param>
		public static List<int> GetUncheckedRewards(long time) {
			List<int> retIndexes = new List<int>();

			List<RmcEventPeriodDataEntry> rewardData =
				RmcDaoAPI.EventPeriodData.GetAllMatchedEntry<RmcEventPeriodDataEntry>(
					(n) => {
						// Selects periods whose calculation time is at or before time.
						return n.Calculate <= time;
					}
				);

			UserRankMatchDataEntry SaveData = RmcDaoAPI.RankSaveData;
			foreach(RmcEventPeriodDataEntry reward in rewardData) {
				// Keeps only terms whose history lookup for the current event returns -1.
				if(SaveData.GetRewardHistory(RmcSystemAPI.EventID, reward.TermID) == -1) {
					retIndexes.Add(reward.TermID);
				}
			}

			return retIndexes;
		}

		/// <summary>
		/// まだ確認してない報酬IDを返す
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public static List<int> GetUnavailableRewards(long time) {
			List<int> retIndexes = new List<int>();

			List<RmcEventPeriodDataEntry> rewardData =
				RmcDaoAPI.EventPeriodData.GetAllMatchedEntry<RmcEventPeriodDataEntry>(
					(n) => {
						// The complement of GetUncheckedRewards: periods calculated strictly after
						// time, with no history check. A period whose Calculate equals time falls
						// on the unchecked side.
						return n.Calculate > time;
					}
				);

			foreach(RmcEventPeriodDataEntry reward in rewardData) {
				retIndexes.Add(reward.TermID);
			}

			return retIndexes;
		}
	}
}
