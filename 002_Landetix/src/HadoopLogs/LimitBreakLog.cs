/*
 * Records one limit break of a character: its ID, rarity, the level reached and the material used.
 * Two constructors cover a single material ID or a list of them. The list form joins the IDs into
 * one string with JoinUintList and writes it under the same use_item_id key. Each setter mirrors
 * its value into LogEntry, so whichever of the two material properties is set last decides what
 * the entry holds.
 */
using System.Collections.Generic;


namespace Landetix.HadoopLogs
{
    /// <summary>
    /// リミットブレイクログ
    /// </summary>
    public class LimitBreakLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "010607";

        /// <summary>
        /// There are only four keys. UseItemId and UseItemIds both write use_item_id, one as a uint
        /// and the other as a joined string.
        /// </summary>
        private List<string> logFields = new List<string>()
        {
            "main_obj_id",
            "rarity",
            "af_limit_break_level",
            "use_item_id",
        };

        /// <summary>
        /// 関連キャラクターのメインオブジェクトID
        /// </summary>
        private uint mainObjId;

        /// <summary>
        /// キャラクターのレアリティ
        /// </summary>
        private uint rarity;

        /// <summary>
        /// リミットブレイク後のリミットブレイクレベル
        /// </summary>
        private uint afLimitBreakLevel;

        /// <summary>
        /// リミットブレイクで消費された素材のID
        /// </summary>
        private uint useItemId;

        /// <summary>
        /// リミットブレイクで消費された素材のID(連結)
        /// </summary>
        private string useItemIds;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// In the single-material form, use_item_id holds the numeric ID.
        /// </summary>
        public LimitBreakLog(uint mainObjId, uint rarity, uint afLimitBreakLevel, uint useItemId)
        {
            this.MainObjId = mainObjId;
            this.Rarity = rarity;
            this.AfLimitBreakLevel = afLimitBreakLevel;
            this.UseItemId = useItemId;
        }

        /// <summary>
        /// In the list form, the IDs are joined into one string and stored under use_item_id
        /// instead of a number. The useItemId field stays 0.
        /// </summary>
        public LimitBreakLog(uint mainObjId, uint rarity, uint afLimitBreakLevel, IList<uint> useItemIds)
        {
            this.MainObjId = mainObjId;
            this.Rarity = rarity;
            this.AfLimitBreakLevel = afLimitBreakLevel;
            this.UseItemIds = JoinUintList(useItemIds);
        }

        public LimitBreakLog()
        {
        }

        public LimitBreakLog(Dictionary<string, object> logDict)
        {
            this.InitializeByDict(logDict);
        }

        public LimitBreakLog(System.Collections.Hashtable logHash)
        {
            this.InitializeByHash(logHash);
        }

        public override string SakashoLogLabel
        {
            get { return "LIMIT_BREAK"; }
        }


        public uint MainObjId
        {
            get { return this.mainObjId; }
            set
            {
                this.mainObjId = value;
                this.LogEntry["main_obj_id"] = this.mainObjId;
            }
        }

        public uint Rarity
        {
            get { return this.rarity; }
            set
            {
                this.rarity = value;
                this.LogEntry["rarity"] = this.rarity;
            }
        }

        public uint AfLimitBreakLevel
        {
            get { return this.afLimitBreakLevel; }
            set
            {
                this.afLimitBreakLevel = value;
                this.LogEntry["af_limit_break_level"] = this.afLimitBreakLevel;
            }
        }

        public uint UseItemId
        {
            get { return this.useItemId; }
            set
            {
                this.useItemId = value;
                this.LogEntry["use_item_id"] = this.useItemId;
            }
        }

        /// <summary>
        /// This shares the use_item_id key with UseItemId. Setting either replaces the other's
        /// value in the entry, while both backing fields keep their own values.
        /// </summary>
        public string UseItemIds
        {
            get { return this.useItemIds; }
            set
            {
                this.useItemIds = value;
                this.LogEntry["use_item_id"] = this.useItemIds;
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
