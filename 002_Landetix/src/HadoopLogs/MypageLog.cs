/*
 * Marks arrival at the my page screen. It has no fields or properties, so its entry carries no
 * values of its own. NeedCheck returns false here, unlike the other logs shown, which return true.
 */
using System.Collections.Generic;


namespace Landetix.HadoopLogs
{
    /// <summary>
    /// マイページ到着ログ
    /// </summary>
    public class MypageLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "900101";

        private List<string> logFields = new List<string>();

        public MypageLog()
        {
        }

        public override bool NeedCheck
        {
            get
            {
                return false;
            }
        }

        public override string SakashoLogLabel
        {
            get { return "MYPAGE"; }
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
