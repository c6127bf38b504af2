/*
 * Defines ranked-match log records: an abstract base with the fields shared by every ranked-match
 * log, plus listing, battle and round records that each add their own fields. Values go into
 * LogEntry keyed by field name through SetParam, either one at a time or from a parameter object
 * whose members are copied in a fixed order. Each subclass's LogFields builds a new list with the
 * base fields first and its own after them, and overrides LogId and SakashoLogLabel. A caller
 * fills the base parameters and the subclass parameters on the same instance. Values are stored as
 * their own boxed types rather than converted to strings.
 */
using System.Collections.Generic;

namespace Landetix.HadoopLogs
{
	#region 対戦ログ-基本
	public abstract class RankMatchLogBase : ComboLogBase
	{
		/// <summary>
		/// The new modifier hides a base-class member of the same name; these 14 names are shared
		/// by all ranked-match records.
		/// </summary>
		public new static readonly List<string> BaseLogFields = new List<string>() {
			"event_id",
			"term_id",
			"temp_class_id",
			"temp_class_name",
			"use_main_obj_id",
			"use_main_obj_rarity",
			"use_main_obj_lv",
			"use_main_obj_wisdom",
			"use_main_obj_luck",
			"use_main_obj_hp",
			"user_strength",
			"start_rating",
			"user_life",
			"league_id"
		};
		/// <summary>
		/// Protected, so instances exist only as one of the subclasses below.
		/// </summary>
		protected RankMatchLogBase()
		{
		}
		/// <summary>
		/// String members default to empty rather than null, so an unset value is written as an
		/// empty string; int members default to 0.
		/// </summary>
		public class BaseLogParams
		{
			public int EventID;
			public int TermID;
			public int TempClassID;
			public string TempClassName = string.Empty;
			public string UseMainObjID = string.Empty;
			public string UseMainObjRarity = string.Empty;
			public string UseMainObjLv = string.Empty;
			public string UseMainObjWisdom = string.Empty;
			public string UseMainObjLuck = string.Empty;
			public string UseMainObjHp = string.Empty;
			public string UserStrength = string.Empty;
			public int StartRating;
			public int UserLife;
			public int LeagueID;
		}
		/// <summary>
		/// Key constants used by SetParam(BaseLogParams); each must equal the matching string in
		/// BaseLogFields.
		/// </summary>
		private const string EventID = "event_id";
		private const string TermID = "term_id";
		private const string TempClassID = "temp_class_id";
		private const string TempClassName = "temp_class_name";
		private const string UseMainObjID = "use_main_obj_id";
		private const string UseMainObjRarity = "use_main_obj_rarity";
		private const string UseMainObjLv = "use_main_obj_lv";
		private const string UseMainObjWisdom = "use_main_obj_wisdom";
		private const string UseMainObjLuck = "use_main_obj_luck";
		private const string UseMainObjHp = "use_main_obj_hp";
		private const string UserStrength = "user_strength";
		private const string StartRating = "start_rating";
		private const string UserLife = "user_life";
		private const string LeagueID = "league_id";
		public override List<string> LogFields
		{
			get { return BaseLogFields; }
		}
		public override string LogId
		{
			// Each concrete subclass replaces this identifier with its own.
			get { return "04010x"; }
		}
		public override bool NeedCheck
		{
			get { return true; }
		}
		public override string SakashoLogLabel
		{
			get { return "RANKMATCH_BASE"; }
		}
		/// <summary>
		/// Overwrites any existing value for the key and does not check the key against LogFields.
		/// </summary>
		public void SetParam(string field, object param)
		{
			LogEntry[field] = param;
		}
		/// <summary>
		/// Returns null for a key that was never set instead of throwing.
		/// </summary>
		public object GetParam(string field)
		{
			if(LogEntry.ContainsKey(field))
				return LogEntry[field];
			else
				return null;
		}
		/// <summary>
		/// Copies all 14 members in BaseLogFields order; calling it again overwrites the earlier
		/// values.
		/// </summary>
		public void SetParam(BaseLogParams param)
		{
			SetParam(EventID, param.EventID);
			SetParam(TermID, param.TermID);
			SetParam(TempClassID, param.TempClassID);
			SetParam(TempClassName, param.TempClassName);
			SetParam(UseMainObjID, param.UseMainObjID);
			SetParam(UseMainObjRarity, param.UseMainObjRarity);
			SetParam(UseMainObjLv, param.UseMainObjLv);
			SetParam(UseMainObjWisdom, param.UseMainObjWisdom);
			SetParam(UseMainObjLuck, param.UseMainObjLuck);
			SetParam(UseMainObjHp, param.UseMainObjHp);
			SetParam(UserStrength, param.UserStrength);
			SetParam(StartRating, param.StartRating);
			SetParam(UserLife, param.UserLife);
			SetParam(LeagueID, param.LeagueID);
		}
	}
	#endregion

