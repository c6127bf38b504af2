/*
 * Builds and sends the log recorded when a player's board is opened. Setting TargetUserID stores
 * it in the base class's LogEntry under target_user_id, the one key in logFields.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	public class BbsOpenLog : ComboLogBase
	{
		/// <summary>
		/// SakashoLog POST:
		/// progress=BBS_OPEN
		/// param1={TARGET_USER_ID - 掲示板主player_id}
		/// </summary>

		private int targetUserID;
		private string logId = "010701";
		private List<string> logFields = new List<string>{
			"target_user_id",
		};

		public BbsOpenLog()
		{
		}

		public override bool NeedCheck { get { return true; } }
		public override string SakashoLogLabel { get { return "BBS_OPEN"; } }

		public int TargetUserID {
			get {
				return targetUserID;
			}
			set {
				targetUserID = value;
				LogEntry["target_user_id"] = targetUserID;
			}
		}

		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }

		/// <summary>
		/// Fills the owner id through its setter and sends at once, so no instance is kept.
		/// </summary>
		public static void SendOnOpen(int bbsOwnerPlayerID)
		{
			new BbsOpenLog{
				TargetUserID = bbsOwnerPlayerID,
			}.Send();
		}
	}
}
