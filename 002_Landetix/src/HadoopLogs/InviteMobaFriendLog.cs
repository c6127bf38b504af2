/*
 * Records one friend invitation that was sent, carrying only the target user's ID under the key
 * tgt. The target-ID constructor sets it through the property, whose setter mirrors it into
 * LogEntry. The other constructors leave it unset or rebuild it from stored data.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// MOBAフレンド招待ログ
    /// </summary>
    public class InviteMobaFriendLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "010707";

        private List<string> logFields = new List<string>()
        {
            "tgt",
        };

        /// <summary>
        /// 招待する相手のユーザーID
        /// </summary>
        private int tgt;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Goes through the Tgt setter, so the ID is written to LogEntry as well as stored.
        /// </summary>
        public InviteMobaFriendLog(int targetId)
        {
            this.Tgt = targetId;
        }

        public InviteMobaFriendLog()
        {
        }

        public InviteMobaFriendLog(Dictionary<string, object> logDict)
        {
            this.InitializeByDict(logDict);
        }

        public InviteMobaFriendLog(System.Collections.Hashtable logHash)
        {
            this.InitializeByHash(logHash);
        }

        public override string SakashoLogLabel
        {
            get { return "INVITE_MOBA_FRIEND"; }
        }

        public int Tgt
        {
            get { return this.tgt; }
            set
            {
                this.tgt = value;
                this.LogEntry["tgt"] = this.tgt;
            }
        }

        public override List<string> LogFields
        {
            get { return this.logFields; }
        }

        public override string LogId
        {
            get { return this.logId; }
        }
        #endregion
    }
}
