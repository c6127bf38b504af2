/*
 * Builds and sends one log record stating whether a quest's opening was skipped. Send takes the
 * session, an optional war-field master entry and the cleared flag from the caller, and fills the
 * scenario ID and title from the master entry when it is present. It then builds the record,
 * prints it to the debug log and sends it through the inherited Send. As in the other record
 * types, each property setter copies its value into LogEntry under the matching field name.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ 開始エフェクトのスキップ
	/// </summary>
	public class ScenarioOpeningLog : ComboLogBase
	{
		#region SDKログ用定義
        /// <summary>
        /// Identifier returned by the LogId override.
        /// </summary>
        private string logId = "010105";
        /// <summary>
        /// Field names exposed through LogFields, matching the keys written by the setters.
        /// </summary>
        private List<string> logFields = new List<string>(){"session_id", "scenario_id", "quest_id", "quest_name", "is_clrd", "is_skip_opening"};
		#endregion

		#region 定数定義
		#endregion

		#region メンバ変数定義
        private long sessionId;
        private uint scenarioId;
        private uint questId;
        private string questName;
        private int isClrd;
        private int isSkipOpening;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties so that each value also reaches LogEntry.
		/// </summary>
		public ScenarioOpeningLog(
			long sessionId,
			uint scenarioId,
			uint questId,
			string questName,
			int isClrd,
			int isSkipOpening)
		{
			SessionId = sessionId;
			ScenarioId = scenarioId;
			QuestId = questId;
			QuestName = questName;
			IsClrd = isClrd;
			IsSkipOpening = isSkipOpening;
		}

		public ScenarioOpeningLog()
		{
		}
		/// <summary>
		/// Delegates to the inherited initializer; this constructor sets none of the private fields
		/// itself.
		/// </summary>
		public ScenarioOpeningLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public ScenarioOpeningLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion





		#region 送信
		/// <summary>
		/// The skip flag is passed through unchanged; a null master entry gives scenario 0 and an
		/// empty quest name.
		/// </summary>
		public static ScenarioOpeningLog Send(int isSkipOpening, UserWarFieldSessionDataEntry session, WarFieldMasterEntry warFieldMaster, bool isAlreadyCleared)
		{
			
			var sessionId = session.CreatedAt;
			var warFieldId = session.WarFieldID;
			// The cleared flag becomes 1 or 0.
			var isClrd = isAlreadyCleared ? 1 : 0;
			
			var scenarioId = 0U;
			var questName = string.Empty;
			if (warFieldMaster != null)
			{
				scenarioId = warFieldMaster.ScenarioID;
				questName = warFieldMaster.Title;
			}
			
			// The war-field ID is logged as quest_id.
			var seLog = new ScenarioOpeningLog(sessionId, scenarioId, warFieldId, questName, isClrd, isSkipOpening);
			global::Debug.Log("HadoopLog: " + seLog.ToString());
			seLog.Send();
			
			return seLog;
		}
		#endregion

		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "SCENARIO_OPENING"; } }
        // get set
        // session_id
        public long SessionId
        {
            get { return this.sessionId; }
            set {
                this.sessionId = value;
                LogEntry["session_id"] = this.sessionId.ToString();
            }
        }
        // scenario_id
        public uint ScenarioId
        {
            get { return this.scenarioId; }
            set {
                this.scenarioId = value;
                LogEntry["scenario_id"] = this.scenarioId.ToString();
            }
        }
        // quest_id
        public uint QuestId
        {
            get { return this.questId; }
            set {
                this.questId = value;
                LogEntry["quest_id"] = this.questId.ToString();
            }
        }
        // quest_name
        public string QuestName
        {
            get { return this.questName; }
            set {
                this.questName = value;
                LogEntry["quest_name"] = this.questName.ToString();
            }
        }
        // is_clrd
        public int IsClrd
        {
            get { return this.isClrd; }
            set {
                this.isClrd = value;
                LogEntry["is_clrd"] = this.isClrd.ToString();
            }
        }
        // is_skip_opening
        public int IsSkipOpening
        {
            get { return this.isSkipOpening; }
            set {
                this.isSkipOpening = value;
                // Unlike the other setters in this class, this one stores the int itself rather
                // than its string form.
                LogEntry["is_skip_opening"] = this.isSkipOpening;
            }
        }
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
	}
}
