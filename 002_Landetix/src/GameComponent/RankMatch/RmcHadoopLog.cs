/*
 * Builds and sends three kinds of rank match log record: opponent listing, single battle and round
 * end. Each send method combines the shared base parameters from GetBaseLogParams with its own
 * parameter object, writes the record to the Unity console, then calls Send. Values are read from
 * the current session, save data and global data cache at call time. Each method must therefore be
 * called while that state still describes the battle or round being logged.
 */
using UnityEngine;
using Landetix.HadoopLogs;
using Landetix.Model.RankMatch;
using Landetix.Dao.ImmutableDao;
using System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch {
	public static class RmcHadoopLog {

		/// <summary>
		/// 対戦予定敵情報の通知ログを出力
		/// </summary>
		public static void SendListingLog() {
			#region 送信データパラメーター
			RankMatchLogBase.BaseLogParams baseParams = GetBaseLogParams();
			RankMatchListingLog.ListingLogParams param = new RankMatchListingLog.ListingLogParams();
			// Opponents are read by index 1 to 5, and their strengths are truncated to int.
			param.Enemy1Score = (int)RmcGlobalDataCache.Instance.Opponent(1).MainUnitStrength;
			param.Enemy2Score = (int)RmcGlobalDataCache.Instance.Opponent(2).MainUnitStrength;
			param.Enemy3Score = (int)RmcGlobalDataCache.Instance.Opponent(3).MainUnitStrength;
			param.Enemy4Score = (int)RmcGlobalDataCache.Instance.Opponent(4).MainUnitStrength;
			param.Enemy5Score = (int)RmcGlobalDataCache.Instance.Opponent(5).MainUnitStrength;
			#endregion

			// ログ商種の作成
			RankMatchListingLog log = new RankMatchListingLog();
			log.SetParam(baseParams);
			log.SetParam(param);

			Debug.Log("------------- " + log.ToString() + " --------------");

			// はだーぷぅ～
			log.Send();
		}

		/// <summary>
		/// バトルログを出力
		/// UnitModel.HP()はバトル開始時点だと　現在HP - ダメージ量　になっており
		/// バトル結果画面表示時点だと　現在HP　 になってるので要注意
		/// </summary>
		/// <param name="beginHP">バトル開始時点でのHP</param>
		/// <param name="endHP">バトル終了時点でのHP</param>
		/// <param name="comboSkill">コンボスキル</param>
		public static void SendBattleLog(int beginHP, int endHP, string comboSkill) {
			#region 送信データパラメーター
			RankMatchLogBase.BaseLogParams baseParams = GetBaseLogParams();
			RankMatchBattleLog.BattleLogParams param = new RankMatchBattleLog.BattleLogParams();
			// Flags become 1 or 0, and Result is 1 only for a win, so any other outcome logs 0.
			param.StreakID = (int)RmcSessionAPI.SpotID;
			param.BeginLife = beginHP;
			param.EndedLife = endHP;
			param.IsRival = RmcSessionAPI.IsRival ? 1 : 0;
			param.Result = RmcSessionAPI.BattleResult == RmcBattleResult.Win ? 1 : 0;
			param.IsSkipBattle = RmcSessionAPI.IsSkipBattle ? 1 : 0;
			param.ComboSkill = comboSkill;
			#endregion

			// ログ商種の作成
			RankMatchBattleLog log = new RankMatchBattleLog();
			log.SetParam(baseParams);
			log.SetParam(param);

			Debug.Log("------------- " + log.ToString() + " --------------");

			// はだーぷぅ～
			log.Send();
		}

		/// <summary>
		/// ラウンドログを出力
		/// 連勝中止以外はそのラウンドで記録したポイントを渡す
		/// 連勝中止の場合はラウンド番号は０で送る
		/// </summary>
		public static void SendRoundLog(uint acquiredPoint, bool isTimeout) {
			#region 送信データパラメーター
			RankMatchLogBase.BaseLogParams baseParams = GetBaseLogParams();
			RankMatchRoundLog.RoundLogParams param = new RankMatchRoundLog.RoundLogParams();
			param.EndedStreakID = (int)RmcSessionAPI.SpotID;
			// Timeout takes precedence and logs 1 whatever the battle result. Otherwise a win is
			// 3, a retreat 2 and anything else 0. Example: a retreat with isTimeout false logs 2
			// and the name at index 2.
			param.Result = isTimeout ? 1 : (RmcSessionAPI.BattleResult == Landetix.Model.RankMatch.RmcBattleResult.Win) ?
				3 : (RmcSessionAPI.BattleResult == Landetix.Model.RankMatch.RmcBattleResult.Retreat) ?
					2 : 0;
			// ResultNameArray is indexed by the code, so it needs at least four entries.
			param.ResultName = RankMatchRoundLog.ResultNameArray[param.Result];
			param.UseBp = 1;
			param.Burn = (int)RmcSessionAPI.TotalBattlePowerUsedInRound;
			param.IsRival = RmcSessionAPI.IsRival ? 1 : 0;
			param.GetPoint = (int)acquiredPoint;
			#endregion

			// ログ商種の作成
			RankMatchRoundLog log = new RankMatchRoundLog();
			log.SetParam(baseParams);
			log.SetParam(param);

			Debug.Log("------------- " + log.ToString() + " --------------");

			// はだーぷぅ～
			log.Send();
		}

		/// <summary>
		/// 変更箇所は環境を設定しているstaticプロパティ
		/// それらのプロパティから取得できる値を設定する
		/// </summary>
		/// <returns>ハドループ送信専用のパラメータ</returns>
		public static RankMatchLogBase.BaseLogParams GetBaseLogParams() {
			RankMatchLogBase.BaseLogParams param = new RankMatchLogBase.BaseLogParams();
			param.EventID = RmcSystemAPI.EventID;
			param.TermID = RmcSessionAPI.TermID;
			// The class name falls back to an empty string when the save data has no grade master
			// entry.
			param.TempClassID = (int)RmcDaoAPI.UserSaveData.Grade;
			param.TempClassName = (RmcDaoAPI.UserSaveData.GradeMasterEntry != null) ? RmcDaoAPI.UserSaveData.GradeMasterEntry.Name : string.Empty;
			param.StartRating = (int)RmcDaoAPI.MainUnitData.MainUnitStrength;

			RmcLeagueMemberDataEntry leagueEntry = RmcLeagueAPI.GetLeagueInfoOfTerm(RmcSessionAPI.TermID);
			// When there is no league entry for the term, league 0 is logged.
			if (leagueEntry == null) {
				param.LeagueID = 0;
			} else {
				param.LeagueID = leagueEntry.LeagueID;
			}
			
			// カンマ区切りでUnitモデルからCharaに変更
			Dictionary<byte, IRmcUnitModel> dict = RmcGlobalDataCache.Instance.UserUnits(RmcSessionAPI.DeckID);
			// Every character of every unit in the deck is appended to each list in the same pass.
			// The lists therefore line up by position, even though dictionary order is not
			// defined.
			foreach (IRmcUnitModel unit in dict.Values) {
				foreach (IRmcCharacterModel chara in unit.Characters.Values) {
					param.UseMainObjID = param.UseMainObjID + chara.CharacterID + ",";
					param.UseMainObjRarity = param.UseMainObjRarity + chara.Rarity + ",";
					param.UseMainObjLv = param.UseMainObjLv + chara.GetLevelOfExp(chara.CharacterExp) + ",";
					param.UseMainObjWisdom = param.UseMainObjWisdom + chara.Wisdom + ",";
					param.UseMainObjLuck = param.UseMainObjLuck + chara.Luck + ",";
					param.UseMainObjHp = param.UseMainObjHp + chara.CurrentLife + ",";
					// UserStrength collects each maximum life as a list, while UserLife sums
					// current life into one number.
					param.UserStrength = param.UserStrength + chara.Life + ",";		// 体力最大値
					param.UserLife += (int)chara.CurrentLife;		// 現在の体力
				}
			}
			// Drops the trailing separator: IDs 11 and 12 build "11,12," and are trimmed to
			// "11,12".
			param.UseMainObjID = param.UseMainObjID.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UseMainObjRarity = param.UseMainObjRarity.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UseMainObjLv = param.UseMainObjLv.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UseMainObjWisdom = param.UseMainObjWisdom.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UseMainObjLuck = param.UseMainObjLuck.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UseMainObjHp = param.UseMainObjHp.TrimEnd(new char[] { ',' });    // カンマを削除
			param.UserStrength = param.UserStrength.TrimEnd(new char[] { ',' });    // カンマを削除

			return param;
		}
	}
}
