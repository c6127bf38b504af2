/*
 * Builds and sends log records for items spent during a quest session. The static Send reads a
 * session entry and looks up its war-field master entry through the transaction heap to get the
 * scenario ID and title. It then creates one record for each item kind whose usage count is above
 * zero: empty-life recovery and round extension. Each property setter stores its value and also
 * writes it as a string into LogEntry under the matching field name, so constructing a record
 * fills LogEntry as a side effect. LogFields and LogId give the base class the field list and
 * identifier for this record type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Inventory;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// SDKログ クエスト消費アイテム
	/// </summary>
	public class QuestUseItemLog : ComboLogBase
	{
		private static System.Action<QuestUseItemLog> isw;
		#region SDKログ用定義
        /// <summary>
        /// Identifier returned by the LogId override below.
        /// </summary>
        private string logId = "010104";
        /// <summary>
        /// Field names exposed through LogFields; each one matches a key written by one of the
        /// property setters below.
        /// </summary>
        private List<string> logFields = new List<string>(){"session_id", "scenario_id", "quest_id", "quest_name", "is_clrd", "use_item_id", "use_item_num", "use_item_type"};
		#endregion

		#region 定数定義
		#endregion

		#region メンバ変数定義
        private long sessionId;
        private uint scenarioId;
        private uint questId;
        private string questName;
        private int isClrd;
        private uint useItemType;
        private uint useItemId;
        private uint useItemNum;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Assigns through the properties rather than the fields so every value is also written
		/// into LogEntry; skipping a property here would leave its key absent from the entry.
		/// </summary>
		public QuestUseItemLog(
			long sessionId,
			uint scenarioId,
			uint questId,
			string questName,
			int isClrd,
			uint itemType,
			uint itemId,
			uint itemNum)
		{
			SessionId = sessionId;
			ScenarioId = scenarioId;
			QuestId = questId;
			QuestName = questName;
			IsClrd = isClrd;
			UseItemType = itemType;
			UseItemId = itemId;
			UseItemNum = itemNum;
		}

		/// <summary>
		/// Leaves every field at its default and writes nothing into LogEntry from this class.
		/// </summary>
		public QuestUseItemLog()
		{
		}
		/// <summary>
		/// Hands the dictionary to the inherited initializer; the private fields of this class are
		/// not assigned by this constructor itself.
		/// </summary>
		public QuestUseItemLog(Dictionary<string, object> logDict) 
		{
			this.InitializeByDict(logDict);
		}
		/// <summary>
		/// Same as the dictionary form, but for a Hashtable source.
		/// </summary>
		public QuestUseItemLog(Hashtable logHash) 
		{
			this.InitializeByHash(logHash);
		}
		#endregion





		#region 送信
		/// <summary>
		/// Creates up to two records (recovery items, then round extensions), sends each one, and
		/// returns them all; the list is empty when neither count is positive.
		/// </summary>
		public static List<QuestUseItemLog> Send(UserWarFieldSessionDataEntry userWarFieldSessionData)
		{
			var itemLogs = new List<QuestUseItemLog>();
			
			// The session's creation value doubles as session_id for every record from this
			// session.
			var sessionId = userWarFieldSessionData.CreatedAt;
			var warFieldId = userWarFieldSessionData.WarFieldID;
			// The master table is fetched from the heap by the full name of its type and cast with
			// as, then queried by the war-field ID as a string.
			var warFieldMaster = TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldMaster).ToString()) as WarFieldMaster;
			var warFieldMasterEntry = warFieldMaster.GetEntry(warFieldId.ToString()) as WarFieldMasterEntry;
			
			// 09A_クエスト完了：回復アイテムを使用・延長アイテムを使用
			var statisticData = userWarFieldSessionData.Statistic;
			// The cleared flag is logged as 1 or 0 rather than as a bool.
			var isClrd = statisticData.IsAlreadyCleared  ? 1: 0;
			
			global::Debug.LogWarning(warFieldId);
			
			// Defaults used when no master entry is found: scenario 0 and an empty quest name.
			var scenarioId = 0U;
			var questName = String.Empty;
			if (warFieldMasterEntry != null)
			{
				scenarioId = warFieldMasterEntry.ScenarioID;
				questName = warFieldMasterEntry.Title;
			}
			
			// 回復アイテムの使用数
			var recoverEmptyLifeCount = statisticData.RecoverEmptyLifeWithoutUnitsAlive +
			                            statisticData.RecoverEmptyLifeWithUnitsAlive;
			// Both recovery counters are summed into one record; for example, 2 uses with no units
			// alive plus 1 with units alive gives a single record with use_item_num 3.
			if (recoverEmptyLifeCount > 0)
			{
				// Item type and element come from InventoryItemType.RecoverEmptyLife, and the
				// war-field ID is logged as quest_id.
				var useRecoverEmptyLifeItemLog = new QuestUseItemLog(
					sessionId,
					scenarioId,
					warFieldId,
					questName,
					isClrd,
					InventoryItemType.RecoverEmptyLife.TypeID,
					InventoryItemType.RecoverEmptyLife.ElementID,
					recoverEmptyLifeCount
					);
				itemLogs.Add(useRecoverEmptyLifeItemLog);
			}
			
			var extendRoundCount = statisticData.ExtendRound;
			// A record is only produced when at least one round extension was used.
			if (extendRoundCount > 0)
			{
				var useExtendRoundItemLog = new QuestUseItemLog(
					sessionId,
					scenarioId,
					warFieldId,
					questName,
					isClrd,
					InventoryItemType.ExtendRound.TypeID,
					InventoryItemType.ExtendRound.ElementID,
					extendRoundCount
					);
				itemLogs.Add(useExtendRoundItemLog);
			}
			
			// Each record is printed to the debug log and then sent through the inherited Send,
			// with recovery before extension.
			itemLogs.ForEach(log=>{
				global::Debug.Log("HadoopLog: " + log.ToString());
				log.Send();
			});
			
			
			return itemLogs;
		}
		#endregion

		#region プロパティ
        // get only
		public override bool NeedCheck { get { return true; } }
        /// <summary>
        /// Label this record type reports to the base class.
        /// </summary>
        public override string SakashoLogLabel { get { return "QUEST_USE_ITEM"; } }
        // get set
        // session_id
        public long SessionId
        {
            get { return this.sessionId; }
            // Like every setter below, this keeps the field and the LogEntry value in step; the
            // entry holds the string form of the number.
            set {
                this.sessionId = value;
                LogEntry["session_id"] = this.sessionId.ToString();
            }
        }
        // scenario_id
        public uint ScenarioId
        {
            get { return this.scenarioId; }
            set {
                this.scenarioId = value;
                LogEntry["scenario_id"] = this.scenarioId.ToString();
            }
        }
        // quest_id
        public uint QuestId
        {
            get { return this.questId; }
            set {
                this.questId = value;
                LogEntry["quest_id"] = this.questId.ToString();
            }
        }
        // quest_name
        public string QuestName
        {
            get { return this.questName; }
            set {
                this.questName = value;
                // The quest name is passed through ToString like the numeric fields.
                LogEntry["quest_name"] = this.questName.ToString();
            }
        }
        // is_clrd
        public int IsClrd
        {
            get { return this.isClrd; }
            set {
                this.isClrd = value;
                LogEntry["is_clrd"] = this.isClrd.ToString();
            }
        }
        // use_item_type
        public uint UseItemType
        {
            get { return this.useItemType; }
            set {
                this.useItemType = value;
                LogEntry["use_item_type"] = this.useItemType.ToString();
            }
        }
        // use_item_id
        public uint UseItemId
        {
            get { return this.useItemId; }
            set {
                this.useItemId = value;
                LogEntry["use_item_id"] = this.useItemId.ToString();
            }
        }
        // use_item_num
        public uint UseItemNum
        {
            get { return this.useItemNum; }
            set {
                this.useItemNum = value;
                LogEntry["use_item_num"] = this.useItemNum.ToString();
            }
        }
		/// <summary>
		/// Returns the same list instance on each call.
		/// </summary>
		public override List<string> LogFields { get { return logFields; } }
		public override string LogId { get { return logId; } }
		#endregion
	}
}
