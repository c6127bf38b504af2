/*
 * Records a completed friend invitation: who invited, the invite ID, a count and a flag. It has no
 * sending logic of its own. Callers create it with the four-value constructor or rebuild it from a
 * dictionary or hashtable, then send it through the base class. Each setter stores its value and
 * mirrors it into LogEntry under the key listed in logFields.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// MOBAフレンド招待完了ログ
    /// </summary>
    public class InviteMobaFriendDoneLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "010708";

        /// <summary>
        /// These are the four keys the setters write. Each string here must match the literal key
        /// used in its setter.
        /// </summary>
        private List<string> logFields = new List<string>()
        {
            "from_user_id",
            "invite_id",
            "count",
            "minime_flag",
        };

        /// <summary>
        /// 招待元のユーザーID
        /// </summary>
        private int fromUserId;

        /// <summary>
        /// 招待ID
        /// </summary>
        private int inviteId;

        /// <summary>
        /// 招待数
        /// </summary>
        private int count;

        /// <summary>
        /// 招待報酬に関係した招待かどうかのフラグ
        /// </summary>
        private int minimeFlag;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets all four fields through their setters, so every listed key is present in the entry.
        /// </summary>
        public InviteMobaFriendDoneLog(int fromUserId, int inviteId, int count, int minimeFlag)
        {
            this.FromUserId = fromUserId;
            this.InviteId = inviteId;
            this.Count = count;
            this.MinimeFlag = minimeFlag;
        }

        /// <summary>
        /// Leaves the entry without any of the four keys until the properties are assigned.
        /// </summary>
        public InviteMobaFriendDoneLog()
        {
        }

        public InviteMobaFriendDoneLog(Dictionary<string, object> logDict)
        {
            this.InitializeByDict(logDict);
        }

        public InviteMobaFriendDoneLog(System.Collections.Hashtable logHash)
        {
            this.InitializeByHash(logHash);
        }

        /// <summary>
        /// Each setter stores the field and then copies it into LogEntry, so the entry always holds
        /// the last assigned value.
        /// </summary>
        public int FromUserId
        {
            get { return this.fromUserId; }
            set
            {
                this.fromUserId = value;
                this.LogEntry["from_user_id"] = this.fromUserId;
            }
        }

        public int InviteId
        {
            get { return this.inviteId; }
            set
            {
                this.inviteId = value;
                this.LogEntry["invite_id"] = this.inviteId;
            }
        }

        public int Count
        {
            get { return this.count; }
            set
            {
                this.count = value;
                this.LogEntry["count"] = this.count;
            }
        }

        public int MinimeFlag
        {
            get { return this.minimeFlag; }
            set
            {
                this.minimeFlag = value;
                this.LogEntry["minime_flag"] = this.minimeFlag;
            }
        }

        public override string SakashoLogLabel
        {
            get { return "INVITE_MOBA_FRIEND_DONE"; }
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
