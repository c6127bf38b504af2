/*
 * Records one card obtained from a gacha draw: the character ID, its rarity and a fixed object
 * type. SendOnGachaDone looks up the character to read its rarity and sets the three properties in
 * an object initializer. Each setter mirrors its value into LogEntry, and then the log is sent.
 */
using System.Collections.Generic;

using TeldaRel.Transaction;

using Landetix.Model.Character;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// カード獲得チェックログ
    /// </summary>
    public class GetCardLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "900401";
        /// <summary>
        /// These are the keys written by the setters below. get_main_obj_type carries the kind of
        /// object obtained.
        /// </summary>
        private List<string> logFields = new List<string>()
        {
            "get_main_obj_id",
            "rarity",
            "get_main_obj_type",
        };

        private uint getMainObjId;
        private uint rarity;

        /// <summary>
        /// 獲得したオブジェクトの種別 2:キャラクター
        /// </summary>
        private int getMainObjType;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets all three fields through their setters, so the entry holds every key listed above.
        /// </summary>
        public GetCardLog(uint getMainObjId, uint rarity, int getMainObjType)
        {
            this.GetMainObjId = getMainObjId;
            this.Rarity = rarity;
            this.GetMainObjType = getMainObjType;
        }

        public GetCardLog()
        {
        }

        public GetCardLog(Dictionary<string, object> logDict)
        {
            this.InitializeByDict(logDict);
        }

        public GetCardLog(System.Collections.Hashtable logHash)
        {
            this.InitializeByHash(logHash);
        }

        public override string SakashoLogLabel
        {
            get { return "GET_CARD"; }
        }


        /// <summary>
        /// The setter stores the value and copies it into LogEntry under the matching key.
        /// </summary>
        public uint GetMainObjId
        {
            get { return this.getMainObjId; }
            set
            {
                this.getMainObjId = value;
                this.LogEntry["get_main_obj_id"] = this.getMainObjId;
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

        public int GetMainObjType
        {
            get { return this.getMainObjType; }
            set
            {
                this.getMainObjType = value;
                this.LogEntry["get_main_obj_type"] = this.getMainObjType;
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

        public static void SendOnGachaDone(uint resultCharaID)
        {
            CharacterBuilder dao = new CharacterBuilder();
            // Rarity comes from the character model built here. The ID logged is the one passed
            // in.
            CharacterModel character = dao.BuildByCharacterID(resultCharaID);

            // The initializer runs after the parameterless constructor, so each assignment goes
            // through its setter before Send is called.
            new GetCardLog()
            {
                GetMainObjId = resultCharaID,
                Rarity = character.Rarity,
                GetMainObjType = 2, // 2:キャラクターで固定
            }.Send();
        }
    }
}
