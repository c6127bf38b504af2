/*
 * A static facade over RmcDaoAPI.SessionData. Each property reads or writes one session field, and
 * enum values are stored as int and cast back. InitializeSession resets the checkpoint and battle
 * state through ClearSessionState and also zeroes the round points and the enemy retreat time;
 * ClearSessionState alone leaves those two untouched. FixAcquiredPointInRound credits the round's
 * points to RmcPointAPI.AddTermPoint only when the given time falls on the session term's event
 * day and is not past that day's point-gathering limit. It zeroes the round points whether or not
 * they were credited. The retreat helpers compare a device time with the stored retreat time.
 */
using System;
using Landetix.Dao;
using Landetix.Dao.ImmutableDao;
using Landetix.HadoopLogs;

namespace Landetix.Model.RankMatch {
	/// <summary>
	/// ランクマッチのセッションデータ周り処理用のアダプタ
	/// </summary>
	public static class RmcSessionAPI {
		/// <summary>
		/// セッション情報を初期化します。
		/// </summary>
		public static void InitializeSession() {
			// Other session fields such as SpotID, IsRival and TermID are not reset here.
			ClearSessionState();
			AcquiredPoint = 0;
			EnemyRetreatTime = 0;
		}

		/// <summary>
		/// バトルセッションの状態のみを初期化します。
		/// </summary>
		public static void ClearSessionState() {
			CheckPoint = RmcSessionCheckPoint.Entrance;
			BattleState = RmcBattleState.NotInRound;
		}
	
		/// <summary>
		/// バトルの状態
		/// </summary>
		/// <value>ﾊﾞﾄﾙｽﾃｰﾄ</value>
		public static RmcBattleState BattleState {
			// The stored int is cast back without validation, so an unexpected stored number
			// becomes an enum value with no named member.
			get { return (RmcBattleState)RmcDaoAPI.SessionData.BattleState; }
			set { RmcDaoAPI.SessionData.BattleState = (int)value; }
		}

		/// <summary>
		/// 戦闘の勝敗結果（API側で勝敗を通知されるので、その時の結果を格納して使う）
		/// </summary>
		/// <value>戦闘の勝敗結果</value>
		public static RmcBattleResult BattleResult {
			get { return (RmcBattleResult)RmcDaoAPI.SessionData.BattleResult; }
			set { RmcDaoAPI.SessionData.BattleResult = (int)value; }
		}

		/// <summary>
		/// 現在のｽﾎﾟｯﾄ
		/// </summary>
		/// <value>現在のｽﾎﾟｯﾄｽﾃｰﾄ</value>
		public static uint SpotID {
			get { return RmcDaoAPI.SessionData.SpotID; }
			set { RmcDaoAPI.SessionData.SpotID = value; }
		}

		/// <summary>
		/// 現在終戦であるかどうか判定する
		/// </summary>
		/// <value><c>true</c> 5場所目 <c>false</c> その他場所</value>
		public static bool IsFinalBattle {
			// Spot 5 is the last of the five spots that RmcPointAPI assigns points to.
			get { return (SpotID == 5); }
		}

		/// <summary>
		/// ライバルフラグ
		/// </summary>
		/// <value><c>true</c> 現在戦っているのはライバル <c>false</c> 現在戦っているのは普通のバトル</value>
		public static bool IsRival {
			get { return RmcDaoAPI.SessionData.IsRival; }
			set { RmcDaoAPI.SessionData.IsRival = value; }
		}

		/// <summary>
		/// フィーバー状態
		/// </summary>
		/// <value>現在のフィーバー状態</value>
		public static RmcFeverState FeverState {
			get { return (RmcFeverState)RmcDaoAPI.SessionData.FeverState; }
			set { RmcDaoAPI.SessionData.FeverState = (int)value; }
		}

		/// <summary>
		/// ブーストフラグ
		/// </summary>
		/// <value><c>true</c> IsBoost <c>false</c> NotIsBoost.</value>
		public static bool IsBoost {
			get { return RmcDaoAPI.SessionData.IsBoost; }
			set { RmcDaoAPI.SessionData.IsBoost = value; }
		}

		/// <summary>
		/// 現在の処理経過地点
		/// </summary>
		/// <value>処理経過地点</value>
		public static RmcSessionCheckPoint CheckPoint {
			get { return (RmcSessionCheckPoint)RmcDaoAPI.SessionData.CheckPoint; }
			set { RmcDaoAPI.SessionData.CheckPoint = (int)value; }
		}

