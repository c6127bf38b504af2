/*
 * Defines a log record for tutorial progress, holding a step number and a feature name. Setters
 * store both values directly in LogEntry, and the class has no sending method of its own.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ チュートリアル進行情報
	/// </summary>
	public class TutorialProgressLog : ComboLogBase
	{
		#region SDKログ用定義
        /// <summary>
        /// Identifier returned by the LogId override.
        /// </summary>
        private string logId = "900301";
        /// <summary>
        /// Two field names, matching the keys written by the two setters.
        /// </summary>
        private List<string> logFields = new List<string>(){"step", "feature_name"};
		#endregion

		#region 定数定義
		#endregion

		#region メンバ変数定義
        private int step;
        private string featureName;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties so both keys reach LogEntry.
		/// </summary>
		public TutorialProgressLog(
			int step,
			string featureName)
		{
			this.Step = step;
			this.FeatureName = featureName;
		}

		public TutorialProgressLog()
		{
		}
		/// <summary>
		/// Delegates to the inherited initializer without assigning the private fields.
		/// </summary>
		public TutorialProgressLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public TutorialProgressLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion





		#region 送信
		#endregion

		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "TUTORIAL_PROGRESS"; } }
        // get set
        public int Step
        {
            get { return this.step;  }
            set {
                this.step = value;
                // Stores the int itself rather than its string form.
                LogEntry["step"] = this.step;
            }
        }

        public string FeatureName
        {
            get { return this.featureName; }
            set {
                this.featureName = value;
                // A null feature name is stored as given.
                LogEntry["feature_name"] = this.featureName;
            }
        }
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
	}
}
