/*
 * Handles rank match points in two ways. It reads and updates the per-term and per-day totals
 * stored in RmcDaoAPI.ScoreData, and it works out from RmcParams constants how many points a
 * battle at spots 1 to 5 is worth. AddTermPoint adds the same amount to every period returned from
 * termID onward, then copies the day's final-term total into that day's total. SetTermPoint
 * overwrites a single term and copies it into the day total only when that term is the day's final
 * one. AcquiredPoint combines its flags and the base points into win and loss figures through
 * overridable properties, and GetBattlePoint and GetBattlePoints use it to build the BattlePoint
 * values shown on the battle screen.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;

namespace Landetix.Model.RankMatch {
	/// <summary>
	/// ﾗﾝｸﾏｯﾁのポイント周り処理のAPI
	/// </summary>
	public static class RmcPointAPI {
		#region 累計ポイント処理

		/// <summary>
		/// 指定されたタームの累計得点を返す
		/// </summary>
		/// <param name="termID"></param>
		/// <returns></returns>
		public static uint GetTermTotalPoint(int termID) {
			// Returns the stored cumulative value as it is; termID is not checked against the
			// period table here.
			return RmcDaoAPI.ScoreData.GetTermTotalPoint(termID);
		}

		/// <summary>
		/// 指定された日付の累計得点を返す
		/// </summary>
		/// <param name="day"></param>
		/// <returns></returns>
		public static uint GetDayTotalPoint(int day) {
			return RmcDaoAPI.ScoreData.GetDayTotalPoint(day);
		}

		/// <summary>
		/// 指定したターン以降のターンのポイントをすべて加算する
		/// </summary>
		/// <param name="termID"></param>
		/// <param name="point"></param>
		public static void AddTermPoint(int termID, uint point) {
			Dao.PlayerData.UserRankMatchScoreDataEntry data = RmcDaoAPI.ScoreData;

			// ターム内のポイントを加算
			List<RmcEventPeriodDataEntry> termRecords = RmcEventPeriodAPI.GetEventPeriodsAfterTermID(termID, true);
			foreach(RmcEventPeriodDataEntry record in termRecords) {
				uint newPoint = data.GetTermTotalPoint(record.TermID) + point;
				data.SetTermTotalPoint(record.TermID, newPoint);
			}

			// その日のターム結果を加算
			RmcEventPeriodDataEntry dayResultRecord = RmcEventPeriodAPI.GetFinalPeriodOfTheDay(RmcEventPeriodAPI.GetDayOfTermID(termID));
			if(dayResultRecord != null) {
				int day = dayResultRecord.Day;
				int newTermID = dayResultRecord.TermID;
				data.SetDayTotalPoint(day, data.GetTermTotalPoint(newTermID));	// 最新のターム結果をセット
			}
		}

		/// <summary>
		/// 指定したターンのポイントを指定した値に設定する
		/// </summary>
		/// <param name="termID"></param>
		/// <param name="point"></param>
		public static void SetTermPoint(int termID, uint point) {
			// An unknown termID with no period record writes nothing.
			RmcEventPeriodDataEntry record = RmcEventPeriodAPI.GetEventPeriodOfTermID(termID);
			if(record != null) {
				RmcDaoAPI.ScoreData.SetTermTotalPoint(termID, point);

				// Only an overwrite of the day's final term reaches the day total; overwriting an
				// earlier term leaves the day total unchanged.
				if(RmcEventPeriodAPI.IsFinalTermOfTheDay(termID)) {
					RmcDaoAPI.ScoreData.SetDayTotalPoint(record.Day, point);
				}
			}
		}

		#endregion 累計ポイント処理

		#region 獲得ポイント計算処理

		/// <summary>
		/// 基礎獲得ポイントを取得する
		/// </summary>
		/// <param name="spotID"></param>
		/// <returns></returns>
		public static int GetPointOfSpot(uint spotID) {
			uint point = 0;
			// Spots 1 to 5 map to their own constants. Any other ID logs a warning and yields 0,
			// which also makes the rival and fever bonuses derived from it 0.
			switch(spotID) {
				case 1: point = RmcParams.BattlePoint1st; break;
				case 2: point = RmcParams.BattlePoint2nd; break;
				case 3: point = RmcParams.BattlePoint3rd; break;
				case 4: point = RmcParams.BattlePoint4th; break;
				case 5: point = RmcParams.BattlePoint5th; break;
				default:
					Debug.LogWarning("Invalid spot id is specified. spotID:" + spotID);
					point = 0; break;
			}
			return (int)point;
		}

		/// <summary>
		/// ライバル戦時のボーナスポイントを取得する
		/// </summary>
		/// <param name="spotID"></param>
		/// <returns></returns>
		public static int GetRivalBonusPoint(uint spotID) {
			// The bonus is the base times the normal-time rate, truncated by the int cast.
			// Example: with base 100 and a rate of 0.5, the result is 50.
			return (int)(GetPointOfSpot(spotID) * RmcParams.BonusPointRateInNormalTime);
		}

		/// <summary>
		/// フィーバータイム時のボーナスポイントを取得する
		/// </summary>
		/// <param name="spotID"></param>
		/// <returns></returns>
		public static int GetFeverTimeBonusPoint(uint spotID) {
			int point = GetPointOfSpot(spotID);

			// Each product is truncated on its own, and only the difference is returned, so the
			// fever bonus is the extra on top of the normal rival bonus. Example: with base 100,
			// normal rate 0.5 and fever rate 1.5, the result is 150 - 50 = 100.
			int normal = (int)(point * RmcParams.BonusPointRateInNormalTime);
			int fever = (int)(point * RmcParams.BonusPointRateInFeverTime);

			return fever - normal;
		}

		/// <summary>
		/// 終戦勝利時に獲得できるボーナスポイントを取得する
		/// </summary>
		/// <returns></returns>
		public static int GetDefeatFinalOpponentBonus() {
			// A flat amount that is the same for every spot.
			return (int)RmcParams.BonusPointDefeatFinalOpponent;
		}

		/// <summary>
		/// 敗北時に没収されるポイントを計算する
		/// </summary>
		/// <returns></returns>
		public static int GetFaultPointOnLose(int totalAcquired) {
			// The forfeit is the total times the defeat rate, truncated. Example: 200 at 0.3 gives
			// 60.
			return (int)(totalAcquired * RmcParams.LosePointRateWhenDefeated);
		}

		#endregion 獲得ポイント計算処理

		#region ポイント取得処理

		/// <summary>
		/// 獲得ポイントの情報を払い出します
		/// </summary>
		public class AcquiredPoint {
			/// <summary>
			/// Defaults to spot 1, so a fresh instance yields spot 1's base points.
			/// </summary>
			public uint SpotID = 1;								// ｽﾎﾟｯﾄ番号
			public bool IsFinalOpponent = false;		// 終戦フラグ
			public bool IsFeverTime = false;				// フィーバーフラグ
			public bool IsRival = false;						// ライバルフラグ

			/// <summary>
			/// Returned through CurrentPoint, which every win and loss total below starts from.
			/// </summary>
			public int Acquired = 0;								// 獲得ポイント

			public virtual int CurrentPoint {
				get { return this.Acquired; }
			}

			/// <summary>
			/// 撃破により獲得したポイント
			/// </summary>
			public virtual int DefeatBonus {
				get { return RmcPointAPI.GetPointOfSpot(this.SpotID); }
			}

			/// <summary>
			/// ライバルを倒したときに獲得するポイント
			/// </summary>
			public virtual int RivalBonus {
				// Only rivals give this bonus.
				get { return this.IsRival ? RmcPointAPI.GetRivalBonusPoint(this.SpotID) : 0; }
			}

			/// <summary>
			/// フィーバータイム時に獲得するポイント
			/// </summary>
			public virtual int FeverTimeBonus {
				// Both flags are required: fever time against a non-rival opponent gives 0.
				get { return this.IsRival && this.IsFeverTime ? RmcPointAPI.GetFeverTimeBonusPoint(this.SpotID) : 0; }
			}

			/// <summary>
			/// 今回の勝利で獲得できるポイント
			/// </summary>
			public virtual int TotalWon {
				// Example: current 300, base 100, rival 50, fever 100 and no final-opponent bonus
				// give 550.
				get { return this.CurrentPoint + this.DefeatBonus + this.RivalBonus + this.FeverTimeBonus + this.DefeatFinalOpponentBonus; }
			}

			/// <summary>
			/// その日の終戦に勝利したときのボーナスポイント
			/// </summary>
			public virtual int DefeatFinalOpponentBonus {
				get { return this.IsFinalOpponent ? RmcPointAPI.GetDefeatFinalOpponentBonus() : 0; }
			}

			/// <summary>
			/// 今回の敗北で失ってしまうポイント
			/// </summary>
			public virtual int TotalLost {
				// Subtracts the forfeited share from the current points. With 200 points and a
				// forfeit of 60, this returns 140.
				get { return this.CurrentPoint - this.LostForDefeat; }
			}

			/// <summary>
			/// 撃破により没収されるポイント
			/// </summary>
			public virtual int LostForDefeat {
				get { return RmcPointAPI.GetFaultPointOnLose(this.CurrentPoint); }
			}

			public override string ToString() {
				return string.Format("[AcquiredPoint: Current={0}, Defeat={1}, Fever={2}, Rival={3}, Final={4}, LostForDefeat={5}, TotalWin={6}, TotalLose={7}]", CurrentPoint, DefeatBonus, FeverTimeBonus, RivalBonus, DefeatFinalOpponentBonus, LostForDefeat, TotalWon, TotalLost);
			}
		}

		/// <summary>
		/// Battle画面上で表示する情報を払い出します
		/// </summary>
		public class BattlePoint {
			public int Base = 0;				// 通常撃破で獲得できるポイント量
			public int RivalBonus = 0;		// ライバルボーナスで獲得できるポイント量
			public int FeverTimeBonus = 0;	// フィーヴァータイムボーナスで獲得できるポイント量

			public int Total {
				// BattlePoint has no final-opponent field, so Total is only base plus rival plus
				// fever.
				get { return this.Base + this.FeverTimeBonus + this.RivalBonus; }
			}
		}

		/// <summary>
		/// 該当ｽﾎﾟｯﾄの獲得できるポイントを取得する
		/// </summary>
		/// <param name="spotID"></param>
		/// <param name="bFeverTime"></param>
		/// <param name="bRival"></param>
		/// <returns></returns>
		public static BattlePoint GetBattlePoint(uint spotID, bool bFeverTime = false, bool bRival = false) {
			// A temporary object used only for its property calculations. Acquired and
			// IsFinalOpponent keep their defaults, so neither current points nor the final bonus
			// enter the result.
			AcquiredPoint popup = new AcquiredPoint();
			popup.SpotID = spotID;
			popup.IsRival = bRival;
			popup.IsFeverTime = bFeverTime;

			return new BattlePoint() {
				Base = popup.DefeatBonus,
				RivalBonus = popup.RivalBonus,
				FeverTimeBonus = popup.FeverTimeBonus
			};
		}

		/// <summary>
		/// ｽﾎﾟｯﾄ1-5のポイント情報を取得する
		/// </summary>
		/// <param name="opponents"></param>
		/// <param name="bFeverTime"></param>
		/// <returns></returns>
		public static Dictionary<uint, BattlePoint> GetBattlePoints(Dictionary<uint, RmcOpponentModel> opponents, bool bFeverTime) {
			Dictionary<uint, BattlePoint> dic = new Dictionary<uint, BattlePoint>();
			// All five spots must be present or an exception is thrown partway through. Keys
			// outside 1 to 5 in opponents are ignored.
			for(uint spotID = 1; spotID <= 5; spotID++) {
				if(!opponents.ContainsKey(spotID)) {
					throw new Exception(string.Format("opponents does not contain Key SpotID:{0}", spotID));
				}
				RmcOpponentModel opponent = opponents[spotID];

				// Rival status comes from each spot's opponent, while the fever flag is the same
				// for all spots.
				BattlePoint bp = GetBattlePoint(spotID, bFeverTime, opponent.IsRival);

				dic.Add(spotID, bp);
			}

			return dic;
		}

		#endregion ポイント取得処理
	}
}