	#region 対戦ログ-リスティング
	public class RankMatchListingLog : RankMatchLogBase
	{
		public class ListingLogParams
		{
			public int Enemy1Score;
			public int Enemy2Score;
			public int Enemy3Score;
			public int Enemy4Score;
			public int Enemy5Score;
		}
		/// <summary>
		/// The five extra fields appended after the base fields for a listing record.
		/// </summary>
		public static readonly List<string> ListingLogFields = new List<string>() {
			"enemy1_score",
			"enemy2_score",
			"enemy3_score",
			"enemy4_score",
			"enemy5_score"
		};
		private const string Enemy1Score = "enemy1_score";
		private const string Enemy2Score = "enemy2_score";
		private const string Enemy3Score = "enemy3_score";
		private const string Enemy4Score = "enemy4_score";
		private const string Enemy5Score = "enemy5_score";
		public override List<string> LogFields
		{
			get
			{
				// A new list on every call: 14 base names followed by 5 listing names gives 19
				// entries, and changing it does not affect the static lists.
				List<string> fields = new List<string>();
				fields.AddRange(base.LogFields);
				fields.AddRange(ListingLogFields);
				return fields;
			}
		}
		public override string LogId
		{
			get { return "040101"; }
		}
		public override bool NeedCheck
		{
			get { return true; }
		}
		public override string SakashoLogLabel
		{
			get { return "RANKMATCH_LISTING"; }
		}
		/// <summary>
		/// Sets only the listing fields; the base fields need SetParam(BaseLogParams) as well.
		/// </summary>
		public void SetParam(ListingLogParams param)
		{
			SetParam(Enemy1Score, param.Enemy1Score);
			SetParam(Enemy2Score, param.Enemy2Score);
			SetParam(Enemy3Score, param.Enemy3Score);
			SetParam(Enemy4Score, param.Enemy4Score);
			SetParam(Enemy5Score, param.Enemy5Score);
		}
	}
	#endregion

	#region 対戦ログ-戦闘
	public class RankMatchBattleLog : RankMatchLogBase
	{
		/// <summary>
		/// Result in BattleLogParams is a plain int, so callers convert this enum themselves; a
		/// loss and a retreat share the value 0.
		/// </summary>
		public enum BattleResult
		{
			LoseOrRetreat = 0,
			Win = 1
		}
		public class BattleLogParams
		{
			public int StreakID;
			public int BeginLife;
			public int EndedLife;
			public int IsRival;
			public int Result;
			public int IsSkipBattle;
			public string ComboSkill = string.Empty;
		}
		public static readonly List<string> BattleLogFields = new List<string>() {
			"streak_id",
			"begin_life",
			"ended_life",
			"is_rival",
			"result",
			"is_skip_battle",
			"combo_skill"
		};
		private const string StreakID = "streak_id";
		private const string BeginLife = "begin_life";
		private const string EndedLife = "ended_life";
		private const string IsRival = "is_rival";
		private const string Result = "result";
		private const string IsSkipBattle = "is_skip_battle";
		private const string ComboSkill = "combo_skill";
		public override List<string> LogFields
		{
			get
			{
				// Base fields followed by battle fields: 14 + 7 = 21 names.
				List<string> fields = new List<string>();
				fields.AddRange(base.LogFields);
				fields.AddRange(BattleLogFields);
				return fields;
			}
		}
		public override string LogId
		{
			get { return "040102"; }
		}
		public override bool NeedCheck
		{
			get { return true; }
		}
		public override string SakashoLogLabel
		{
			get { return "RANKMATCH_BATTLE"; }
		}
		/// <summary>
		/// Writes the seven battle keys; the base fields are set separately.
		/// </summary>
		public void SetParam(BattleLogParams param)
		{
			SetParam(StreakID, param.StreakID);
			SetParam(BeginLife, param.BeginLife);
			SetParam(EndedLife, param.EndedLife);
			SetParam(IsRival, param.IsRival);
			SetParam(Result, param.Result);
			SetParam(IsSkipBattle, param.IsSkipBattle);
			SetParam(ComboSkill, param.ComboSkill);
		}
	}
	#endregion

	#region 対戦ログ-ラウンド
	public class RankMatchRoundLog : RankMatchLogBase
	{
		/// <summary>
		/// Values 0 to 3 line up by position with ResultNameArray; for example,
		/// (int)ResultEnum.Retreat is 2 and selects the third name.
		/// </summary>
		public enum ResultEnum
		{
			Lose = 0,
			Timeout = 1,
			Retreat = 2,
			Win = 3
		}
		public static readonly string[] ResultNameArray = new string[] {
			"敗北",
			"タイムアウト",
			"撤退",
			"勝利"
		};
		public class RoundLogParams
		{
			public int EndedStreakID;
			public int Result;
			/// <summary>
			/// Not derived from Result here; the caller supplies the matching name.
			/// </summary>
			public string ResultName = string.Empty;
			public int UseBp;
			public int Burn;
			public int IsRival;
			public int GetPoint;
		}
		public static readonly List<string> RoundLogFields = new List<string>() {
			"ended_streak_id",
			"result",
			"result_name",
			"use_bp",
			"burn",
			"is_rival",
			"get_point"
		};
		private const string EndedStreakID = "ended_streak_id";
		/// <summary>
		/// Same key strings as in the battle record, but each class writes only its own entry.
		/// </summary>
		private const string Result = "result";
		private const string ResultName = "result_name";
		private const string UseBp = "use_bp";
		private const string Burn = "burn";
		private const string IsRival = "is_rival";
		private const string GetPoint = "get_point";
		public override List<string> LogFields
		{
			get
			{
				// Base fields followed by round fields: 14 + 7 = 21 names.
				List<string> fields = new List<string>();
				fields.AddRange(base.LogFields);
				fields.AddRange(RoundLogFields);
				return fields;
			}
		}
		public override string LogId
		{
			get { return "040103"; }
		}
		public override bool NeedCheck
		{
			get { return true; }
		}
		public override string SakashoLogLabel
		{
			get { return "RANKMATCH_ROUND"; }
		}
		/// <summary>
		/// Writes the seven round keys in RoundLogFields order.
		/// </summary>
		public void SetParam(RoundLogParams param)
		{
			SetParam(EndedStreakID, param.EndedStreakID);
			SetParam(Result, param.Result);
			SetParam(ResultName, param.ResultName);
			SetParam(UseBp, param.UseBp);
			SetParam(Burn, param.Burn);
			SetParam(IsRival, param.IsRival);
			SetParam(GetPoint, param.GetPoint);
		}
	}
	#endregion
}
