/*
 * Defines a log record for a trait inheritance, holding the main object, its rarity, the trait and
 * the trait book. It is built either from four values or from a dictionary or hashtable passed to
 * the inherited initializers; there is no parameterless constructor. Setters store the uint values
 * directly in LogEntry, and ToString prints the properties for debugging.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ 特性継承情報
	/// </summary>
	public class TraitInheritanceLog : ComboLogBase
	{
		#region SDKログ用定義
        private uint mainObjID;
        private uint rarity;
        private uint traitID;
        private uint traitBookID;
		/// <summary>
		/// Static, so every instance reports the same identifier.
		/// </summary>
		private static readonly string logId = "010606";
		/// <summary>
		/// Four field names, one for each setter below.
		/// </summary>
		private List<string> logFields = new List<string>(){"main_obj_id", "rarity", "trait_id", "trait_book_id"};
		#endregion

		#region 定数定義
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties so all four keys are written to LogEntry.
		/// </summary>
		public TraitInheritanceLog(
			uint mainObjID,
			uint rarity,
			uint traitID,
			uint traitBookID)
		{
			this.MainObjID = mainObjID;
			this.Rarity = rarity;
			this.TraitID = traitID;
			this.TraitBookID = traitBookID;
		}
		/// <summary>
		/// Delegates to the inherited initializer without assigning the private fields.
		/// </summary>
		public TraitInheritanceLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public TraitInheritanceLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion






		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "TRAIT_INHERITANCE"; } }
        // get set
        // main_obj_id
        public uint MainObjID
        {
            get { return this.mainObjID; }
            set {
                this.mainObjID = value;
                // Stores the boxed uint under main_obj_id; the other setters follow the same
                // pattern.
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
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
        /// <summary>
        /// LogFields is formatted with List's default ToString, which prints the type name rather
        /// than the field names.
        /// </summary>
        public override string ToString() {
            return string.Format("[TraitInheritanceLog: NeedCheck={0}, SakashoLogLabel={1}, MainObjID={2}, Rarity={3}, TraitID={4}, TraitBookID={5}, LogFields={6}, LogId={7}]", NeedCheck, SakashoLogLabel, MainObjID, Rarity, TraitID, TraitBookID, LogFields, LogId);
        }
	}
}
