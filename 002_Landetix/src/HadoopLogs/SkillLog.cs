/*
 * Defines a log record for a skill change on a main object, holding the skill, the money spent and
 * the item used. The class has no sending method of its own, so callers build an instance and send
 * it through inherited members. Each setter stores the int value directly in LogEntry under its
 * field name, not as a string.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.PlayerData;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ 能力ステータス
	/// </summary>
	public class SkillLog : ComboLogBase
	{
		#region SDKログ用定義
        /// <summary>
        /// Identifier returned by the LogId override.
        /// </summary>
        private string logId = "010602";
        /// <summary>
        /// Four field names, one for each property setter below.
        /// </summary>
        private List<string> logFields = new List<string>(){"main_obj_id", "skill_id", "use_money", "use_item_id"};
		#endregion

		#region 定数定義
		#endregion

		#region メンバ変数定義
		private int mainObjId;
        private int skillId;
        private int useMoney;
        private int useItemId;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties so all four keys are written to LogEntry.
		/// </summary>
		public SkillLog(
			int mainObjId,
			int skillId,
			int useMoney,
			int useItemId)
		{
			this.MainObjId = mainObjId;
			this.SkillId = skillId;
			this.UseMoney = useMoney;
			this.UseItemId = useItemId;
		}

		public SkillLog()
		{
		}
		/// <summary>
		/// Delegates to the inherited initializer without assigning the private fields.
		/// </summary>
		public SkillLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public SkillLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion





		#region 送信
		#endregion

		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "SKILL"; } }
        // get set
        // main_obj_id
	    public int MainObjId
	    {
	        get { return this.mainObjId; }
            set {
                this.mainObjId = value;
                // Stores the boxed int; the other setters in this class follow the same pattern.
                LogEntry["main_obj_id"] = this.mainObjId;
            }
	    }
        // skill_id
	    public int SkillId
	    {
	        get { return this.skillId; }
            set {
                this.skillId = value;
                LogEntry["skill_id"] = this.skillId;
            }
	    }
        // use_money
	    public int UseMoney
	    {
	        get { return this.useMoney; }
            set {
                this.useMoney = value;
                LogEntry["use_money"] = this.useMoney;
            }
	    }
        // use_item_id
	    public int UseItemId
	    {
	        get { return this.useItemId; }
            set {
                this.useItemId = value;
                LogEntry["use_item_id"] = this.useItemId;
            }
	    }
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
	}
}
