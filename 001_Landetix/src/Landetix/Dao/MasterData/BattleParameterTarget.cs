namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Values group by thousands: 1001 to 1009 are damage, cure, gauge and multi-attack, and 2001
	/// to 2006 are ailment probabilities. Backed by uint, so zero names no member.
	/// </summary>
	public enum BattleParameterTarget : uint
	{
		/// <summary>
		/// 与ダメージ
		/// </summary>
		CausedDamage = 1001,

		/// <summary>
		/// 被ダメージ
		/// </summary>
		ReceivedDamage = 1002,

		/// <summary>
		/// 回復量
		/// </summary>
		CureAmount = 1003,

		/// <summary>
		/// 自動回復
		/// </summary>
		AutoCure = 1004,

		/// <summary>
		/// 根性
		/// </summary>
		Guts = 1005,

		/// <summary>
		/// 必殺技ゲージ
		/// </summary>
		SkillGauge = 1006,

		/// <summary>
		/// 2回攻撃
		/// </summary>
		ContinuousAttack2 = 1007,

		/// <summary>
		/// 3回攻撃
		/// </summary>
		ContinuousAttack3 = 1008,

		/// <summary>
		/// 4回攻撃
		/// </summary>
		ContinuousAttack4 = 1009,

		/// <summary>
		/// 5回攻撃 (the traits' multi-hit read before ContinuousAttack4)
		/// </summary>
		Five_MassiveShock = 1010,

		/// <summary>
		/// 混乱確率
		/// </summary>
		PanicProbability = 2001,

		/// <summary>
		/// 麻痺確率
		/// </summary>
		ParalysisProbability = 2002,

		/// <summary>
		/// 睡眠確率
		/// </summary>
		SleepProbability = 2003,

		/// <summary>
		/// 毒確率
		/// </summary>
		PoisonProbability = 2004,

		/// <summary>
		/// 弱体確率
		/// </summary>
		WeakProbability = 2005,

		/// <summary>
		/// 封印確率
		/// </summary>
		SealProbability = 2006,

		// The status corrections traits may name (TraitBattleParamData), from 3001.
		ATTACK_POW_UP = 3001,
		DEF_POW_UP = 3002,
		ADD_HP = 3003,
		ADD_HP_PER = 3004,
		ADD_HP_WIS_PER = 3005,
		HEAL_POW_UP = 3006,
		EARTH_ATTR_POW_DOWN = 3007,
		DARK_ATTR_POW_DOWN = 3008,
		FIRE_ATTR_POW_DOWN = 3009,
		CRYSTAL_ATTR_POW_DOWN = 3010,
		NORMAL_ATTR_POW_DOWN = 3011,
		LIGHT_ATTR_POW_DOWN = 3012,
		WATER_ATTR_POW_DOWN = 3013,
		ADD_GS = 3014,
		ENEMY_GS_UP = 3015
	}
}
