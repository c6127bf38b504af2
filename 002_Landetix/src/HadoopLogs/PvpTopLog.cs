/*
 * Builds one PVP_TOP log record, id 030102, that captures the player's main unit stats, rating,
 * held PvP points, the opponent choice and three enemy unit ids. Each property setter stores its
 * value in a private field and mirrors it into the inherited LogEntry under the matching
 * snake_case key. The full constructor runs every argument through those setters, while the
 * Dictionary and Hashtable constructors defer to the base initializers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// {log_id} 030102
	/// {label} PVP_TOP
	/// </summary>
	public class PvpTopLog : ComboLogBase
	{
		/// <summary>
		/// The leading zero matters, so the id is kept as a string.
		/// </summary>
		private string logId = "030102";
		/// <summary>
		/// Twelve key names, and each one matches the key written by one property setter below.
		/// </summary>
		private readonly List<string> logFields = new List<string>() { "use_main_obj_id", "use_main_obj_rarity", "use_main_obj_lv", "use_main_obj_wisdom", "use_main_obj_luck", "user_strength", "start_rating", "total_pv_point", "target_choice", "enemy_obj_id1", "enemy_obj_id2", "enemy_obj_id3" };

		// {use_main_obj_id} 主に使用する戦士の戦士ID
		private string useMainObjId;

		// {use_main_obj_rarity} 主に使用する戦士のレア度
		private string useMainObjRarity;

		// {use_main_obj_lv} 主に使用する戦士のLv
		private string useMainObjLv;

		// {use_main_obj_wisdom} 主に使用する戦士の知力
		private string useMainObjWisdom;

		// {use_main_obj_luck} 主に使用する戦士の運
		private string useMainObjLuck;

		// {user_strength} 総合力
		private string userStrength;

		// {start_rating} 開始時のPVPレート
		private int startRating;

		// {total_pv_point} プレイヤーの所持決戦ポイント
		private int totalPvPoint;

		// {target_choice} 対戦相手の選択
		private string targetChoice;

		// {enemy_obj_id1} 対戦相手１の戦士ID
		private string enemyObjId1;

		// {enemy_obj_id2} 対戦相手２の戦士ID
		private string enemyObjId2;

		// {enemy_obj_id3} 対戦相手３の戦士ID
		private string enemyObjId3;

		/// <summary>
		/// Sets EventId first and then assigns each argument through its property, so all twelve
		/// keys reach LogEntry; writing the fields directly would skip LogEntry.
		/// </summary>
		public PvpTopLog(int eventId, string useMainObjId, string useMainObjRarity, string useMainObjLv, string useMainObjWisdom, string useMainObjLuck, string userStrength, int startRating, int totalPvPoint, string targetChoice, string enemyObjId1, string enemyObjId2, string enemyObjId3) {
			EventId = eventId;
			UseMainObjId = useMainObjId;
			UseMainObjRarity = useMainObjRarity;
			UseMainObjLv = useMainObjLv;
			UseMainObjWisdom = useMainObjWisdom;
			UseMainObjLuck = useMainObjLuck;
			UserStrength = userStrength;
			StartRating = startRating;
			TotalPvPoint = totalPvPoint;
			TargetChoice = targetChoice;
			EnemyObjId1 = enemyObjId1;
			EnemyObjId2 = enemyObjId2;
			EnemyObjId3 = enemyObjId3;
		}

		/// <summary>
		/// Fields stay at their defaults, and this class writes no key until a property is set.
		/// </summary>
		public PvpTopLog() {}

		/// <summary>
		/// Delegates to the base InitializeByDict, and no property here is assigned, so the fields
		/// keep their defaults unless that initializer sets them.
		/// </summary>
		public PvpTopLog(Dictionary<string, object> logDict) {
			InitializeByDict(logDict);
		}

		/// <summary>
		/// Same as the dictionary constructor, but for a Hashtable through InitializeByHash.
		/// </summary>
		public PvpTopLog(Hashtable logHash) {
			InitializeByHash(logHash);
		}

		public override bool NeedCheck => true;

		// ログの大分類
		public override string SakashoLogLabel => "PVP_TOP";

		/// <summary>
		/// Each property below works the same way: the getter returns the field, and the setter
		/// writes the field and then the same value into LogEntry, overwriting that key on every
		/// set.
		/// </summary>
		public string UseMainObjId
		{
			get
			{
				return useMainObjId;
			}
			set
			{
				useMainObjId = value;
				LogEntry["use_main_obj_id"] = useMainObjId;
			}
		}

		public string UseMainObjRarity
		{
			get
			{
				return useMainObjRarity;
			}
			set
			{
				useMainObjRarity = value;
				LogEntry["use_main_obj_rarity"] = useMainObjRarity;
			}
		}

		public string UseMainObjLv
		{
			get
			{
				return useMainObjLv;
			}
			set
			{
				useMainObjLv = value;
				LogEntry["use_main_obj_lv"] = useMainObjLv;
			}
		}

		public string UseMainObjWisdom
		{
			get
			{
				return useMainObjWisdom;
			}
			set
			{
				useMainObjWisdom = value;
				LogEntry["use_main_obj_wisdom"] = useMainObjWisdom;
			}
		}

		public string UseMainObjLuck
		{
			get
			{
				return useMainObjLuck;
			}
			set
			{
				useMainObjLuck = value;
				LogEntry["use_main_obj_luck"] = useMainObjLuck;
			}
		}

		public string UserStrength
		{
			get
			{
				return userStrength;
			}
			set
			{
				userStrength = value;
				LogEntry["user_strength"] = userStrength;
			}
		}

		public int StartRating
		{
			get
			{
				return startRating;
			}
			set
			{
				startRating = value;
				LogEntry["start_rating"] = startRating;
			}
		}

		public int TotalPvPoint
		{
			get
			{
				return totalPvPoint;
			}
			set
			{
				totalPvPoint = value;
				// Written as an int, not as text.
				LogEntry["total_pv_point"] = totalPvPoint;
			}
		}

		public string TargetChoice
		{
			get
			{
				return targetChoice;
			}
			set
			{
				targetChoice = value;
				LogEntry["target_choice"] = targetChoice;
			}
		}

		public string EnemyObjId1
		{
			get
			{
				return enemyObjId1;
			}
			set
			{
				enemyObjId1 = value;
				// The three enemy ids are separate keys, and null is written as null.
				LogEntry["enemy_obj_id1"] = enemyObjId1;
			}
		}

		public string EnemyObjId2
		{
			get
			{
				return enemyObjId2;
			}
			set
			{
				enemyObjId2 = value;
				LogEntry["enemy_obj_id2"] = enemyObjId2;
			}
		}

		public string EnemyObjId3
		{
			get
			{
				return enemyObjId3;
			}
			set
			{
				enemyObjId3 = value;
				LogEntry["enemy_obj_id3"] = enemyObjId3;
			}
		}

		/// <summary>
		/// Returns the list itself, so any change to it alters the field set of this record.
		/// </summary>
		public override List<string> LogFields => logFields;

		public override string LogId => logId;

	}
}
