/*
 * Tracks which rank-match event is loaded and finds rank-match events in the event schedule
 * master. InitializeRankMatchSystem stores the event ID and drives the master download to
 * completion. FinalizeRankMatchSystem resets the ID and empties every master Dao. The schedule
 * queries take a time in seconds and multiply it by 1000 before comparing it with schedule times.
 * They return INVALID_EVENT_ID or null when no rank-match schedule fits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// RankMatchSystem内へのアクセスを統括するクラスです。
	/// </summary>
	public class RmcSystemAPI
	{
		public const int INVALID_EVENT_ID = -1;

		/// <summary>
		/// Shared by RmcTransactionAPI, whose league and score requests use it, so it must be set
		/// before they run.
		/// </summary>
		public static int eventID = INVALID_EVENT_ID;

		public static int EventID { get { return eventID; } }

		public static IEnumerator InitializeRankMatchSystem(int inEventID, long? time = null)
		{
			// The default time is taken before the early return, but it is only stored once a
			// fresh download finishes.
			if (time == null) { time = RmcTime.Now; }

			// Asking again for the loaded event skips the download and leaves the last-update time
			// alone. Only FinalizeRankMatchSystem, or a different ID, forces a reload.
			if (eventID == inEventID) yield break;
			eventID = inEventID;

			// ランマルマスター取得
			var getAllBoumaruData = RmcTransactionAPI.GetAllBoumaruMaster(eventID);
			// Drives the nested coroutine one step per frame; the update time below is written
			// only after the whole download has run.
			while (getAllBoumaruData.MoveNext()) { yield return null; }

			RmcSessionAPI.LastUpdateBoumaruMasterTime = time.Value;
		}

		public static void FinalizeRankMatchSystem()
		{
			// Resetting to INVALID_EVENT_ID makes the next InitializeRankMatchSystem call for any
			// real ID download again.
			eventID = INVALID_EVENT_ID;
			RmcDaoAPI.EventPeriodData.ClearEntry();
			RmcDaoAPI.FevertimePeriodData.ClearEntry();
			RmcDaoAPI.MatchMakingParamData.ClearEntry();
			RmcDaoAPI.MatchMakingBasicRateData.ClearEntry();
			RmcDaoAPI.LeagueMakingParamData.ClearEntry();
			RmcDaoAPI.DeterminationRivalSpotParamData.ClearEntry();
			RmcDaoAPI.TermRewardData.ClearEntry();
			RmcDaoAPI.RewardSetsData.ClearEntry();
			RmcDaoAPI.MiscData.ClearEntry();
		}

		/// <summary>
		/// 現在のサーバー時刻に対してランマル期間内であるか判定する
		/// </summary>
		/// <returns><c>true</c> ランマル期間内である。<c>false</c>ランマル期間外</returns>
		public static bool IsDuringEvent()
		{
			return AvailableEventID(RmcTime.Now) != INVALID_EVENT_ID;
		}

		/// <summary>
		/// 利用可能なランマルEventIDを取得する。
		/// </summary>
		/// <returns>ランマルEventID。ランマル期間外の場合はINVALID_EVENT_IDを返す。</returns>
		public static int AvailableEventID(long time)
		{
			var sch = GetAvailableRankMatchEvent(time);
			return (sch != null) ? sch.EventID : INVALID_EVENT_ID;
		}

		public static Landetix.Events.EventSchedule GetAvailableRankMatchEvent(long time)
		{
			// The schedule builder receives the seconds value scaled by 1000, so the schedules are
			// matched against milliseconds.
			var nowUserEvents = new Landetix.Events.EventScheduleBuilder().BuildOpeningEventSchedules(time * 1000);

			// Returns the first opening schedule with at least one RankMatch scheme, in the
			// builder's order. It is null if none has one.
			var evt = nowUserEvents.Find(n =>
			                           {
				var scm = n.Schemes.Find(scheme => scheme.Type == Landetix.Events.EventSchemeType.RankMatch);
				return scm != null;
			}
									 );

			return evt;
		}

		/// <summary>
		/// 最終終了したランマルEventIDを取得する。
		/// </summary>
		/// <returns>ランマルEventID。見つからない場合は、INVALID_EVENT_IDを返す。</returns>
		public static int LastClosedEventID(long time) {
			var sch = GetLastClosedRankMatchEvent(time);
			return (sch != null) ? sch.EventID : INVALID_EVENT_ID;
		}

		public static Landetix.Events.EventSchedule GetLastClosedRankMatchEvent(long time)
		{
			return Internal_GetExpiredRankMatchEvent(time, false);
		}

		/// <summary>
		/// 最終期限切れのランマルEventIDを取得する。
		/// </summary>
		/// <returns>ランマルEventID。見つからない場合は、INVALID_EVENT_IDを返す。</returns>
		public static int LastExpiredEventID(long time) {			
			var sch = GetLastExpiredRankMatchEvent(time);
			return (sch != null) ? sch.EventID : INVALID_EVENT_ID;
		}

		public static Landetix.Events.EventSchedule GetLastExpiredRankMatchEvent(long time)
		{
			return Internal_GetExpiredRankMatchEvent(time, true);
		}

		/// <summary>
		/// Scans every schedule master entry, not only opening ones. For rank-match schedules
		/// already past both OpenedAt and ClosedAt (or ExpiredAt when bCheckExpired is set), it
		/// keeps the one with the latest ClosedAt (or ExpiredAt). Ties keep the earlier entry.
		/// Example in milliseconds: OpenedAt 100, ClosedAt 200, ExpiredAt 300, now 250 — it
		/// qualifies as closed but not as expired.
		/// </summary>
		static Landetix.Events.EventSchedule Internal_GetExpiredRankMatchEvent(long time, bool bCheckExpired = false)
		{
			var schedules = new List<Landetix.Events.EventSchedule>();
			long now = time * 1000;

			Landetix.Dao.MasterData.EventScheduleMaster eventScheduleMaster = TeldaRel.Transaction.Dao.GetInstance<Landetix.Dao.MasterData.EventScheduleMaster>();
			eventScheduleMaster.ForEachEntry<Landetix.Dao.MasterData.EventScheduleMasterEntry>(entry =>
				{
					schedules.Add(new Landetix.Events.EventSchedule(entry));
				});

			Landetix.Events.EventSchedule latestEvent = null;
			foreach (Landetix.Events.EventSchedule sch in schedules)
			{
				var scheme = sch.Schemes.Find(n => n.Type == Landetix.Events.EventSchemeType.RankMatch);
				if (scheme == null)
				{
					continue;
				}
				
				if (bCheckExpired)
				{
					if (now < sch.ExpiredAt) continue;
				}
				else
				{
					if (now < sch.ClosedAt) continue;
				}

				// Drops schedules that have not opened yet, which can only happen if their close
				// or expiry time comes before their opening time.
				if (now < sch.OpenedAt) continue;

				if (bCheckExpired)
				{
					if (latestEvent == null || sch.ExpiredAt > latestEvent.ExpiredAt)
					{
						latestEvent = sch;
					}
				}
				else
				{
					if (latestEvent == null || sch.ClosedAt > latestEvent.ClosedAt)
					{
						latestEvent = sch;
					}
				}
			}
			return latestEvent;
		}
	}
}
