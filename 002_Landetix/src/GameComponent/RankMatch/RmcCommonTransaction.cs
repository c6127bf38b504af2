/*
 * Shows reward results one popup at a time, in list order, from a coroutine that waits for each
 * popup to close before opening the next. Day rewards use the gift popup when they carry gift IDs
 * and the plain result popup otherwise. Term rewards appear only when they carry gift IDs. Each
 * popup kind is loaded under parentObject on first use, reused for later entries and destroyed at
 * the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.RankMatch;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.RankMatch;
using Landetix.Dao.ImmutableDao;

namespace Landetix.GameComponent.RankMatch {
	public static class RmcCommonTransaction {

		/// <summary>
		/// 報酬受取ポップアップを表示する
		/// </summary>
		/// <param name="parentObject">指定オブジェクトを親として登録する。</param>
		/// <param name="rewardsResult">報酬リザルトオブジェクト</param>
		public static IEnumerator DisplayRewards(GameObject parentObject, List<RmcRewardAPI.RewardsInfo> rewardsResult) {
			// Each stays null until an entry of its kind appears, so an empty list loads and
			// destroys nothing. A null list throws at the foreach.
			RmcDailyResultRewardController dailyResultRewardCtrl = null;
			RmcDailyResultController dailyResultCtrl = null;
			RmcTermResultRewardController termResultRewardCtrl = null;

			foreach (RmcRewardAPI.RewardsInfo reward in rewardsResult) {
				if (reward.IsDayReward) {
					if (reward.GiftMasterID.Count > 0) {
						if (dailyResultRewardCtrl == null) {
							dailyResultRewardCtrl = UIMisc.AddChildWithResourceLoadAndGetComponent(parentObject, "Prefabs/RankMatch/ResultReward/DailyResultReward", typeof(RmcDailyResultRewardController)) as RmcDailyResultRewardController;
						}
						// Reactivated for each entry, because the previous entry of the same kind
						// leaves it inactive after closing.
						dailyResultRewardCtrl.gameObject.SetActive(true);
						dailyResultRewardCtrl.Position = reward.Position;
						dailyResultRewardCtrl.GradeChange = reward.GradeChange; 
						dailyResultRewardCtrl.Point = (int)reward.Point;
						dailyResultRewardCtrl.Day = reward.Day;
						dailyResultRewardCtrl.Grade = (int)reward.Grade;
						// The next-battle flag is false when RmcEventPeriodAPI.IsFinalDayTerm
						// returns true for the reward's term.
						dailyResultRewardCtrl.DisplayNextBattle = !RmcEventPeriodAPI.IsFinalDayTerm(reward.TermID);
						dailyResultRewardCtrl.GiftMasterIDList = reward.GiftMasterID;

						dailyResultRewardCtrl.gameObject.ToForefront();
						dailyResultRewardCtrl.Open();
						// Polls once per frame until the popup reports it is closed.
						while (dailyResultRewardCtrl.IsOpen) {
							yield return null;
						}
						dailyResultRewardCtrl.gameObject.SetActive(false);
					} else {
						if (dailyResultCtrl == null) {
							dailyResultCtrl = UIMisc.AddChildWithResourceLoadAndGetComponent(parentObject, "Prefabs/RankMatch/ResultReward/DailyResult", typeof(RmcDailyResultController)) as RmcDailyResultController;
						}
						dailyResultCtrl.gameObject.SetActive(true);
						dailyResultCtrl.Position = reward.Position;
						dailyResultCtrl.GradeChange = reward.GradeChange;
						dailyResultCtrl.Point = (int)reward.Point;
						dailyResultCtrl.Day = reward.Day;
						dailyResultCtrl.Grade = (int)reward.Grade;
						dailyResultCtrl.DisplayNextBattle = !RmcEventPeriodAPI.IsFinalDayTerm(reward.TermID);

						dailyResultCtrl.gameObject.ToForefront();
						dailyResultCtrl.Open();
						while (dailyResultCtrl.IsOpen) {
							yield return null;
						}
						dailyResultCtrl.gameObject.SetActive(false);
					}
				} else if (reward.GiftMasterID.Count > 0) {
					if (termResultRewardCtrl == null) {
						termResultRewardCtrl = UIMisc.AddChildWithResourceLoadAndGetComponent(parentObject, "Prefabs/RankMatch/ResultReward/TermResultReward", typeof(RmcTermResultRewardController)) as RmcTermResultRewardController;
					}
					termResultRewardCtrl.gameObject.SetActive(true);
					termResultRewardCtrl.UserName = RmcDaoAPI.UserSaveData.Name;
					termResultRewardCtrl.Position = (int)reward.Position;
					termResultRewardCtrl.CharacterID = RmcDaoAPI.UserSaveData.CharacterID;
					termResultRewardCtrl.GiftMasterIDList = reward.GiftMasterID;
					termResultRewardCtrl.Day = reward.Day;
					RmcEventPeriodDataEntry period = RmcEventPeriodAPI.GetEventPeriodOfTermID(reward.TermID);
					// Adds 30 minutes to the period end in local time and keeps only the hour; for
					// example, an end at 21:45 becomes 22:15, giving 22.
					termResultRewardCtrl.Hour = DateUtil.UnixTimeToLocalDateTime(period.End).AddSeconds(30 * 60).Hour;

					termResultRewardCtrl.gameObject.ToForefront();
					termResultRewardCtrl.Open();
					while (termResultRewardCtrl.IsOpen) {
						yield return null;
					}
					termResultRewardCtrl.gameObject.SetActive(false);
				}
			}

			// 記憶の解放
			if (dailyResultRewardCtrl != null) { Object.Destroy(dailyResultRewardCtrl.gameObject); }
			// Each popup created in the loop is destroyed, so a later call loads it anew.
			if (dailyResultCtrl != null) { Object.Destroy(dailyResultCtrl.gameObject); }
			if (termResultRewardCtrl != null) { Object.Destroy(termResultRewardCtrl.gameObject); }

			yield break;
		}
	}
}
