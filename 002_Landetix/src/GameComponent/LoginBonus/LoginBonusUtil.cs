/*
 * Static helpers that compare Unix-second timestamps, converted to local time through DateUtil,
 * with the daily reset hour read from GlobalConfig.
 */
using GlobalConfig = Landetix.GameComponent.Common.GlobalConfig;


namespace Landetix.GameComponent.LoginBonus {
	/// <summary>
	/// ログインボーナス関連のUtilitiyクラス
	/// </summary>
	public class LoginBonusUtil {
		/// <summary>
		/// リセット時刻
		/// </summary>
		public static readonly int ResetTime = (int) GlobalConfig.LoginBonusResetAt;
		
		/// <summary>
		/// 最後のログインボーナスを受け取った時刻と現在時刻を比較して、本日分をすでに受け取っているかどうか判定する
		/// </summary>
		/// <returns>本日分をすでに受け取っているかどうか</returns>
		/// <param name="lastLoginBonusSec">最後のログインボーナスを受け取った時刻</param>
		/// <param name="currentUnixTimeSec">現在の時刻</param>
		public static bool IsShownToday(long lastLoginBonusSec, long currentUnixTimeSec) {
			var lastLoginBonusDateTime = DateUtil.UnixTimeToLocalDateTime(lastLoginBonusSec);
			
			// Finds the latest reset at or before the last receipt. For example, with ResetTime 4,
			// a receipt at 02:00 on day 10 gives 04:00 on day 9, and a receipt at 05:00 on day 10
			// gives 04:00 on day 10.
			var startLoginBonusDateTime = (lastLoginBonusDateTime.Hour >= LoginBonusUtil.ResetTime) ?
				DateUtil.StartDateTimeOfUnixTimeWithLocalTime(lastLoginBonusSec).AddHours(LoginBonusUtil.ResetTime) : //最後に受け取った時刻 >= リセット用の時刻、ならば、最後に受け取った時刻の当日の当該時刻
					DateUtil.StartDateTimeOfUnixTimeWithLocalTime(lastLoginBonusSec).AddDays(-1).AddHours(LoginBonusUtil.ResetTime); //最後に受け取った時刻 < リセット用の時刻、ならば最後に受け取った時刻の前日の当該時刻
			var nextLoginBonusDateTime = startLoginBonusDateTime.AddDays(1); //リセット時刻by前日 + 1day
			// True while the current time has not passed the next reset; a current time equal to
			// the reset still counts as already shown today.
			return nextLoginBonusDateTime.CompareTo(DateUtil.UnixTimeToLocalDateTime(currentUnixTimeSec)) >= 0
;		}
		
		/// <summary>
		/// ログインボーナスのリセット時刻が正しく設定されているかを判定する
		/// </summary>
		public static bool IsCorrectResetTime(long resetAt) {
			// Only the local hour is compared, so any minutes or seconds within that hour pass.
			return DateUtil.UnixTimeToLocalDateTime(resetAt).Hour == ResetTime;
		}
	}
}
