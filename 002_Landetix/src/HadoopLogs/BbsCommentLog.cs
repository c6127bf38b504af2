/*
 * Builds and sends the log recorded when a comment is posted on a player's board. Each property
 * setter stores its value in the base class's LogEntry under the key listed in logFields, and
 * SendOnComment fills both fields and hands the entry to the inherited Send.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class BbsCommentLog : ComboLogBase
	{
		/// <summary>
		/// SakashoLog POST:
		/// progress=BBS_COMMENT
		/// param1={TARGET_USER_ID - 掲示板主player_id}
		/// param2={BODY - コメント本文}
		/// </summary>

		private int targetUserID;
		private string body;
		private string logId = "010702";
		private List<string> logFields = new List<string>{
			"target_user_id",
			"body"
		};

		public BbsCommentLog()
		{
		}

		public override bool NeedCheck { get { return true; } }
		public override string SakashoLogLabel { get { return "BBS_COMMENT"; } }

		public int TargetUserID {
			get {
				return targetUserID;
			}
			set {
				targetUserID = value;
				LogEntry["target_user_id"] = targetUserID;
			}
		}

		public string Body {
			get {
				return body;
			}
			set {
				body = value;
				LogEntry["body"] = body;
			}
		}

		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }

		/// <summary>
		/// Creates, fills and sends in one call. The object initializer runs both setters before
		/// Send, so the entry carries both keys.
		/// </summary>
		public static void SendOnComment(int bbsOwnerPlayerID, string comment)
		{
			new BbsCommentLog{
				TargetUserID = bbsOwnerPlayerID,
				Body = comment,
			}.Send();
		}
	}
}
