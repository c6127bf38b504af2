/*
 * Records one battle against an enemy as a flat entry of thirty-three values. These cover the
 * session, scenario and quest ids, the units' life before and after, the enemy and boss flags,
 * counters from the battle result, two groups of five skill ids, and a combo skill string. The
 * static Send builds the entry from game-side inputs, writes it to the debug log, calls the
 * instance Send inherited from the base class, and returns the log. Unlike the other logs, the
 * full constructor writes LogEntry directly, while the properties below pair each backing field
 * with the same keys. LogFields, LogId and SakashoLogLabel describe the entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.HadoopLogs
{
	public class EnemyBattleLog : ComboLogBase
	{
		/// <summary>
		/// The field types vary: long for the session, uint for ids and life values, byte for the
		/// unit, and int for flags and counters. The property of the same name writes each type
		/// into LogEntry as it is.
		/// </summary>
		private long sessionId;
		private uint scenarioId;
		private uint questId;
		private byte unitId;
		private uint unit1Life;
		private uint unit2Life;
		private uint enemyId;
		private int bossFlag;
		private int attackFirstFlag;
		private int passiveSkillIDNum;
		private int resists1Num;
		private int resists2Num;
		private int resists3Num;
		private int resists4Num;
		private int resists5Num;
		private int resists6Num;
		private int killer1Num;
		private int killer2Num;
		private int result;
		private int leaderSkill;
		private int specialAttackId;
		private uint afUnitLife;
		private int skillId11;
		private int skillId12;
		private int skillId13;
		private int skillId14;
		private int skillId15;
		private int skillId21;
		private int skillId22;
		private int skillId23;
		private int skillId24;
		private int skillId25;
		private string comboSkill;
		
		/// <summary>
		/// Writes each argument straight into LogEntry rather than through the properties. On an
		/// instance built here, the backing fields keep their defaults, so the getters return 0, or
		/// null for ComboSkill, even though the entry holds the values.
		/// </summary>
		public EnemyBattleLog(long sessionId, uint scenarioId, uint questId, byte unitId, uint unit1Life, uint unit2Life, uint enemyId, int bossFlag, int attackFirstFlag, int passiveSkillIdNum, int resists1Num, int resists2Num, int resists3Num, int resists4Num, int resists5Num, int resists6Num, int killer1Num, int killer2Num, int result, int leaderSkill, int specialAttackId, uint afUnitLife, int skillId11, int skillId12, int skillId13, int skillId14, int skillId15, int skillId21, int skillId22, int skillId23, int skillId24, int skillId25, string comboSkill)
		{
			this.LogEntry ["session_id"] = sessionId;
			this.LogEntry ["scenario_id"] = scenarioId;
			this.LogEntry ["quest_id"] = questId;
			this.LogEntry ["unit_id"] = unitId;
			this.LogEntry ["unit1_life"] = unit1Life;
			this.LogEntry ["unit2_life"] = unit2Life;
			this.LogEntry ["enemy_id"] = enemyId;
			this.LogEntry ["boss_flag"] = bossFlag;
			this.LogEntry ["attack_first_flag"] = attackFirstFlag;
			// Unlike the other keys, several keys here use mixed case, such as
			// "PassiveSkillID_num", "Resists_1_num" and "Killer_1_num". They must match the
			// strings in logFields exactly.
			this.LogEntry ["PassiveSkillID_num"] = passiveSkillIdNum;
			this.LogEntry ["Resists_1_num"] = resists1Num;
			this.LogEntry ["Resists_2_num"] = resists2Num;
			this.LogEntry ["Resists_3_num"] = resists3Num;
			this.LogEntry ["Resists_4_num"] = resists4Num;
			this.LogEntry ["Resists_5_num"] = resists5Num;
			this.LogEntry ["Resists_6_num"] = resists6Num;
			this.LogEntry ["Killer_1_num"] = killer1Num;
			this.LogEntry ["Killer_2_num"] = killer2Num;
			this.LogEntry ["result"] = result;
			this.LogEntry ["leader_skill"] = leaderSkill;
			this.LogEntry ["special_attack_id"] = specialAttackId;
			this.LogEntry ["af_unit_life"] = afUnitLife;
			this.LogEntry ["skill_id1_1"] = skillId11;
			this.LogEntry ["skill_id1_2"] = skillId12;
			this.LogEntry ["skill_id1_3"] = skillId13;
			this.LogEntry ["skill_id1_4"] = skillId14;
			this.LogEntry ["skill_id1_5"] = skillId15;
			this.LogEntry ["skill_id2_1"] = skillId21;
			this.LogEntry ["skill_id2_2"] = skillId22;
			this.LogEntry ["skill_id2_3"] = skillId23;
			this.LogEntry ["skill_id2_4"] = skillId24;
			this.LogEntry ["skill_id2_5"] = skillId25;
			this.LogEntry ["combo_skill"] = comboSkill;
		}

		public EnemyBattleLog() : base()
		{
		}

		public EnemyBattleLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public EnemyBattleLog(System.Collections.Hashtable logHash)
		{
			this.InitializeByHash (logHash);
		}

		/// <summary>
		/// Arguments map onto the constructor in a different order: scenarioID goes to scenario_id,
		/// and warFieldID goes to quest_id. A null unitLifeBeforeBattleByUnitID throws
		/// NullReferenceException on the first ContainsKey call.
		/// </summary>
		public static EnemyBattleLog Send(long sessionID, uint warFieldID, uint scenarioID, byte unitID, Dictionary<byte, uint> unitLifeBeforeBattleByUnitID, uint unitLifeAfterBattle, uint enemyID, bool isBoss, bool isAlreadyCleared , BattleResultForEnemeyBattleLog battleResult)
		{
			// Units 1 and 2 read their life from the dictionary and get 0 when the key is missing.
			// For example, {1: 120} gives unit1_life 120 and unit2_life 0. isBoss becomes 1 or 0
			// for boss_flag. The remaining counters and skill ids are copied from battleResult in
			// constructor order.
			EnemyBattleLog log = new EnemyBattleLog(
				sessionID,
				scenarioID, // scenario_id,
				warFieldID, // quest_id,
				unitID, //unit_id,
				unitLifeBeforeBattleByUnitID.ContainsKey(1) ? unitLifeBeforeBattleByUnitID[1] : 0, //unit1_life,
				unitLifeBeforeBattleByUnitID.ContainsKey(2) ? unitLifeBeforeBattleByUnitID[2] : 0, //unit2_life,
				enemyID, //enemy_id,
				isBoss ? 1 : 0, //boss_flag,
				battleResult.attack_first_flag,
				battleResult.passiveSkillIDNum,
				battleResult.resists1Num,
				battleResult.resists2Num,
				battleResult.resists3Num,
				battleResult.resists4Num,
				battleResult.resists5Num,
				battleResult.resists6Num,
				battleResult.killer1Num,
				battleResult.killer2Num,
				battleResult.result,
				battleResult.leaderSkill,
				battleResult.specialAttackId,
				unitLifeAfterBattle, //af_unit_life,
				battleResult.skillId11,
				battleResult.skillId12,
				battleResult.skillId13,
				battleResult.skillId14,
				battleResult.skillId15,
				battleResult.skillId21,
				battleResult.skillId22,
				battleResult.skillId23,
				battleResult.skillId24,
				battleResult.skillId25,
				battleResult.comboSkill
				);

			// Logs the text before sending, so the text is printed even if the send then fails.
			Debug.Log("HadoopLog: " + log.ToString());
			
			// Calls the instance Send from the base class. This is a different method from the
			// static Send it is called from, which only shares the name.
			log.Send();

			// Returns the same instance that was sent, so callers can inspect the entry
			// afterwards.
			return log;
		}
		
		public override bool NeedCheck
		{
			get
			{
				return true;
			}
		}

		public override string SakashoLogLabel
		{
			get
			{
				return "ENEMY_BATTLE";
			}
		}

		/// <summary>
		/// Each setter below keeps its field and LogEntry in step, unlike the full constructor.
		/// Setting SessionId to 42 after that constructor makes both the getter and
		/// LogEntry["session_id"] hold 42.
		/// </summary>
		public long SessionId 
		{
			set
			{
				this.sessionId = value;
				this.LogEntry ["session_id"] = this.sessionId;
			}

			get
			{
				return this.sessionId;
			}
		}

		public uint ScenarioId 
		{
			set
			{
				this.scenarioId = value;
				this.LogEntry ["scenario_id"] = this.scenarioId;
			}

			get
			{
				return this.scenarioId;
			}
		}

		public uint QuestId 
		{
			set
			{
				this.questId = value;
				this.LogEntry ["quest_id"] = this.questId;
			}

			get
			{
				return this.questId;
			}
		}

		public byte UnitId 
		{
			set
			{
				this.unitId = value;
				this.LogEntry ["unit_id"] = this.unitId;
			}

			get
			{
				return this.unitId;
			}
		}

		public uint Unit1Life 
		{
			set
			{
				this.unit1Life = value;
				this.LogEntry ["unit1_life"] = this.unit1Life;
			}

			get
			{
				return this.unit1Life;
			}
		}

		public uint Unit2Life 
		{
			set
			{
				this.unit2Life = value;
				this.LogEntry ["unit2_life"] = this.unit2Life;
			}
			
			get
			{
				return this.unit2Life;
			}
		}

		public uint EnemyId 
		{
			set
			{
				this.enemyId = value;
				this.LogEntry ["enemy_id"] = this.enemyId;
			}

			get
			{
				return this.enemyId;
			}
		}

		public int BossFlag 
		{
			set
			{
				this.bossFlag = value;
				this.LogEntry ["boss_flag"] = this.bossFlag;
			}

			get
			{
				return this.bossFlag;
			}
		}

		public int AttackFirstFlag 
		{
			set
			{
				this.attackFirstFlag = value;
				this.LogEntry ["attack_first_flag"] = this.attackFirstFlag;
			}

			get
			{
				return this.attackFirstFlag;
			}
		}

		public int PassiveSkillIDNum 
		{
			set
			{
				this.passiveSkillIDNum = value;
				this.LogEntry ["PassiveSkillID_num"] = this.passiveSkillIDNum;
			}

			get
			{
				return this.passiveSkillIDNum;
			}
		}

		public int Resists1Num 
		{
			set
			{
				this.resists1Num = value;
				this.LogEntry ["Resists_1_num"] = this.resists1Num;
			}

			get
			{
				return this.resists1Num;
			}
		}

		public int Resists2Num 
		{
			set
			{
				this.resists2Num = value;
				this.LogEntry ["Resists_2_num"] = this.resists2Num;
			}
			
			get
			{
				return this.resists2Num;
			}
		}

		public int Resists3Num 
		{
			set
			{
				this.resists3Num = value;
				this.LogEntry ["Resists_3_num"] = this.resists3Num;
			}

			get
			{
				return this.resists3Num;
			}
		}

		public int Resists4Num 
		{
			set
			{
				this.resists4Num = value;
				this.LogEntry ["Resists_4_num"] = this.resists4Num;
			}
			
			get
			{
				return this.resists4Num;
			}
		}

		public int Resists5Num 
		{
			set
			{
				this.resists5Num = value;
				this.LogEntry ["Resists_5_num"] = this.resists5Num;
			}

			get
			{
				return this.resists5Num;
			}
		}

		public int Resists6Num 
		{
			set
			{
				this.resists6Num = value;
				this.LogEntry ["Resists_6_num"] = this.resists6Num;
			}

			get
			{
				return this.resists6Num;
			}
		}

		public int Killer1Num 
		{
			set
			{
				this.killer1Num = value;
				this.LogEntry ["Killer_1_num"] = this.killer1Num;
			}

			get
			{
				return this.killer1Num;
			}
		}

		public int Killer2Num 
		{
			set
			{
				this.killer2Num = value;
				this.LogEntry ["Killer_2_num"] = this.killer2Num;
			}

			get
			{
				return this.killer2Num;
			}
		}

		public int Result 
		{
			set
			{
				this.result = value;
				this.LogEntry ["result"] = this.result;
			}

			get
			{
				return this.result;
			}
		}

		public int LeaderSkill 
		{
			set
			{
				this.leaderSkill = value;
				this.LogEntry ["leader_skill"] = this.leaderSkill;
			}

			get
			{
				return this.leaderSkill;
			}
		}

		public int SpecialAttackId 
		{
			set
			{
				this.specialAttackId = value;
				this.LogEntry ["special_attack_id"] = this.specialAttackId;
			}

			get
			{
				return this.specialAttackId;
			}
		}

		public uint AfUnitLife 
		{
			set
			{
				this.afUnitLife = value;
				this.LogEntry ["af_unit_life"] = this.afUnitLife;
			}

			get
			{
				return this.afUnitLife;
			}
		}

		public int SkillId11 
		{
			set
			{
				this.skillId11 = value;
				this.LogEntry ["skill_id1_1"] = this.skillId11;
			}

			get
			{
				return this.skillId11;
			}
		}

		public int SkillId12 
		{
			set
			{
				this.skillId12 = value;
				this.LogEntry ["skill_id1_2"] = this.skillId12;
			}

			get
			{
				return this.skillId12;
			}
		}

		public int SkillId13 
		{
			set
			{
				this.skillId13 = value;
				this.LogEntry ["skill_id1_3"] = this.skillId13;
			}

			get
			{
				return this.skillId13;
			}
		}

		public int SkillId14 
		{
			set
			{
				this.skillId14 = value;
				this.LogEntry ["skill_id1_4"] = this.skillId14;
			}

			get
			{
				return this.skillId14;
			}
		}

		public int SkillId15 
		{
			set
			{
				this.skillId15 = value;
				this.LogEntry ["skill_id1_5"] = this.skillId15;
			}

			get
			{
				return this.skillId15;
			}
		}

		public int SkillId21 
		{
			set
			{
				this.skillId21 = value;
				this.LogEntry ["skill_id2_1"] = this.skillId21;
			}

			get
			{
				return this.skillId21;
			}
		}

		public int SkillId22 
		{
			set
			{
				this.skillId22 = value;
				this.LogEntry ["skill_id2_2"] = this.skillId22;
			}

			get
			{
				return this.skillId22;
			}
		}

		public int SkillId23 
		{
			set
			{
				this.skillId23 = value;
				this.LogEntry ["skill_id2_3"] = this.skillId23;
			}

			get
			{
				return this.skillId23;
			}
		}

		public int SkillId24 
		{
			set
			{
				this.skillId24 = value;
				this.LogEntry ["skill_id2_4"] = this.skillId24;
			}

			get
			{
				return this.skillId24;
			}
		}

		public int SkillId25 
		{
			set
			{
				this.skillId25 = value;
				this.LogEntry ["skill_id2_5"] = this.skillId25;
			}

			get
			{
				return this.skillId25;
			}
		}

		/// <summary>
		/// Stores the string as given, null included. The other properties are value types and
		/// cannot be null.
		/// </summary>
		public string ComboSkill 
		{
			set
			{
				this.comboSkill = value;
				this.LogEntry ["combo_skill"] = this.comboSkill;
			}

			get
			{
				return this.comboSkill;
			}
		}

		/// <summary>
		/// Thirty-three keys, in the same order as the constructor's parameters. Casing must match
		/// the setters' keys character for character.
		/// </summary>
		private List<string> logFields = new List<string>{"session_id", "scenario_id", "quest_id", "unit_id", "unit1_life", "unit2_life", "enemy_id", "boss_flag", "attack_first_flag", "PassiveSkillID_num", "Resists_1_num", "Resists_2_num", "Resists_3_num", "Resists_4_num", "Resists_5_num", "Resists_6_num", "Killer_1_num", "Killer_2_num", "result", "leader_skill", "special_attack_id", "af_unit_life", "skill_id1_1", "skill_id1_2", "skill_id1_3", "skill_id1_4", "skill_id1_5", "skill_id2_1", "skill_id2_2", "skill_id2_3", "skill_id2_4", "skill_id2_5", "combo_skill"};
		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		private string logId = "010201";
		public override string LogId
		{
			get
			{
				return this.logId;
			}
		}
	}
}
