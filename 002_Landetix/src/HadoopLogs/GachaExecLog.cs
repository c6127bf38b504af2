/*
 * Builds and sends the analytics record for one gacha result. SendOnGachaDone creates an empty log
 * and assigns each property in turn, then calls the inherited Send. Each property setter stores
 * its value and mirrors it into LogEntry under the key that logFields lists. The one derived
 * field, EventLoseFlag, comes from GetEventLoseFlag. That method joins the currently open event
 * schedules with the NPC war field master, and then with the user's war field data. The other
 * constructors give other ways in: positional values, or rebuilding from a Dictionary or Hashtable
 * through base helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TeldaRel.Transaction;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Model.Inventory;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// ガチャ結果
    /// </summary>
    public class GachaExecLog : ComboLogBase
    {
        #region ログ定義
        private string logId = "010501";
        /// <summary>
        /// These are the key names written into LogEntry. Each property setter below uses one of
        /// these strings literally, so renaming a key means changing both places.
        /// </summary>
        private List<string> logFields = new List<string>()
        {
            "gacha_id",
            "gacha_hall_id",
            "exec_num",
            "get_main_obj_id",
            "event_lose_flag",
            "gacha_product_id",
            "gacha_user_status",
            "gacha_name",
        };

        /// <summary>
        /// The backing fields hold what the setters last wrote to LogEntry. The getters read these
        /// fields, not the entry.
        /// </summary>
        private int gachaId;
        private int gachaHallId;
        private int execNum;
        private int getMainObjId;
        private int eventLoseFlag;
        private int gachaProductId;
        private int gachaUserStatus;
        private string gachaName;

        public override bool NeedCheck
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets five of the eight fields. EventLoseFlag, GachaUserStatus and GachaName stay at
        /// their defaults and are not written to LogEntry until they are assigned afterwards.
        /// </summary>
        public GachaExecLog(int gachaId, int gachaHallId, int execNum, int getMainObjId, int gachaProductId)
        {
            this.GachaId = gachaId;
            this.GachaHallId = gachaHallId;
            this.ExecNum = execNum;
            this.GetMainObjId = getMainObjId;
            this.GachaProductId = gachaProductId;
        }

        /// <summary>
        /// No setter runs here, so the fields keep their defaults and this constructor writes
        /// nothing into LogEntry. SendOnGachaDone relies on this and fills every field afterwards.
        /// </summary>
        public GachaExecLog()
        {
        }

        public GachaExecLog(Dictionary<string, object> logDict)
        {
            this.InitializeByDict(logDict);
        }

        public GachaExecLog(System.Collections.Hashtable logHash)
        {
            this.InitializeByHash(logHash);
        }

        public override string SakashoLogLabel
        {
            get { return "GACHA_EXEC"; }
        }


        /// <summary>
        /// Each setter stores the value and then copies it into LogEntry, so the entry tracks the
        /// latest assignment.
        /// </summary>
        public int GachaId
        {
            get { return this.gachaId; }
            set
            {
                this.gachaId = value;
                this.LogEntry["gacha_id"] = this.gachaId;
            }
        }

        public int GachaHallId
        {
            get { return this.gachaHallId; }
            set
            {
                this.gachaHallId = value;
                this.LogEntry["gacha_hall_id"] = this.gachaHallId;
            }
        }

        public int ExecNum
        {
            get { return this.execNum; }
            set
            {
                this.execNum = value;
                this.LogEntry["exec_num"] = this.execNum;
            }
        }

        public int GetMainObjId
        {
            get { return this.getMainObjId; }
            set
            {
                this.getMainObjId = value;
                this.LogEntry["get_main_obj_id"] = this.getMainObjId;
            }
        }

        public int EventLoseFlag
        {
            get { return this.eventLoseFlag; }
            set
            {
                this.eventLoseFlag = value;
                this.LogEntry["event_lose_flag"] = this.eventLoseFlag;
            }
        }

        public int GachaProductId
        {
            get { return this.gachaProductId; }
            set
            {
                this.gachaProductId = value;
                this.LogEntry["gacha_product_id"] = this.gachaProductId;
            }
        }

        public int GachaUserStatus
        {
            get { return this.gachaUserStatus; }
            set
            {
                this.gachaUserStatus = value;
                this.LogEntry["gacha_user_status"] = this.gachaUserStatus;
            }
        }

        public string GachaName
        {
            get { return this.gachaName; }
            set
            {
                this.gachaName = value;
                this.LogEntry["gacha_name"] = this.gachaName;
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

        /// <summary>
        /// ガチャを回した結果のログを送信する
        /// </summary>
        public static void SendOnGachaDone(ProductLabel productLabel, int currencyType, uint purchaseTimes, uint resultCharaID,
                                             int gachaProductId, string gachaName, Identification gachaUserStatus)
        {
            // All eight properties are set below before sending, so every key in logFields is
            // present in the entry.
            GachaExecLog gachaLog = new GachaExecLog();

            // どこのガチャだかのID
            gachaLog.GachaId = (int)productLabel;

            // 通貨種別
            gachaLog.GachaHallId = currencyType;

            // 今回のガチャで何連発目の結果か
            gachaLog.ExecNum = (int)purchaseTimes;

            // 関連キャラクターのメインオブジェクトID
            gachaLog.GetMainObjId = (int)resultCharaID;

            // イベントで罰を与えられたフラグ
            gachaLog.EventLoseFlag = gachaLog.GetEventLoseFlag();

            // ガチャ商品ID
            gachaLog.GachaProductId = gachaProductId;

            // ガチャ名
            gachaLog.GachaName = gachaName;

            // ガチャ実行時のユーザー状態
            gachaLog.GachaUserStatus = (int)gachaUserStatus;

            // Send is inherited and runs only after every assignment above, including the computed
            // event lose flag.
            gachaLog.Send();
        }

        /// <summary>
        /// Returns the battle lose flag from the user's war field data for scenarios that belong to
        /// currently open events, or 0 when no such entry has a nonzero flag. When several entries
        /// are nonzero, the last one in list order wins: flags 0, 2, 3 give 3. The method reads no
        /// instance state.
        /// </summary>
        private int GetEventLoseFlag()
        {
            // 開催中イベントのシナリオで立っているバトル敗北フラグ
            int battleLoseFlag = 0;
            List<int> validEventIds = new List<int>();
            // Only events whose schedules are open at call time count. With no open schedule the
            // ID list stays empty, and the method returns 0.
            List<EventSchedule> openingEventSchedules = new EventScheduleBuilder().BuildOpeningEventSchedules();
            openingEventSchedules.ForEach(schedule => validEventIds.Add(schedule.EventID));

            // The master table is fetched from HeapManager by its type name string and cast to its
            // type. The key is typeof(...).ToString(), so it follows the full type name.
            EventNPCWarFieldMaster eventNPCWarFieldMaster =
                (EventNPCWarFieldMaster)TeldaRel.Transaction.HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
            // Keeps the master entries whose EventID, cast to int, is among the open event IDs.
            List<EventNPCWarFieldMasterEntry> openingEventNPCWarFieldMasterEntry = eventNPCWarFieldMaster.GetAllMatchedEntry<
                                                                                                      EventNPCWarFieldMasterEntry>
                (entry => validEventIds.Contains((int)entry.EventID));

            // Duplicate scenario IDs are harmless because this list is only used for Contains.
            List<uint> validScenarioIds = new List<uint>();
            openingEventNPCWarFieldMasterEntry.ForEach(entry => validScenarioIds.Add(entry.ScenarioID));

            // The user's own war field data is fetched from HeapManager the same way as the
            // master.
            UserNPCWarFieldData userNPCWarFieldData =
                (UserNPCWarFieldData)TeldaRel.Transaction.HeapManager.Get(typeof(UserNPCWarFieldData).ToString());
            List<UserNPCWarFieldDataEntry> result = userNPCWarFieldData.GetAllMatchedEntry<UserNPCWarFieldDataEntry>(userData =>
                                                                                                                     validScenarioIds.
                                                                                                                         Contains
                                                                                                                         (userData.
                                                                                                                              ScenarioID));
            // Zero flags are skipped, so a later entry with flag 0 cannot clear an earlier nonzero
            // one.
            result.ForEach(userData =>
            {
                if (userData.BattleLoseFlag != 0)
                {
                    battleLoseFlag = userData.BattleLoseFlag;
                }
            });

            return battleLoseFlag;
        }
    }
}
