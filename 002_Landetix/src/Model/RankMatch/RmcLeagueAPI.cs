/*
 * Answers rank-match league questions from cached master and member data: who shares a league on a
 * day, how many players move to each grade, and what grade change a finishing position earns.
 * GetLeaguePosition runs as a coroutine, fetching member lists and scores through
 * RmcTransactionAPI when the cache falls short. ConvertToPositionInfoList then builds one
 * PositionInfo per scored player, UpdatePosition ranks them, and UpdateGradeChange applies the
 * league-making parameters of the league's grade.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel;
using TeldaRel.Transaction;


using Landetix;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.PlayerData;



namespace Landetix.Model.RankMatch {

public static class RmcLeagueAPI {

	#region 論理的なAPI

	#region リーグメンバー情報まわり

	/// <summary>
	/// ターム開始23:00から次ターム開始22:59:59の間のいずれかの時刻をもとにしたリーグメンバー情報を取得する
	/// </summary>
	public static RmcLeagueMemberDataEntry GetLeagueInfo(int day) {
		LeagueMemberDataDao leagueMemberData = RmcDaoAPI.LeagueMemberData;
		// Returns the first cached entry whose Day matches; GetLeagueMembers treats null as no
		// league for that day.
		return leagueMemberData.GetFirstMatchedEntry<RmcLeagueMemberDataEntry>(data => data.Day == day);
	}

	public static RmcLeagueMemberDataEntry GetLeagueInfoOfTerm(int termID) {
		// Every term of the same day maps to the same day, so all of them resolve to one league
		// entry.
		int today = RmcEventPeriodAPI.GetDayOfTermID(termID);
		return GetLeagueInfo(today);
	}

	public static List<int> GetLeagueMembers(int day) {
		RmcLeagueMemberDataEntry leagueMemberData = GetLeagueInfo(day);
		// A missing entry gives an empty list rather than null, so callers can iterate without a
		// check.
		if(leagueMemberData == null) {
			return new List<int>();
		}
		return leagueMemberData.PlayerIDs;
	}

	public static List<int> GetLeagueMembersOfTerm(int termID) {
		int today = RmcEventPeriodAPI.GetDayOfTermID(termID);
		return GetLeagueMembers(today);
	}

	#endregion

	#region リーグ作成に使うパラメータまわり

	public static RmcLeagueMakingParamDataEntry GetLeagueMakingParam(uint grade) {
		return RmcDaoAPI.LeagueMakingParamData.GetFirstMatchedEntry<RmcLeagueMakingParamDataEntry>(data => data.Grade == grade);
	}

	/// <summary>
	/// 移動するグレードIDをキーとし、リーグ作成に使うパラメータから調整された
	/// 移動の必要人数を値とするディクショナリを作る
	/// </summary>
	public static Dictionary<uint, int> GetNextGradeToCapacityMapping(uint grade, int memberNum) {
	
		RmcLeagueMakingParamDataEntry param = RmcLeagueAPI.GetLeagueMakingParam(grade);
		
		Dictionary<uint, int> nextGradeLimit = new Dictionary<uint, int>();
		
		// Buckets are filled from the best promotion down (+3, +2, +1, then -1), and filling stops
		// once the running total reaches memberNum; a parameter of zero or less adds no bucket.
		// With Up3=1, Up2=2, Up1=3, Down1=2 and memberNum=10 the result is {g+3:1, g+2:2, g+1:3,
		// g-1:2, g:2}. With memberNum=5 it stops after +1 with 6 assigned, so the values can add
		// up to more than memberNum.
		int addedNum = 0;
		
		int up3 = param.Up3;
		int up2 = param.Up2;
		int up1 = param.Up1;
		int down1 = param.Down1;

		if(up3 > 0) {
			addedNum += up3;
			nextGradeLimit.Add(grade + 3, up3);
		}
		if(addedNum >= memberNum) return nextGradeLimit;

		if(up2 > 0) {
			addedNum += up2;
			nextGradeLimit.Add(grade + 2, up2);
		}
		if(addedNum >= memberNum) return nextGradeLimit;

		if(up1 > 0) {
			addedNum += up1;
			nextGradeLimit.Add(grade + 1, up1);
		}
		if(addedNum >= memberNum) return nextGradeLimit;

		if(down1 > 0) {
			addedNum += down1;
			nextGradeLimit.Add(grade - 1, down1);
		}
		if(addedNum >= memberNum) return nextGradeLimit;
		
		// Reached only when members are left over after every movement bucket; they keep the
		// current grade.
		nextGradeLimit.Add(grade, memberNum - addedNum);

		return nextGradeLimit;
	}
	#endregion

	#region ポジション、グレードの増減まわり

	public static int GetGradeChange(uint grade , uint position, int memberNum, uint point) {
		RmcLeagueMakingParamDataEntry param = GetLeagueMakingParam(grade);

		return GetGradeChange(param, position, memberNum, point);
	}

	static int GetGradeChange(
		RmcLeagueMakingParamDataEntry param, uint position, int memberNum, uint point) {
		// Without parameters every player is treated as staying on the same grade.
		if(param == null) {
			Debug.LogWarning("the league meking param is null.");
			return 0;
		}
		// Points at or below the rank-up border override position: the player drops one grade if
		// this grade has a demotion slot, and otherwise stays.
		if((float)point <= RmcParams.BorderToRankUp) {
			return param.Down1 > 0 ? -1 : 0;
		}
		// The limits are cumulative positions: with Up3=1, Up2=2, Up1=3, Down1=2 and memberNum=10
		// they are 1, 3, 6 and 9. Position 1 gets +3, 2-3 get +2, 4-6 get +1, 7-8 get 0 and 9-10
		// get -1. When Down1 is 0 the demotion limit is memberNum+1, which no position reaches.
		int diffGrade = 0;
		int up3 = param.Up3;
		int up2 = up3 + param.Up2;
		int up1 = up2 + param.Up1;
		int down1 = memberNum - param.Down1 + 1;

		if(position <= up3) {
			diffGrade = +3;
		} else if(position <= up2) {
			diffGrade = +2;
		} else if(position <= up1) {
			diffGrade = +1;
		} else if(position >= down1) {
			diffGrade = -1;
		}
		return diffGrade;
	}

	public static uint GetRequiredPositionForGradeChange(
		uint grade, int gradeChangeNum, int memberNum) {

		RmcLeagueMakingParamDataEntry param = GetLeagueMakingParam(grade);
		return GetRequiredPositionForGradeChange(param, gradeChangeNum, memberNum);
	}

	public static uint GetRequiredPositionForGradeChange(
		RmcLeagueMakingParamDataEntry leagueMakingParamData, int gradeChangeNum, int memberNum) {

		// Gives the lowest-ranked position that still earns gradeChangeNum; with the example
		// parameters above, 3, 2, 1, 0 and -1 give 1, 3, 6, 8 and 10. For 0 and -1 the result is
		// never below the promotion total. Any other value throws ArgumentException.
		uint requiredPosition = 0;

		switch(gradeChangeNum) {
			case 3:
				requiredPosition = (uint)leagueMakingParamData.Up3;
				break;
			case 2:
				requiredPosition =
					(uint)(leagueMakingParamData.Up3 + leagueMakingParamData.Up2);
				break;
			case 1:
				requiredPosition =
					(uint)(leagueMakingParamData.Up3 +
						leagueMakingParamData.Up2 + leagueMakingParamData.Up1);
				break;
			case 0:
				int next = memberNum - leagueMakingParamData.Down1;
				int noUpdate =
					leagueMakingParamData.Up3 + leagueMakingParamData.Up2 +
						leagueMakingParamData.Up1;
				requiredPosition = (uint)Mathf.Max(next, noUpdate);
				break;
			case -1:
				int prev = memberNum;
				int now =
					leagueMakingParamData.Up3 + leagueMakingParamData.Up2 +
						leagueMakingParamData.Up1;
				requiredPosition = (uint)Mathf.Max(prev, now);
				break;
			default:
				throw new System.ArgumentException(
					string.Format("Unhandled gradeChangeNum:{0}!", gradeChangeNum));
		}
		return requiredPosition;
	}

	#endregion

	#region ユーザースコアまわり

	/// <summary>
	/// Ranking record for one player in one term; Participated defaults to true and Clear restores
	/// that default.
	/// </summary>
	public class PositionInfo {
		public int PlayerID = 0;
		public uint Position = 0;
		public uint Grade = 0;
		public int DiffGrade = 0;
		public int Day = 0;
		public int TermID = 0;
		public bool IsDayTotal = false;
		public uint Point = 0;
		public long FirstBattleTime = 0;
		public bool Participated = true;

		public PositionInfo() {}

		public void Clear() {
			PlayerID = 0;
			Position = 0;
			Grade = 0;
			DiffGrade = 0;
			Day = 0;
			TermID = 0;
			IsDayTotal = false;
			Point = 0;
			FirstBattleTime = 0;
			Participated = true;
		}

		public void Copy(PositionInfo inst) {
			if(inst == null) return;
			PlayerID = inst.PlayerID;
			Position = inst.Position;
			Grade = inst.Grade;
			DiffGrade = inst.DiffGrade;
			Day = inst.Day;
			TermID = inst.TermID;
			IsDayTotal = inst.IsDayTotal;
			Point = inst.Point;
			FirstBattleTime = inst.FirstBattleTime;
			Participated = inst.Participated;
		}

		public override string ToString() {
			return string.Format(
				"[PositionInfo ID:{0} Pos:{1} Grade:{2} DiffGrade:{3} "
				+ "Day:{4} Term:{5} DayTotal:{6} Pt:{7} FirstBattle:{8} Participated:{9} ]",
				PlayerID, Position, Grade, DiffGrade, Day, TermID,
				IsDayTotal, Point, FirstBattleTime, Participated);
		}
	}

	public static IEnumerator GetLeaguePosition(
		int termID, List<PositionInfo> out_positions) {

		// Emptied first, so on an early exit the caller sees an empty list.
		out_positions.Clear();

		// ターム毎の結果表示画面でリーグメンバー情報を取得する
		// リーグメンバーが正しく取得できているか、されているか確認する
		RmcLeagueMemberDataEntry leagueInfo = GetLeagueInfoOfTerm(termID);
		// Member data is fetched again when nothing is cached for the term's day or fewer than ten
		// IDs are cached, ten being the value of RmcParams.DefaultLeagueMemberNum.
		if(leagueInfo == null || leagueInfo.PlayerIDs.Count < 10) {
			int day = RmcEventPeriodAPI.GetDayOfTermID(termID);
			IEnumerator getLeagueMemberEnumerator = RmcTransactionAPI.GetLeagueMember(
				new int[]{day}, RmcDaoAPI.LeagueMemberData);
			// Steps the nested enumerator by hand and yields null while it runs, so the caller's
			// coroutine waits for the fetch.
			while(getLeagueMemberEnumerator.MoveNext()) {
				yield return null;
			}
			leagueInfo = GetLeagueInfoOfTerm(termID);
			// Still missing after the fetch means no league for that day; the coroutine ends with
			// the list empty.
			if(leagueInfo == null) {
				Debug.LogWarning("League member data of day " + day + " isn't found. you didnt entry the day?");
				yield break;
			}
		}
		Dictionary<int, UserRankMatchScoreDataEntry> playerIDScorePair
			= new Dictionary<int, UserRankMatchScoreDataEntry>();

		IEnumerator getPlayerScoreDataEnumerator
			= RmcTransactionAPI.GetPlayerScoreData(
				leagueInfo.PlayerIDs.ToArray(), playerIDScorePair);
		while(getPlayerScoreDataEnumerator.MoveNext()) {
			yield return null;
		}

		ConvertToPositionInfoList(termID, leagueInfo.Grade, playerIDScorePair, out_positions);
	}

	public static IEnumerator GetUserPosition(int termID, PositionInfo out_userPosition) {
		// Reset first, so the caller's instance holds default values until the coroutine finishes.
		out_userPosition.Clear();
		List<PositionInfo> positionInfoList = new List<PositionInfo>();

		IEnumerator getPositionFunc = GetLeaguePosition(termID, positionInfoList);
		while(getPositionFunc.MoveNext()) {
			yield return null;
		}

		int playerID = RmcParams.SakashoPlayerID;
		PositionInfo userPositionInfo =
			positionInfoList.Find(info => info.PlayerID == playerID);
		// A player absent from the ranking gets a record marked as not participated, with only the
		// term and player ID set.
		if(userPositionInfo == null) {
			userPositionInfo = new PositionInfo();
			userPositionInfo.TermID = termID;
			userPositionInfo.PlayerID = RmcParams.SakashoPlayerID;
			userPositionInfo.Participated = false;
		}
		// The parameter cannot be reassigned for the caller, so the result is copied into the
		// instance that was passed in.
		out_userPosition.Copy(userPositionInfo);
	}

	public static List<PositionInfo> ConvertToPositionInfoList(
		int termID, uint grade, Dictionary<int, UserRankMatchScoreDataEntry> scoreData,
		List<PositionInfo> out_positions) {

		// こんな状況にはならないはず
		if(out_positions == null) {
			Debug.LogWarning("null data container is specified.");
			return new List<PositionInfo>();
		}

		// For an invalid term or missing scores the list is returned without being cleared.
		if(termID == -1 || scoreData == null) {
			Debug.LogWarning("the termID is out of event term.");
			return out_positions;
		}

		out_positions.Clear();

		int day = RmcEventPeriodAPI.GetDayOfTermID(termID);
		bool isFinalTerm = RmcEventPeriodAPI.IsFinalTermOfTheDay(termID);

		// Only players present in scoreData get a record, so the league size used for grade
		// changes counts scored players only.
		foreach(KeyValuePair<int, UserRankMatchScoreDataEntry> kvp in scoreData) {
			UserRankMatchScoreDataEntry userScore = kvp.Value;

			PositionInfo pInfo = new PositionInfo();
			// return data of sakashoapi
			pInfo.PlayerID = kvp.Key;
			pInfo.Grade = grade;
			pInfo.Day = day;
			pInfo.TermID = termID;
			pInfo.IsDayTotal = isFinalTerm;
			// The final term of a day ranks by the day total and other terms by the term total;
			// IsDayTotal records which.
			pInfo.Point = isFinalTerm ? userScore.GetDayTotalPoint(day) : userScore.GetTermTotalPoint(termID);
			pInfo.FirstBattleTime = userScore.GetFirstBattleTime(day);
			pInfo.Participated = true;

			out_positions.Add(pInfo);
		}

		// Order matters: UpdateGradeChange reads the positions that UpdatePosition assigns.
		UpdatePosition(out_positions);
		UpdateGradeChange(grade, out_positions);

		return out_positions;
	}

	public static int PositionSort(PositionInfo a, PositionInfo b) {
		// pointでの比較
		if(a.Point != b.Point) {
			return (a.Point > b.Point) ? -1 : 1;
		}

		// battle started timeでの比較
		if(a.FirstBattleTime != b.FirstBattleTime) {
			if(a.FirstBattleTime == 0) return 1;
			if(b.FirstBattleTime == 0) return -1;
			return a.FirstBattleTime < b.FirstBattleTime ? -1 : 1;
		}

		// sakasho IDでの比較
		return a.PlayerID < b.PlayerID ? -1 : 1;
	}

	public static List<PositionInfo> UpdatePosition(List<PositionInfo> out_positions) {
		// sort by point
		out_positions.Sort(PositionSort);

		// positionを更新
		for(int i = 0; i < out_positions.Count; ++i) {
			// Positions are 1-based and unique, so PositionSort alone settles ties.
			out_positions[i].Position = (uint)(i + 1);
		}
		return out_positions;
	}

	public static List<PositionInfo> UpdateGradeChange(uint grade, List<PositionInfo> out_positions) {

		// Parameters are looked up once; if none exist, every DiffGrade is 0 and a warning is
		// logged for each player.
		RmcLeagueMakingParamDataEntry param = GetLeagueMakingParam(grade);

		int memberNum = out_positions.Count;

		foreach(PositionInfo pInfo in out_positions) {
			pInfo.DiffGrade =
				GetGradeChange(param, pInfo.Position, memberNum, pInfo.Point);
		}
		return out_positions;
	}

	#endregion

	#endregion

}
}