		/// <summary>
		/// シェア投稿後のリザルトに進むか、バトル編成に戻るか判別するフラグ
		/// </summary>
		/// <value>スキップ判定</value>
		public static bool IsSkipBattle {
			get { return RmcDaoAPI.SessionData.IsSkipBattle; }
			set { RmcDaoAPI.SessionData.IsSkipBattle = value; }
		}
		/// <summary>
		/// リプレイ視聴モード
		/// </summary>
		/// <value>リプレイ視聴フラグ</value>
		public static bool IsReplay {
			get { return RmcDaoAPI.SessionData.IsReplay; }
			set { RmcDaoAPI.SessionData.IsReplay = value; }
		}

		/// <summary>
		/// 選択した編成ID
		/// </summary>
		/// <value>編成ID</value>
		public static byte DeckID {
			get { return RmcDaoAPI.SessionData.DeckID; }
			set { RmcDaoAPI.SessionData.DeckID = value; }
		}

		/// <summary>
		/// 指定したサーバに送られる情報が使用するユニットID
		/// </summary>
		/// <value>ユニットID</value>
		/// @exception 1と2以外の値を指定するとExceptionを投げます
		public static byte UnitID {
			get { return RmcDaoAPI.SessionData.UnitID; }
			set {
				// Any value other than 1 or 2 throws before writing, so the stored value stays
				// unchanged.
				if(value != 1 && value != 2) {
					throw new Exception("UnitID need to be 1 or 2");
				}
				RmcDaoAPI.SessionData.UnitID = value;
			}
		}

		/// <summary>
		/// 戦闘開始時にデバイスから取得した時刻
		/// </summary>
		/// <value>開始時刻</value>
		public static long StartBattleTime {
			get { return RmcDaoAPI.SessionData.StartBattleTime; }
			set { RmcDaoAPI.SessionData.StartBattleTime = value; }
		}

		/// <summary>
		/// 今バトルで獲得したポイント
		/// </summary>
		/// <value>ポイント</value>
		public static uint AcquiredPoint {
			// Maps to the PointInRound field in session data.
			get { return RmcDaoAPI.SessionData.PointInRound; }
			set { RmcDaoAPI.SessionData.PointInRound = value; }
		}

		/// <summary>
		/// バトルを通して獲得したポイントが指定した時間内に獲得されたものに修正します。
		/// </summary>
		/// @exception 呼び出す場合は必ずキューに入れて逐次処理してください。
		/// @param[in] time 補正に使用するデバイスが取得した現在時刻[秒]
		/// @return 修正された場合true、修正されなかった場合false
		public static bool FixAcquiredPointInRound(long time) {
			// AcquiredPoint is unsigned, so this only catches 0; it is set to 0 again and nothing
			// is credited.
			if(AcquiredPoint <= 0) {
				Debug.Log("AcquiredPoint is less equal zero. dont need to fix the point.");
				AcquiredPoint = 0;
				return false;
			}

			// Prefers the period being fought at time and falls back to the event period that
			// contains time.
			RmcEventPeriodDataEntry term = RmcEventPeriodAPI.GetFightingPeriod(time);
			if(term == null) {
				term = RmcEventPeriodAPI.GetEventPeriod(time);
			}

			// 現在時刻が、現在戦っているD-Termに1-Turnが設定されているか？
			if(term == null) {
				Debug.LogWarning("the time is out of event term. time:" + DateUtil.UnixTimeToLocalDateTime(time));
				AcquiredPoint = 0;
				return false;
			}

			// 現在戦っているタームのDayは、指定したDayか？
			if(term.Day != RmcEventPeriodAPI.GetDayOfTermID(TermID)) {
				Debug.LogWarning("the event day of the specified time isnt equal to the time of session term ID");
				AcquiredPoint = 0;
				return false;
			}

			// 終戦終了処理
			long limitTime = RmcEventPeriodAPI.PointGatheringTimeForTheDay(term.Day);
			// A time exactly at the limit is still accepted; any later time discards the points.
			if(time > limitTime) {
				Debug.LogWarning(string.Format("Current {0} is over the limit time {1}. ",
					DateUtil.UnixTimeToLocalDateTime(time), DateUtil.UnixTimeToLocalDateTime(limitTime))
				);
				AcquiredPoint = 0;
				return false;
			}

			// The points go to the term found from time, which can differ from the session TermID
			// within the same day.
			RmcPointAPI.AddTermPoint(term.TermID, AcquiredPoint);

			// Clearing after crediting makes a repeated call return false without adding the
			// points twice.
			AcquiredPoint = 0;

			return true;
		}

