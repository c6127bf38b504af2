/*
 * Works out how much skill gauge a drop aura grants. The constructor picks a table of value
 * ranges, one per target type, according to the battle type. CalcDropValue finds the entry for the
 * requested target type and draws a random value from it. It uses the defeat bounds when the
 * target has died and the normal bounds otherwise.
 */
using System;
using UnityEngine;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// ドロップアウラ情報を表すクラス
	/// ドロップアウラはスキルゲージ上昇効果を表すもの
	/// </summary>
	public class DropAura
	{
		/// <summary>
		/// ドロップアウラによる１ターンのスキルゲージ加算値
		/// </summary>
		public const int OneTurnSkillGaugeAddValue = 20;

		// バトルタイプごとのパラメータ
		private TypeParam[] typeParams;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="battleType"></param>
		public DropAura(BattleType battleType)
		{
			// An unhandled battle type throws here, so every DropAura instance that exists has a
			// table.
			typeParams = GetTypeParams(battleType);
		}

		// タイプ情報を得る
		private TypeParam GetTypeParam(TargetType type)
		{
			foreach (TypeParam param in typeParams)
			{
				// Returns the first entry whose target type matches. Each table holds each target
				// type once, so the order does not change the result.
				if (param.targetType == type) return param;
			}
			return null;
		}

		// バトルタイプごとのタイプ情報を得る
		private TypeParam[] GetTypeParams(BattleType battleType)
		{
			TypeParam[] result = null;
			// Default, Pvp and RankMatch share one table. NPCEvent has its own builder, but that
			// builder holds the same numbers.
			switch (battleType)
			{
				case BattleType.Default:
				case BattleType.Pvp:
				case BattleType.RankMatch:
					result = GetDefaultTypeParams();
					break;
				case BattleType.NPCEvent:
					result = GetNPCTypeParams();
					break;
				default:
					throw new Exception(string.Format("Unhandled BattleType:{0}!", battleType));
			}
			// resultを返す
			return result;
		}

		/// <summary>
		/// Default用のタイプ情報を作る
		/// </summary>
		/// <returns>Default用のタイプ情報群</returns>
		private TypeParam[] GetDefaultTypeParams()
		{
			// The arguments are, in order: defeat minimum, defeat maximum, normal minimum and
			// normal maximum. For example, for Damage1Times a killed target draws between 30 and
			// 50, and a surviving target draws between 20 and 40.
			return new TypeParam[] {
				new TypeParam(TargetType.Damage1Times, 30, 50, DropAura.OneTurnSkillGaugeAddValue, 40),
				new TypeParam(TargetType.Opposite1, 30, 50, DropAura.OneTurnSkillGaugeAddValue, 40),
				new TypeParam(TargetType.Damage2Times, 30, 40, 10, DropAura.OneTurnSkillGaugeAddValue),
				new TypeParam(TargetType.Damage3Times, DropAura.OneTurnSkillGaugeAddValue, 40, 10, 15),
				new TypeParam(TargetType.Opposite3, DropAura.OneTurnSkillGaugeAddValue, 40, 10, 15)
				};
		}

		/// <summary>
		/// NPCEvent用のタイプ情報を作る
		/// </summary>
		/// <returns>NPCEvent用のタイプ情報</returns>
		private TypeParam[] GetNPCTypeParams()
		{
			return new TypeParam[] {
				new TypeParam(TargetType.Damage1Times, 30, 50, DropAura.OneTurnSkillGaugeAddValue, 40),
				new TypeParam(TargetType.Opposite1, 30, 50, DropAura.OneTurnSkillGaugeAddValue, 40),
				new TypeParam(TargetType.Damage2Times, 30, 40, 10, DropAura.OneTurnSkillGaugeAddValue),
				new TypeParam(TargetType.Damage3Times, DropAura.OneTurnSkillGaugeAddValue, 40, 10, 15),
				new TypeParam(TargetType.Opposite3, DropAura.OneTurnSkillGaugeAddValue, 40, 10, 15)
			};
		}

		/// <summary>
		/// ドロップアウラ値を算出する
		/// </summary>
		/// <param name="type">算出するドロップアウラの効果の対象タイプ</param>
		/// <param name="isDeath">効果対象者が死亡しているかどうか</param>
		/// <param name="random">乱数生成クラス</param>
		/// <returns>算出されたドロップアウラ値</returns>
		public int CalcDropValue(TargetType type, bool isDeath, BattleRandom random)
		{
			TypeParam param = GetTypeParam(type);
			if (param == null)
			{
				// A missing table entry and a null random are handled the same way: the error is
				// logged and the aura grants 0 gauge instead of throwing.
				Debug.LogError(string.Format("type[{0}] param is not found", type.ToString()));
				return 0;
			}

			if (random == null)
			{
				Debug.LogError("random is null");
				return 0;
			}

			// Example: Damage2Times with isDeath false calls Range(10, 20). With isDeath true the
			// same type calls Range(30, 40).
			return random.Range(param.getMin(isDeath), param.getMax(isDeath));
		}

		/// <summary>
		/// タイプ情報クラス
		/// </summary>
		private class TypeParam
		{
			public TargetType targetType;
			public int minValueDefeat;
			public int maxValueDefeat;
			public int minValueNormal;
			public int maxValueNormal;

			
			/// コンストラクタ
			public TypeParam(TargetType _targetType, int _minValueDefeat, int _maxValueDefeat, int _minValueNormal, int _maxValueNormal)
			{
				targetType = _targetType;
				minValueDefeat = _minValueDefeat;
				maxValueDefeat = _maxValueDefeat;
				minValueNormal = _minValueNormal;
				maxValueNormal = _maxValueNormal;
			}

			/// 対象者の状態によってドロップアウラ最小値を返す
			public int getMin(bool isDeath)
			{
				return isDeath ? minValueDefeat : minValueNormal;
			}
			/// 対象者の状態によってドロップアウラ最大値を返す
			public int getMax(bool isDeath)
			{
				return isDeath ? maxValueDefeat : maxValueNormal;
			}
		}
	}
}
