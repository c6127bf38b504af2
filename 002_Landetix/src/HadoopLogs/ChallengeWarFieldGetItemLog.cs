/*
 * Builds the log for an item gained during a challenge war field run. Create looks up the current
 * challenge session entry and lets the base constructor fill session and master values. It then
 * records the stage number, the field and the item's id, count and type. Each setter copies its
 * value into LogEntry under the matching key. LogFields extends the shared base keys once and
 * reuses the list.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// チャレンジ戦場アイテム取得ログ
	/// </summary>
	public class ChallengeWarFieldGetItemLog : ChallengeWarFieldLogBase
	{
		#region セットされていないキーの初期設定

		/// <summary>
		/// Static and built lazily on the first read of LogFields; shared by every instance.
		/// </summary>
		private static List<string> logFields = null;

		#endregion

		#region static 変数 : Dao.PlayerData.UserChallengeWarFieldSessionData からデータ取得する為の条件

		/// <summary>
		/// Chooses the session entry flagged current; Create uses the first match.
		/// </summary>
		private static Predicate<UserChallengeWarFieldSessionDataEntry> PredicateOfCurrentUserChallengeWarFieldSessionDataEntry = (e) => e.Current;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChallengeWarFieldGetItemLog(UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry) : base(userChallengeWarFieldSessionDataEntry)
		{
		}

		#region 作成

		/// <summary>
		/// The item values are copied unchanged; only the stage number is derived.
		/// </summary>
		public static ChallengeWarFieldGetItemLog Create(UserWarFieldChainDataEntry userWarFieldChainDataEntry, uint getItemId, uint getItemNum, uint getItemType)
		{
			var userChallengeWarFieldSessionDataEntry = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>().GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>(PredicateOfCurrentUserChallengeWarFieldSessionDataEntry);
			var log = new ChallengeWarFieldGetItemLog(userChallengeWarFieldSessionDataEntry);

			// Always counts the next stage, unlike the end log, which keeps ChainCount on failure.
			// ChainCount 2 logs stage 3.
			log.StageCount    = userWarFieldChainDataEntry.ChainCount + 1; // 次のステージ数
			log.FieldId       = userWarFieldChainDataEntry.WarFieldID;
			log.GetItemId     = getItemId;
			log.GetItemNum    = getItemNum;
			log.GetItemType   = getItemType;

			return log;
		}

		#endregion

		/// <summary>
		/// ログID
		/// </summary>
		public override string LogId
		{
			get
			{
				return "050105";
			}
		}

		/// <summary>
		/// サカショのログラベル
		/// </summary>
		public override string SakashoLogLabel
		{
			get
			{
				return "CHALLENGE_WAR_FIELD_GET_ITEM";
			}
		}

		/// <summary>
		/// Gets the log fields.
		/// </summary>
		/// <value>The log fields.</value>
		public override List<string> LogFields
		{
			get {
				if (logFields == null) {
					// Copying BaseLogFields keeps the base keys first and leaves the shared base
					// list unmodified when this log's keys are appended.
					logFields = new List<string>(BaseLogFields);
					logFields.AddRange(new List<string>{
						"stage_count",
						"field_id",
						"get_item_id",
						"get_item_num",
						"get_item_type",
					});
				}
				return logFields;
			}
		}

		/// <summary>
		/// Stage count(時短対応前のステージ数)
		/// </summary>
		/// <value>The stage count.</value>
		public uint StageCount
		{
			get { return this.stageCount;}
			set
			{
				this.stageCount = value;
				this.LogEntry["stage_count"] = this.stageCount;
			}
		}

		/// <summary>
		/// Field id
		/// </summary>
		/// <value>The field id.</value>
		public uint FieldId
		{
			get { return this.fieldId;}
			set
			{
				this.fieldId = value;
				this.LogEntry["field_id"] = this.fieldId;
			}
		}

		/// <summary>
		/// 取得したアイテムのID
		/// </summary>
		/// <value>The get item id.</value>
		public uint GetItemId
		{
			get { return this.getItemId;}
			set
			{
				this.getItemId = value;
				this.LogEntry["get_item_id"] = this.getItemId;
			}
		}

		/// <summary>
		/// 取得したアイテム数
		/// </summary>
		/// <value>The get item number.</value>
		public uint GetItemNum
		{
			get { return this.getItemNum;}
			set
			{
				this.getItemNum = value;
				this.LogEntry["get_item_num"] = this.getItemNum;
			}
		}

		/// <summary>
		/// 取得したアイテムのタイプ
		/// 1:アイテム, 2:装備品
		/// チャレンジ戦場マスタの入手アイテム内を参照
		/// </summary>
		/// <value>The get item number.</value>
		public uint GetItemType
		{
			get { return this.getItemType;}
			set
			{
				// Stored as given; Create does not check it against the 1 or 2 listed above.
				this.getItemType = value;
				this.LogEntry["get_item_type"] = this.getItemType;
			}
		}

		#region マンスリーチャレンジ期間中のトラップログ記録用に項目を追加

		/// <summary>
		/// Backing fields read 0 until they are set; Create sets all five.
		/// </summary>
		private uint stageCount;
		private uint fieldId;
		private uint getItemId;
		private uint getItemNum;
		private uint getItemType;

		#endregion
	}
}