		/// <summary>
		/// 強襲開始時に設定される敵が逃げる時刻
		/// </summary>
		/// <value>敵の脱走時刻</value>
		public static long EnemyRetreatTime {
			get { return RmcDaoAPI.SessionData.EnemyRetreatTime; }
			set { RmcDaoAPI.SessionData.EnemyRetreatTime = value; }
		}

		/// <summary>
		/// 指定した時刻に敵が逃げているかどうかを判別する
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public static bool CheckEnemyRetreated(long time) {
			// Outside a round, this never reports a retreat, whatever the time.
			if(BattleState == RmcBattleState.NotInRound) {
				return false;
			}
			// A time equal to the retreat time already counts as retreated.
			return (time >= RmcDaoAPI.SessionData.EnemyRetreatTime);
		}

		public static long GetRemainingTimeUntilEnemyReterat(long time) {
			long remaining = EnemyRetreatTime - time;
			// Clamped at zero. Example: retreat at 1000 and time 900 give 100; time 1200 gives 0.
			remaining = (remaining >= 0 ? remaining : 0);
			return remaining;
		}

		/// <summary>
		/// 戦闘情報を管理するためのID（ターム）
		/// </summary>
		/// <value>ターム</value>
		public static int TermID {
			get { return RmcDaoAPI.SessionData.TermID; }
			set { RmcDaoAPI.SessionData.TermID = value; }
		}

		/// <summary>
		/// ﾛﾋﾞｰにて最後に確認したﾗﾝｸ
		/// </summary>
		/// <value>最後に確認した順位</value>
		public static uint LastCheckedPosition {
			get { return RmcDaoAPI.SessionData.LastCheckedPosition; }
			set { RmcDaoAPI.SessionData.LastCheckedPosition = value; }
		}

		/// <summary>
		/// 最後にアクセスが行われた時刻
		/// </summary>
		/// <value>最後にアクセスを行った日時</value>
		public static long LastAccessTime {
			get { return RmcDaoAPI.SessionData.LastAccessTime; }
			set { RmcDaoAPI.SessionData.LastAccessTime = value; }
		}

		/// <summary>
		/// 現在開催中のｲﾍﾞﾝﾄ
		/// </summary>
		/// <value>イベントID</value>
		public static int EventID {
			get { return RmcDaoAPI.SessionData.EventID; }
			set { RmcDaoAPI.SessionData.EventID = value; }
		}

		/// <summary>
		/// 最後にｴﾝﾄﾗﾝｽ画面にｱｸｾｽした時刻
		/// </summary>
		/// <returns>最後にアクセスした時刻</returns>
		public static long LastAccessEntranceTime {
			get { return RmcDaoAPI.SessionData.LastAccessEntranceTime; }
			set { RmcDaoAPI.SessionData.LastAccessEntranceTime = value; }
		}

		/// <summary>
		/// １ラウンドに消費したバトルパワー数
		/// </summary>
		/// <returns></returns>
		public static int TotalBattlePowerUsedInRound {
			get { return RmcDaoAPI.SessionData.TotalBattlePowerUsedInRound; }
			set { RmcDaoAPI.SessionData.TotalBattlePowerUsedInRound = value; }
		}

		/// <summary>
		/// ﾏｯﾁﾝｸﾞ終了フラグ
		/// </summary>
		/// <returns></returns>
		public static bool IsMatchingFinished {
			get { return RmcDaoAPI.SessionData.IsMatchingFinished; }
			set { RmcDaoAPI.SessionData.IsMatchingFinished = value; }
		}

		/// <summary>
		/// ﾎﾞｰﾏﾙのﾏｽﾀｰﾃﾞｰﾀを更新した時刻
		/// </summary>
		/// <returns>バトル情報のデータを更新した時刻</returns>
		public static long LastUpdateBoumaruMasterTime {
			get { return RmcDaoAPI.SessionData.LastUpdateBoumaruMasterTime; }
			set { RmcDaoAPI.SessionData.LastUpdateBoumaruMasterTime = value; }
		}

		/// <summary>
		/// ﾕｰｻﾞｰﾗﾝｸﾃﾞｰﾀを更新した時刻
		/// </summary>
		/// <returns>リーグ情報のデータを取得した時刻</returns>
		public static long LastUpdateUserGradeTime {
			get { return RmcDaoAPI.SessionData.LastUpdateUserGradeTime; }
			set { RmcDaoAPI.SessionData.LastUpdateUserGradeTime = value; }
		}

		public static string GetString() {
			// Only the battle state and the checkpoint are included in this string.
			return string.Format("BattleState:{0}\nCheckPoint:{1}", BattleState, CheckPoint);
		}
	}
}
