/*
 * Defines a log record for a strengthening synthesis on a main object. There are two ways to fill
 * it: a short constructor with four single values, and a full constructor that adds before and
 * after values and turns two ID lists into strings with JoinUintList. Setters store uint values
 * directly in LogEntry. Both UseItemId and UseItemIds write the use_item_id key, so a record
 * carries whichever of the two was assigned last. The class has no sending method of its own.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.PlayerData;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ 強化合成
	/// </summary>
	public class StrengtheningLog : ComboLogBase
	{
		#region SDKログ用定義
        private string logId = "010601";
        /// <summary>
        /// Thirteen field names; a record built with the short constructor writes only four of
        /// these keys.
        /// </summary>
        private List<string> logFields = new List<string>(){"main_obj_id", "rarity", "use_money", "use_item_id", "before_exp", "after_exp", "before_level", "after_level", "before_luck", "after_luck", "before_maturity", "after_maturity", "matured_character_type_ids"};
		#endregion

		#region 定数定義
		#endregion

		#region メンバ変数定義
        private uint mainObjId;
        private uint rarity;
        private uint useMoney;
        private uint useItemId;
        /// <summary>
        /// Joined form of the consumed item IDs, built by the full constructor.
        /// </summary>
        private string useItemIds;
        private uint beforeExp;
        private uint afterExp;
        private uint beforeLevel;
        private uint afterLevel;
        private uint beforeLuck;
        private uint afterLuck;
        private uint beforeMaturity;
        private uint afterMaturity;
        /// <summary>
        /// Joined form of the matured character type IDs.
        /// </summary>
        private string maturedCharacterTypeIDs;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Sets main_obj_id, rarity, use_money and use_item_id only; the before and after keys stay
		/// absent from LogEntry.
		/// </summary>
		public StrengtheningLog(
			uint mainObjId,
			uint rarity,
			uint useMoney,
			uint useItemId)
		{
			MainObjId = mainObjId;
			Rarity = rarity;
			UseMoney = useMoney;
			UseItemId = useItemId;
		}

		/// <summary>
		/// The full form logs several consumed items as one joined string, so the single-item
		/// property is not used here.
		/// </summary>
		public StrengtheningLog(
			uint mainObjId,
			uint rarity,
			uint useMoney,
			IList<uint> useItemIds,
			uint beforeExp,
			uint afterExp,
			uint beforeLevel,
			uint afterLevel,
			uint beforeLuck,
			uint afterLuck,
			uint beforeMaturity,
			uint afterMaturity,
			IList<uint> maturedCharacterTypeIDs)
		{
			MainObjId = mainObjId;
			Rarity = rarity;
			UseMoney = useMoney;
			// Fills the use_item_id key with the joined list rather than a number.
			UseItemIds = JoinUintList(useItemIds);
			BeforeExp = beforeExp;
			AfterExp = afterExp;
			BeforeLevel = beforeLevel;
			AfterLevel = afterLevel;
			BeforeLuck = beforeLuck;
			AfterLuck = afterLuck;
			BeforeMaturity = beforeMaturity;
			AfterMaturity = afterMaturity;
			// The second list is joined the same way and stored under matured_character_type_ids.
			MaturedCharacterTypeIDs = JoinUintList(maturedCharacterTypeIDs);
		}

		public StrengtheningLog()
		{
		}
		public StrengtheningLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		public StrengtheningLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion





		#region 送信
		#endregion

		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        public override string SakashoLogLabel { get { return "STRENGTHENING"; } }
        // get set
        // main_obj_id
        public uint MainObjId
        {
            get { return this.mainObjId; }
            set {
                this.mainObjId = value;
                LogEntry["main_obj_id"] = this.mainObjId;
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
        // use_money
        public uint UseMoney
        {
            get { return this.useMoney; }
            set {
                this.useMoney = value;
                LogEntry["use_money"] = this.useMoney;
            }
        }
        // use_item_id
        public uint UseItemId
        {
            get { return this.useItemId; }
            set {
                this.useItemId = value;
                LogEntry["use_item_id"] = this.useItemId;
            }
        }
        // use_item_id
        public string UseItemIds
        {
            // UseItemId and UseItemIds keep separate fields, so reading one does not reflect a
            // later assignment to the other.
            get { return this.useItemIds; }
            set {
                // Shares the use_item_id key with UseItemId, and whichever setter runs last
                // decides the logged value.
                this.useItemIds = value;
                LogEntry["use_item_id"] = this.useItemIds;
            }
        }
        // before_exp
        public uint BeforeExp
        {
            get { return this.beforeExp; }
            set {
                this.beforeExp = value;
                LogEntry["before_exp"] = this.beforeExp;
            }
        }
        // after_exp
        public uint AfterExp
        {
            get { return this.afterExp; }
            set {
                this.afterExp = value;
                LogEntry["after_exp"] = this.afterExp;
            }
        }
        // before_level
        public uint BeforeLevel
        {
            get { return this.beforeLevel; }
            set {
                this.beforeLevel = value;
                LogEntry["before_level"] = this.beforeLevel;
            }
        }
        // after_level
        public uint AfterLevel
        {
            get { return this.afterLevel; }
            set {
                this.afterLevel = value;
                LogEntry["after_level"] = this.afterLevel;
            }
        }
        // before_luck
        public uint BeforeLuck
        {
            get { return this.beforeLuck; }
            set {
                this.beforeLuck = value;
                LogEntry["before_luck"] = this.beforeLuck;
            }
        }
        // after_luck
        public uint AfterLuck
        {
            get { return this.afterLuck; }
            set {
                this.afterLuck = value;
                LogEntry["after_luck"] = this.afterLuck;
            }
        }
        // before_maturity
        public uint BeforeMaturity
        {
            get { return this.beforeMaturity; }
            set {
                this.beforeMaturity = value;
                LogEntry["before_maturity"] = this.beforeMaturity;
            }
        }
        // after_maturity
        public uint AfterMaturity
        {
            get { return this.afterMaturity; }
            set {
                this.afterMaturity = value;
                LogEntry["after_maturity"] = this.afterMaturity;
            }
        }
        // matured_character_type_ids
        public string MaturedCharacterTypeIDs
        {
            get { return this.maturedCharacterTypeIDs; }
            set {
                this.maturedCharacterTypeIDs = value;
                // Stores the joined string exactly as built by the constructor.
                LogEntry["matured_character_type_ids"] = this.maturedCharacterTypeIDs;
            }
        }
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
	}
}
