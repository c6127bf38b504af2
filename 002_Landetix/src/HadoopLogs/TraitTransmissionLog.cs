/*
 * Defines a log record for a trait activation, holding the main object, its rarity, the trait, the
 * trait book and the money spent. It is built either from five values or from a dictionary or
 * hashtable passed to the inherited initializers; there is no parameterless constructor. Setters
 * store the uint values directly in LogEntry, and ToString prints the properties for debugging.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ 特性発動情報
	/// </summary>
	public class TraitTransmissionLog : ComboLogBase
	{
		#region SDKログ用定義
        private uint mainObjID;
        private uint rarity;
        private uint traitID;
        private uint traitBookID;
        private uint useMoney;
		/// <summary>
		/// Static, so every instance reports the same identifier.
		/// </summary>
		private static readonly string logId = "010605";
		/// <summary>
		/// Five field names; compared with the inheritance record, use_money is the extra one.
		/// </summary>
		private List<string> logFields = new List<string>(){"main_obj_id", "rarity", "trait_id", "trait_book_id", "use_money"};
		#endregion

		#region 定数定義
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties so all five keys are written to LogEntry.
		/// </summary>
		public TraitTransmissionLog(
			uint mainObjID,
			uint rarity,
			uint traitID,
			uint traitBookID,
			uint useMoney)
		{
			this.MainObjID = mainObjID;
			this.Rarity = rarity;
			this.TraitID = traitID;
			this.TraitBookID = traitBookID;
			this.UseMoney = useMoney;
		}
		/// <summary>
		/// Delegates to the inherited initializer without assigning the private fields.
		/// </summary>
		public TraitTransmissionLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public TraitTransmissionLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion






		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "TRAIT_TRANSMISSION"; } }
        // get set
        // main_obj_id
        public uint MainObjID
        {
            get { return this.mainObjID; }
            set {
                this.mainObjID = value;
                LogEntry["main_obj_id"] = this.mainObjID;
            }
        }
        // rarity
        public uint Rarity
        {
            get { return this.rarity; }
            set {
                this.rarity = value;
                LogEntry["rarity"] = this.rarity;
            }
        }
        // trait_id
        public uint TraitID
        {
            get { return this.traitID; }
            set {
                this.traitID = value;
                LogEntry["trait_id"] = this.traitID;
            }
        }
        // trait_book_id
        public uint TraitBookID
        {
            get { return this.traitBookID; }
            set {
                this.traitBookID = value;
                LogEntry["trait_book_id"] = this.traitBookID;
            }
        }
        // use_money
        public uint UseMoney
        {
            get { return this.useMoney; }
            set {
                this.useMoney = value;
                // Stores the boxed uint under use_money.
                LogEntry["use_money"] = this.useMoney;
            }
        }
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
        /// <summary>
        /// LogFields is formatted with List's default ToString, which prints the type name rather
        /// than the field names.
        /// </summary>
        public override string ToString() {
            return string.Format("[TraitTransmissionLog: NeedCheck={0}, SakashoLogLabel={1}, MainObjID={2}, Rarity={3}, TraitID={4}, TraitBookID={5}, UseMoney={6}, LogFields={7}, LogId={8}]", NeedCheck, SakashoLogLabel, MainObjID, Rarity, TraitID, TraitBookID, UseMoney, LogFields, LogId);
        }
	}
}
