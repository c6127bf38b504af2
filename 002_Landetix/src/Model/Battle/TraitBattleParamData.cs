/*
 * Maps each battle parameter target that a trait may boost to the kind of action during which the
 * boost takes effect. The table is a fixed static array, and GetValidType scans it in order and
 * returns the first matching entry's condition. A target missing from the table is logged as an
 * error and treated as valid at all times.
 */
using Landetix.Dao.MasterData;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// 特性で使用可能な能力値補正対象データ.
	/// ※SKILL_BATTLE_PARAMETERの非サクラ行動依存戦闘パラメータデータの扱いと同じ.
	/// </summary>
	public static class TraitBattleParamData
	{
		/// <summary>
		/// 特性で使用可能なバフ効果対象（能力値補正対象）のインデックスを定義する.
		/// </summary>
		private static readonly ParamTargetData[] paramTargetDatas =
		{
			new ParamTargetData(BattleParameterTarget.ATTACK_POW_UP, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.DEF_POW_UP, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.ADD_HP, ParamTargetValidType.ValidAlways),
			new ParamTargetData(BattleParameterTarget.ADD_HP_PER, ParamTargetValidType.ValidAlways),
			new ParamTargetData(BattleParameterTarget.ADD_HP_WIS_PER, ParamTargetValidType.ValidAlways),
			new ParamTargetData(BattleParameterTarget.HEAL_POW_UP, ParamTargetValidType.ValidOnCure),
			new ParamTargetData(BattleParameterTarget.EARTH_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.DARK_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.FIRE_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.CRYSTAL_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.NORMAL_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.LIGHT_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.WATER_ATTR_POW_DOWN, ParamTargetValidType.ValidOnAttack),
			new ParamTargetData(BattleParameterTarget.ADD_GS, ParamTargetValidType.ValidAlways),
			new ParamTargetData(BattleParameterTarget.ENEMY_GS_UP, ParamTargetValidType.ValidOnAttack)
		};

		/// <summary>
		/// 指定の能力値補正対象が適用される条件を取得する.
		/// </summary>
		/// <returns>適用される条件.</returns>
		/// <param name="paramTarget">条件を取得する能力値補正対象.</param>
		public static ParamTargetValidType GetValidType(BattleParameterTarget paramTarget)
		{
			// The scan is linear over the 15 entries, and the first entry for a target wins.
			for (int index = 0; index < paramTargetDatas.Length; index++)
			{
				ParamTargetData data = paramTargetDatas[index];
				if (paramTarget == data.ParamTarget)
				{
					return data.ValidType;
				}
			}

			// The error is logged for a missing target, but the call still succeeds with
			// ValidAlways, so such a boost is never held back by action type.
			Debug.LogError(string.Format("ParamTargetValidType data of BattleParameterTarget [{0}] is not found", paramTarget));
			// 対象が無い場合は、とりあえず常時発動可能としておく
			return ParamTargetValidType.ValidAlways;
		}

		/// <summary>
		/// 特性で使用可能な能力値補正対象を能力値補正対象と発動条件で紐付けるためのクラス.
		/// </summary>
		private class ParamTargetData
		{
			/// <summary>
			/// 能力値補正対象.
			/// </summary>
			public BattleParameterTarget ParamTarget
			{
				// Only the constructor sets this, so each table entry cannot be changed from
				// outside the class.
				get;
				private set;
			}

			/// <summary>
			/// 特性効果が発動する条件.
			/// </summary>
			public ParamTargetValidType ValidType
			{
				get;
				private set;
			}

			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// <param name="paramTarget">BattleParameterTaarget.</param>
			/// <param name="validType">特性の能力値効果が発動する条件.</param>
			public ParamTargetData(BattleParameterTarget paramTarget, ParamTargetValidType validType)
			{
				// Both values are fixed once here when the static table is built.
				this.ParamTarget = paramTarget;
				this.ValidType = validType;
			}
		}

		/// <summary>
		/// ParamTargetの効果が有効になる条件を定義した列挙型.
		/// </summary>
		public enum ParamTargetValidType
		{
			/// <summary>
			/// 攻撃アクションでしか発動しない.
			/// 例：火属性与ダメージ低下.
			/// </summary>
			ValidOnAttack,

			/// <summary>
			/// 回復アクションでしか発動しない.
			/// 例：回復威力UP.
			/// </summary>
			ValidOnCure,

			/// <summary>
			/// バフ・デバフアクションでしか発動しない.
			/// 例：バフの種類.
			/// </summary>
			ValidOnBuf,

			/// <summary>
			/// 必殺ゲージ増加アクションでしか発動しない.
			/// </summary>
			ValidOnSkillGaugeUp,

			/// <summary>
			/// 常時発動可能.
			/// 例：毎ターン終了時回復.
			/// </summary>
			ValidAlways,
		}
	}
}
