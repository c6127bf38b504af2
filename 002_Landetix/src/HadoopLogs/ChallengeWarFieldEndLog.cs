/*
 * Builds the end-of-chain log for a challenge war field run. Create looks up the current challenge
 * session entry and lets the base constructor copy session and master data. It then derives the
 * result, stage count and score values from the chain entry and the caller's numbers. Each
 * property setter mirrors its value into LogEntry under the key listed in LogFields. LogFields
 * appends this log's keys to the shared base keys once and reuses that list afterwards.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Library;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// チャレンジ戦場終了時ログ
	/// </summary>
	public class ChallengeWarFieldEndLog : ChallengeWarFieldLogBase
	{
		#region セットされていないキーの初期設定

		/// <summary>
		/// Shared by all instances and built on the first read of LogFields; null means it has not
		/// been built yet.
		/// </summary>
		private static List<string> logFields = null;

		#endregion

		#region static 変数 : Dao.PlayerData.UserChallengeWarFieldSessionData からデータ取得する為の条件

		/// <summary>
		/// Selects the session entry flagged as current; Create takes the first match.
		/// </summary>
		private static Predicate<UserChallengeWarFieldSessionDataEntry> PredicateOfCurrentUserChallengeWarFieldSessionDataEntry = (e) => e.Current;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChallengeWarFieldEndLog(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry) : base(userChallengeWarFieldSessionDataEntry)
		{
		}

		#region 作成

		/// <summary>
		/// exitChain decides how Result and StageCount are derived; every other value is copied or
		/// computed the same way in both cases.
		/// </summary>
		public static ChallengeWarFieldEndLog Create(UserWarFieldChainDataEntry userWarFieldChainDataEntry, UserWarFieldSessionDataEntry.StatisticData statisticData, uint score, uint totalLife, uint remainingRound,int enemiesAlive, bool exitChain)
		{
			var userChallengeWarFieldSessionDataEntry = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(PredicateOfCurrentUserChallengeWarFieldSessionDataEntry);
			var log = new ChallengeWarFieldEndLog(userChallengeWarFieldSessionDataEntry);
		
		    // 1001 is kept when the chain is not being exited; otherwise the converted result
		    // replaces it.
		    log.Result = 1001;
		    if (exitChain == true)
		    {
    		    log.Result = ChallengeWarFieldResultLog.ConvertResultType(userWarFieldChainDataEntry.Result, totalLife);
    		    // A failed chain reports its ChainCount as is, while any other result counts the
    		    // next stage. So ChainCount 4 gives 4 on failure and 5 otherwise.
    		    if (userWarFieldChainDataEntry.Result == UserWarFieldChainDataEntry.ResultType.failed)
    		    {
                    log.StageCount = userWarFieldChainDataEntry.ChainCount;
    		    }
                else
                {
                    log.StageCount = userWarFieldChainDataEntry.ChainCount + 1; // 次のステージ数
                }
		    }
            else
            {
                log.StageCount = userWarFieldChainDataEntry.ChainCount;
            }
			log.FieldId          = userWarFieldChainDataEntry.WarFieldID;
			// Both values are uint, so the comparison keeps the subtraction from wrapping. Score
			// 1500 with InitialScore 1200 gives 300, while score 1000 gives 0 instead of a huge
			// number.
			log.GetScore         = ((score > userWarFieldChainDataEntry.InitialScore) ? score - userWarFieldChainDataEntry.InitialScore : 0);
			log.ResultScore      = score;	// スコア(n-1までのステージスコアの合計)
			log.RemainingLife    = totalLife;
			log.RemainingTurn    = remainingRound;
			log.RemainingEnemy   = enemiesAlive;
			// Flags are flattened to 1 or 0 before they are stored.
			log.AutoFlag         = statisticData.IsAutoUsed ? 1 : 0;		// 1 : auto 
			log.IsSkipBattle     = statisticData.IsSkipBattleUsed ? 1 : 0;	// 1 : skip

			// The trap string is built by QuestEndLog from the same statistics.
			log.Trap             = QuestEndLog.MakeTrapLog(statisticData);
			return log;
		}

		#endregion

		/// <summary>
		/// ログID
		/// </summary>
		public override string LogId
		{
			get
			{
				return "050104";
			}
		}

		/// <summary>
		/// サカショのログラベル
		/// </summary>
		public override string SakashoLogLabel
		{
			get
			{
				return "CHALLENGE_WAR_FIELD_END";
			}
		}

		/// <summary>
		/// Gets the log fields.
		/// </summary>
		/// <value>The log fields.</value>
		public override List<string> LogFields
		{
			get {
				// The copy of BaseLogFields comes first, so the base keys precede this log's keys.
				// Because the copy is a new list, adding to it leaves the shared base list
				// untouched.
				if (logFields == null) {
					logFields = new List<string>(BaseLogFields);
					logFields.AddRange(new List<string>{
						"result",
						"stage_count",
						"field_id",
						"get_score",
						"result_score",
						"remaining_life",
						"remaining_turn",
						"remaining_enemy",
						"trap",
						"auto_flag",
						"is_skip_battle",
					});
				}
				return logFields;
			}
		}

		/// <summary>
		/// Result
		/// </summary>
		public int Result
		{
			get {
				return this.result;
			}
			set {
				this.result = value;
				this.LogEntry["result"] = this.result;
			}
		}

		/// <summary>
		/// Stage count(時短対応前のステージ数-1)
		/// </summary>
		/// <value>The stage count.</value>
		public uint StageCount
		{
			get { return this.stageCount;}
			set
			{
				this.stageCount = value;
				this.LogEntry["stage_count"] = this.stageCount;
			}
		}

		/// <summary>
		/// Field id
		/// </summary>
		/// <value>The field id.</value>
		public uint FieldId
		{
			get { return this.fieldId;}
			set
			{
				this.fieldId = value;
				this.LogEntry["field_id"] = this.fieldId;
			}
		}

		/// <summary>
		/// Get score
		/// </summary>
		/// <value>The get score.</value>
		public uint GetScore
		{
			get { return this.getScore;}
			set
			{
				this.getScore = value;
				this.LogEntry["get_score"] = this.getScore;
			}
		}

		/// <summary>
		/// Result score
		/// </summary>
		/// <value>The result score.</value>
		public uint ResultScore
		{
			get { return this.resultScore;}
			set
			{
				this.resultScore = value;
				this.LogEntry["result_score"] = this.resultScore;
			}
		}

		/// <summary>
		/// Remaining life.
		/// </summary>
		/// <value>The remaining life.</value>
		public uint RemainingLife
		{
			get {
				return this.remainingLife;
			}
			set {
				this.remainingLife = value;
				this.LogEntry["remaining_life"] = this.remainingLife;
			}
		}

		/// <summary>
		/// Remaining turn.
		/// </summary>
		/// <value>The remaining turn.</value>
		public uint RemainingTurn
		{
			get {
				return this.remainingTurn;
			}
			set {
				this.remainingTurn = value;
				this.LogEntry["remaining_turn"] = this.remainingTurn;
			}
		}

		public int RemainingEnemy
		{
			get {
				return this.remainingEnemy;
			}
			set {
				this.remainingEnemy = value;
				this.LogEntry["remaining_enemy"] = this.remainingEnemy;
			}
		}

		/// <summary>
		/// Auto active flag. 1:Auto active
		/// </summary>
		/// <value>The auto flag.</value>
		public int AutoFlag
		{
			get {
				return this.autoFlag;
			}
			set {
				this.autoFlag = value;
				// Unlike the other fields, auto_flag is stored as a string, "1" or "0" when set by
				// Create.
				this.LogEntry["auto_flag"] = this.autoFlag.ToString();
			}
		}

		/// <summary>
		/// Trap log
		/// </summary>
		public string Trap
		{
			get {
				return this.trap;
			}
			set
			{
				this.trap = value;
				this.LogEntry["trap"] = this.trap;
			}
		}

		public int IsSkipBattle
		{
			get {
				return this.isSkipBattle;
			}
			set
			{
				// is_skip_battle stays an int in LogEntry, unlike auto_flag.
				this.isSkipBattle = value;
				this.LogEntry["is_skip_battle"] = this.isSkipBattle;
			}
		}

		#region マンスリーチャレンジ期間中のトラップログ記録用に項目を追加

		/// <summary>
		/// Backing fields. A property reads 0 until its setter runs, and this class writes the key
		/// only inside the setter.
		/// </summary>
		private uint stageCount;
		private uint fieldId;
		private uint getScore;
		private uint resultScore;

		#endregion

		#region 未定義のログ項目

		/// <summary>
		/// result stays 0 until it is set; Create always sets it, either to 1001 or to the
		/// converted value.
		/// </summary>
		private int result;
		private uint remainingLife;
		private uint remainingTurn;
		private int remainingEnemy;
		private int autoFlag;
		private string trap;
		private int isSkipBattle;

		#endregion
	}
}
