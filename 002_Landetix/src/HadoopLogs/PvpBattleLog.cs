/*
 * Builds one PVP_BATTLE log record, id 030101, for a PvP battle. Each public property keeps its
 * value in a private field, and its setter also writes the value into the inherited LogEntry under
 * the snake_case key of the same name. The full constructor sets EventId and then assigns every
 * argument through these properties, so a record built that way has its LogEntry filled in one
 * pass. The Dictionary and Hashtable constructors instead pass the raw data to the base class
 * initializers and set no property here. LogId, LogFields, SakashoLogLabel and NeedCheck override
 * base members with fixed values for this log type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.HadoopLogs
{
	/// <summary>
	/// {log_id} 030101
	/// {label} PVP_BATTLE
	/// </summary>
	public class PvpBattleLog : ComboLogBase
	{
		/// <summary>
		/// Kept as a string because the leading zero is part of the id; parsed as an int, "030101"
		/// would become 30101.
		/// </summary>
		private string logId = "030101";
		/// <summary>
		/// Key names in output order; each setter below writes under one of these exact strings, so
		/// renaming an entry here without changing the matching setter splits the two apart.
		/// readonly only fixes which List instance is held, and LogFields returns that instance
		/// directly, so a caller that edits it changes the field set of this record.
		/// </summary>
		private readonly List<string> logFields = new List<string>() { "use_main_obj_id", "use_main_obj_rarity", "use_main_obj_lv", "use_main_obj_wisdom", "use_main_obj_luck", "user_strength", "start_rating", "result", "target_rank", "target_user_id", "target_max_strength", "target_current_strength", "user_current_strength", "use_bp", "bp_recover_item_use_num", "bp_full_recover_item_use_num", "current_bp", "chain_point", "before_rating", "after_rating", "target_before_rating", "target_after_rating", "total_battle_count", "attack_order_score", "target_attack_order_score", "start_gauge", "target_start_gauge", "get_win_pvp_point", "get_win_money", "get_pvp_point_gold", "get_pvp_point_material", "get_other", "get_range_gold", "get_range_obj_id", "get_range_medal", "after_user_rating", "is_skip_battle", "combo_skill" };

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

		// {start_rating} 開始時のPvPレート
		private int startRating;

		// {result} 対戦結果
		private int result;

		// {target_rank} 対戦相手の順位
		private int targetRank;

		// {target_user_id} 対戦相手のユーザーID
		private uint targetUserId;

		// {target_max_strength} 対戦相手の最大HP
		private uint targetMaxStrength;

		// {target_current_strength} 対戦相手の戦闘終了後のHP
		private uint targetCurrentStrength;

		// {user_current_strength} 対戦終了後のHP
		private uint userCurrentStrength;

		// {use_bp} 消費BP
		private int useBp;

		// {bp_recover_item_use_num} BP回復アイテムの使用回数
		private int bpRecoverItemUseNum;

		// {bp_full_recover_item_use_num} BP全回復アイテムの使用回数
		private int bpFullRecoverItemUseNum;

		// {current_bp} 対戦終了後の残りBP
		private int currentBp;

		// {chain_point} 獲得連動ポイント
		private int chainPoint;

		// {before_rating} 戦闘前のPvPレート
		private int beforeRating;

		// {after_rating} 戦闘後のPvPレート
		private int afterRating;

		// {target_before_rating} 対戦相手の戦闘前のレーティング
		private int targetBeforeRating;

		// {target_after_rating} 対戦相手の戦闘後のレーティング
		private int targetAfterRating;

		// {total_battle_count} 対戦回数
		private int totalBattleCount;

		// {attack_order_score} プレイヤー側の攻撃順
		private string attackOrderScore;

		// {target_attack_order_score} 対戦相手側の攻撃順
		private string targetAttackOrderScore;

		// {start_gauge} プレイヤー側の開始時ゲージ
		private string startGauge;

		// {target_start_gauge} 対戦相手側の開始時ゲージ
		private string targetStartGauge;

		// {get_win_pvp_point} 獲得決戦ポイント
		private int getWinPvpPoint;

		// {get_win_money} 獲得したお金
		private int getWinMoney;

		// {get_pvp_point_gold} 戦利品：決戦ショップ金アイテム数
		private int getPvpPointGold;

		// {get_pvp_point_material} 戦利品：決戦増強素材数
		private int getPvpPointMaterial;

		// {get_other} その他の戦利品
		private string getOther;

		// {get_range_gold} 戦利品：討伐戦金アイテム数
		private int getRangeGold;

		// {get_range_obj_id} 戦利品：討伐戦報酬戦士ID
		private string getRangeObjId;

		// {get_range_medal} 戦利品：討伐戦称号メダル
		private string getRangeMedal;

		// {after_user_rating} 対戦終了後のプレイヤーのPvPレート
		private int afterUserRating;

		// {is_skip_battle} 戦闘をスキップしたかどうか
		private int isSkipBattle;

		// {combo_skill} 連撃スキル
		private string comboSkill;

		/// <summary>
		/// Arguments go through the property setters, not straight into the fields, because only
		/// the setters write LogEntry; assigning fields directly would leave those keys absent. For
		/// example, passing startRating 1500 leaves both startRating and LogEntry["start_rating"]
		/// at 1500.
		/// </summary>
		public PvpBattleLog(int eventId, string useMainObjId, string useMainObjRarity, string useMainObjLv, string useMainObjWisdom, string useMainObjLuck, string userStrength, int startRating, int result, int targetRank, uint targetUserId, uint targetMaxStrength, uint targetCurrentStrength, uint userCurrentStrength, int useBp, int bpRecoverItemUseNum, int bpFullRecoverItemUseNum, int currentBp, int chainPoint, int beforeRating, int afterRating, int targetBeforeRating, int targetAfterRating, int totalBattleCount, string attackOrderScore, string targetAttackOrderScore, string startGauge, string targetStartGauge, int getWinPvpPoint, int getWinMoney, int getPvpPointGold, int getPvpPointMaterial, string getOther, int getRangeGold, string getRangeObjId, string getRangeMedal, int isSkipBattle, string comboSkill) {
			// EventId is a base class member with no LogEntry write in this file, and it is set
			// before any property.
			EventId = eventId;
			UseMainObjId = useMainObjId;
			UseMainObjRarity = useMainObjRarity;
			UseMainObjLv = useMainObjLv;
			UseMainObjWisdom = useMainObjWisdom;
			UseMainObjLuck = useMainObjLuck;
			UserStrength = userStrength;
			StartRating = startRating;
			Result = result;
			TargetRank = targetRank;
			TargetUserId = targetUserId;
			TargetMaxStrength = targetMaxStrength;
			TargetCurrentStrength = targetCurrentStrength;
			UserCurrentStrength = userCurrentStrength;
			UseBp = useBp;
			BpRecoverItemUseNum = bpRecoverItemUseNum;
			BpFullRecoverItemUseNum = bpFullRecoverItemUseNum;
			CurrentBp = currentBp;
			ChainPoint = chainPoint;
			BeforeRating = beforeRating;
			AfterRating = afterRating;
			TargetBeforeRating = targetBeforeRating;
			TargetAfterRating = targetAfterRating;
			TotalBattleCount = totalBattleCount;
			AttackOrderScore = attackOrderScore;
			TargetAttackOrderScore = targetAttackOrderScore;
			StartGauge = startGauge;
			TargetStartGauge = targetStartGauge;
			GetWinPvpPoint = getWinPvpPoint;
			GetWinMoney = getWinMoney;
			GetPvpPointGold = getPvpPointGold;
			GetPvpPointMaterial = getPvpPointMaterial;
			GetOther = getOther;
			GetRangeGold = getRangeGold;
			GetRangeObjId = getRangeObjId;
			GetRangeMedal = getRangeMedal;
			IsSkipBattle = isSkipBattle;
			ComboSkill = comboSkill;
		}

		/// <summary>
		/// Leaves strings null and numbers zero, and this class writes nothing to LogEntry until a
		/// property is set.
		/// </summary>
		public PvpBattleLog() {}

		/// <summary>
		/// Hands the dictionary to the base InitializeByDict; no property of this class is assigned
		/// here, so the private fields keep their defaults unless that initializer sets them.
		/// </summary>
		public PvpBattleLog(Dictionary<string, object> logDict) {
			InitializeByDict(logDict);
		}

		/// <summary>
		/// Same as the dictionary constructor, but for a non-generic Hashtable through
		/// InitializeByHash.
		/// </summary>
		public PvpBattleLog(Hashtable logHash) {
			InitializeByHash(logHash);
		}

		/// <summary>
		/// Fixed at true for every instance; it does not depend on any field value.
		/// </summary>
		public override bool NeedCheck => true;

		// ログの大分類
		public override string SakashoLogLabel => "PVP_BATTLE";

		/// <summary>
		/// Every property below follows this pattern: the getter returns the field, and the setter
		/// updates the field and then mirrors it into LogEntry. Setting a property again writes the
		/// same key again, so the entry follows the latest value as long as LogEntry is only
		/// written through the property.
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
				// A null value is still written under the key as null rather than skipped.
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
				// Numeric properties write the number itself, not a formatted string.
				LogEntry["start_rating"] = startRating;
			}
		}

		public int Result
		{
			get
			{
				return result;
			}
			set
			{
				result = value;
				// Stored as given; this class applies no range check or mapping to the result
				// code.
				LogEntry["result"] = result;
			}
		}

		public int TargetRank
		{
			get
			{
				return targetRank;
			}
			set
			{
				targetRank = value;
				LogEntry["target_rank"] = targetRank;
			}
		}

		public uint TargetUserId
		{
			get
			{
				return targetUserId;
			}
			set
			{
				targetUserId = value;
				// Typed uint, so an id above int.MaxValue, such as 3000000000, is held without
				// wrapping to a negative number.
				LogEntry["target_user_id"] = targetUserId;
			}
		}

		public uint TargetMaxStrength
		{
			get
			{
				return targetMaxStrength;
			}
			set
			{
				targetMaxStrength = value;
				// The strength values are uint, so they cannot hold a negative number, while the
				// rating and BP values are int.
				LogEntry["target_max_strength"] = targetMaxStrength;
			}
		}

		public uint TargetCurrentStrength
		{
			get
			{
				return targetCurrentStrength;
			}
			set
			{
				targetCurrentStrength = value;
				LogEntry["target_current_strength"] = targetCurrentStrength;
			}
		}

		public uint UserCurrentStrength
		{
			get
			{
				return userCurrentStrength;
			}
			set
			{
				userCurrentStrength = value;
				LogEntry["user_current_strength"] = userCurrentStrength;
			}
		}

		public int UseBp
		{
			get
			{
				return useBp;
			}
			set
			{
				useBp = value;
				LogEntry["use_bp"] = useBp;
			}
		}

		public int BpRecoverItemUseNum
		{
			get
			{
				return bpRecoverItemUseNum;
			}
			set
			{
				bpRecoverItemUseNum = value;
				LogEntry["bp_recover_item_use_num"] = bpRecoverItemUseNum;
			}
		}

		public int BpFullRecoverItemUseNum
		{
			get
			{
				return bpFullRecoverItemUseNum;
			}
			set
			{
				bpFullRecoverItemUseNum = value;
				LogEntry["bp_full_recover_item_use_num"] = bpFullRecoverItemUseNum;
			}
		}

		public int CurrentBp
		{
			get
			{
				return currentBp;
			}
			set
			{
				currentBp = value;
				// Taken as passed in; nothing here derives it from UseBp or the recovery item
				// counts.
				LogEntry["current_bp"] = currentBp;
			}
		}

		public int ChainPoint
		{
			get
			{
				return chainPoint;
			}
			set
			{
				chainPoint = value;
				LogEntry["chain_point"] = chainPoint;
			}
		}

		public int BeforeRating
		{
			get
			{
				return beforeRating;
			}
			set
			{
				beforeRating = value;
				LogEntry["before_rating"] = beforeRating;
			}
		}

		public int AfterRating
		{
			get
			{
				return afterRating;
			}
			set
			{
				afterRating = value;
				// Before and after ratings are set independently; no difference between them is
				// computed here.
				LogEntry["after_rating"] = afterRating;
			}
		}

		public int TargetBeforeRating
		{
			get
			{
				return targetBeforeRating;
			}
			set
			{
				targetBeforeRating = value;
				LogEntry["target_before_rating"] = targetBeforeRating;
			}
		}

		public int TargetAfterRating
		{
			get
			{
				return targetAfterRating;
			}
			set
			{
				targetAfterRating = value;
				LogEntry["target_after_rating"] = targetAfterRating;
			}
		}

		public int TotalBattleCount
		{
			get
			{
				return totalBattleCount;
			}
			set
			{
				totalBattleCount = value;
				LogEntry["total_battle_count"] = totalBattleCount;
			}
		}

		public string AttackOrderScore
		{
			get
			{
				return attackOrderScore;
			}
			set
			{
				attackOrderScore = value;
				// Kept as a string, so whatever text form the caller builds is logged unchanged.
				LogEntry["attack_order_score"] = attackOrderScore;
			}
		}

		public string TargetAttackOrderScore
		{
			get
			{
				return targetAttackOrderScore;
			}
			set
			{
				targetAttackOrderScore = value;
				LogEntry["target_attack_order_score"] = targetAttackOrderScore;
			}
		}

		public string StartGauge
		{
			get
			{
				return startGauge;
			}
			set
			{
				startGauge = value;
				LogEntry["start_gauge"] = startGauge;
			}
		}

		public string TargetStartGauge
		{
			get
			{
				return targetStartGauge;
			}
			set
			{
				targetStartGauge = value;
				LogEntry["target_start_gauge"] = targetStartGauge;
			}
		}

		public int GetWinPvpPoint
		{
			get
			{
				return getWinPvpPoint;
			}
			set
			{
				getWinPvpPoint = value;
				LogEntry["get_win_pvp_point"] = getWinPvpPoint;
			}
		}

		public int GetWinMoney
		{
			get
			{
				return getWinMoney;
			}
			set
			{
				getWinMoney = value;
				LogEntry["get_win_money"] = getWinMoney;
			}
		}

		public int GetPvpPointGold
		{
			get
			{
				return getPvpPointGold;
			}
			set
			{
				getPvpPointGold = value;
				LogEntry["get_pvp_point_gold"] = getPvpPointGold;
			}
		}

		public int GetPvpPointMaterial
		{
			get
			{
				return getPvpPointMaterial;
			}
			set
			{
				getPvpPointMaterial = value;
				LogEntry["get_pvp_point_material"] = getPvpPointMaterial;
			}
		}

		public string GetOther
		{
			get
			{
				return getOther;
			}
			set
			{
				getOther = value;
				// A free text string; this class does not parse or split it.
				LogEntry["get_other"] = getOther;
			}
		}

		public int GetRangeGold
		{
			get
			{
				return getRangeGold;
			}
			set
			{
				getRangeGold = value;
				LogEntry["get_range_gold"] = getRangeGold;
			}
		}

		public string GetRangeObjId
		{
			get
			{
				return getRangeObjId;
			}
			set
			{
				getRangeObjId = value;
				LogEntry["get_range_obj_id"] = getRangeObjId;
			}
		}

		public string GetRangeMedal
		{
			get
			{
				return getRangeMedal;
			}
			set
			{
				getRangeMedal = value;
				LogEntry["get_range_medal"] = getRangeMedal;
			}
		}

		public int IsSkipBattle
		{
			get
			{
				return isSkipBattle;
			}
			set
			{
				isSkipBattle = value;
				// An int flag rather than a bool; any value passed in is written unchanged.
				LogEntry["is_skip_battle"] = isSkipBattle;
			}
		}

		public string ComboSkill
		{
			get
			{
				return comboSkill;
			}
			set
			{
				comboSkill = value;
				// The last argument of the full constructor, so it is the last key that
				// constructor writes.
				LogEntry["combo_skill"] = comboSkill;
			}
		}

		/// <summary>
		/// Returns the shared list instance, not a copy.
		/// </summary>
		public override List<string> LogFields => logFields;

		/// <summary>
		/// Returns the value of logId, "030101".
		/// </summary>
		public override string LogId => logId;

	}
}
