using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// Log record for a capture attempt. Result 1 means a successful capture.
	/// </summary>
	public class CaptureLog : ComboLogBase
	{
		/// <summary>
		/// SakashoLog POST:
		///
		/// progress=CAPTURE
		/// param1={SESSION_ID - セッションID}
		/// param2={SCENARIO_ID - シナリオID}
		/// param3={QUEST_ID - クエストID}
		/// param4={RESULT - 攻略結果(1:攻略成功)}
		/// param5={TARGET_MAIN_OBJ_ID - 攻略対象キャラクターID}
		/// </summary>

		private int sessionId;
		private int scenarioId;
		private int questId;
		private int result;
		private int targetMainObjId;

		private string logId = "010202";
		private List<string> logFields = new List<string>{
			"session_id",
			"scenario_id",
			"quest_id",
			"result",
			"target_main_obj_id",
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureLog"/> class.
		/// </summary>
		/// <param name='sessionId'>
		/// Card deck chain session.
		/// </param>
		/// <param name='scenarioId'>
		/// Scenario identifier.
		/// </param>
		/// <param name='questId'>
		/// Quest identifier.
		/// </param>
		/// <param name='result'>
		/// Result.
		/// </param>
		/// <param name='targetMainObjId'>
		/// Target main object identifier.
		/// </param>
		public CaptureLog(int sessionId,
						   int scenarioId,
						   int questId,
						   int result,
						   int targetMainObjId)
		{
			// Each assignment goes through the setter so that LogEntry is filled in as well as the
			// field.
			SessionId = sessionId;
			ScenarioId = scenarioId;
			QuestId = questId;
			Result = result;
			TargetMainObjId = targetMainObjId;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureLog"/> class.
		/// </summary>
		public CaptureLog()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureLog"/> class.
		/// </summary>
		/// <param name='sessionId'>
		/// Session identifier.
		/// </param>
		/// <param name='scenarioId'>
		/// Scenario identifier.
		/// </param>
		/// <param name='questId'>
		/// Quest identifier.
		/// </param>
		/// <param name='targetMainObjId'>
		/// Target main object identifier.
		/// </param>
		public CaptureLog(int sessionId,
						   int scenarioId,
						   int questId,
						   int targetMainObjId)
		{
			// This overload never sets Result, so no "result" key is written to LogEntry and the
			// field keeps its default of 0.
			SessionId = sessionId;
			ScenarioId = scenarioId;
			QuestId = questId;
			TargetMainObjId = targetMainObjId;
		}

		/// <summary>
		/// Restores a record from a dictionary, such as a queued log being rebuilt for resending.
		/// </summary>
		public CaptureLog(Dictionary<string, object> logDict)
		{
			InitializeByDict(logDict);
		}

		public CaptureLog(System.Collections.Hashtable logHash)
		{
			InitializeByHash(logHash);
		}

		public override bool NeedCheck {
			get {
				return true;
			}
		}

		public override string SakashoLogLabel {
			get {
				return "CAPTURE";
			}
		}

		public int SessionId {
			get {
				return sessionId;
			}
			set {
				sessionId = value;
				LogEntry["session_id"] = sessionId;
			}
		}

		public int ScenarioId {
			get {
				return scenarioId;
			}
			set {
				scenarioId = value;
				LogEntry["scenario_id"] = scenarioId;
			}
		}

		public int QuestId {
			get {
				return questId;
			}
			set {
				questId = value;
				LogEntry["quest_id"] = questId;
			}
		}

		public int Result {
			get {
				return result;
			}
			set {
				result = value;
				LogEntry["result"] = result;
			}
		}

		public int TargetMainObjId {
			get {
				return targetMainObjId;
			}
			set {
				targetMainObjId = value;
				LogEntry["target_main_obj_id"] = targetMainObjId;
			}
		}

		public override string ToString()
		{
			// LogFields is formatted with the list's default ToString, so the field names
			// themselves are not printed.
			return string.Format("[CaptureLog: NeedCheck={0}, SakashoLogLabel={1}, SessionId={2}, ScenarioId={3}, QuestId={4}, Result={5}, TargetMainObjId={6}, LogFields={7}, LogId={8}]", NeedCheck, SakashoLogLabel, SessionId, ScenarioId, QuestId, Result, TargetMainObjId, LogFields, LogId);
		}

		#region implemented abstract members of ComboLogBase

		public override List<string> LogFields {
			get {
				return logFields;
			}
		}

		public override string LogId {
			get {
				return logId;
			}
		}

		#endregion
	}
}
