using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// ダメージを算出するときに使用する構造体
	/// damage: ダメージ量
	/// matchType: 属性相性タイプ
	/// damageWithoutGuts: 気合の入れる前のダメージ量
	/// </summary>
	public class DamageSpec
	{
		public int damage;
		public PawnAttributeMatchType matchType;

		/// <summary>
		/// Not set by the methods shown in this file; they fill damage and matchType only.
		/// </summary>
		public int damageWithoutGuts;
	}

	/// <summary>
	/// ダメージを算出するクラス。
	/// 算出のために与えられた引数及び属性情報と乱数が必要。
	/// </summary>
	public class Damage
	{
		/// <summary>
		/// 戦闘力◯◯人以上の戦闘でダメージが増す時の戦闘力人数を定義
		/// </summary>
		private const     int   BattlePowerDamageBoostNum = 3;

		/// <summary>
		/// 戦闘力◯◯の戦闘でダメージが増す時の戦闘力人数を定義
		/// </summary>
		private const     float BattlePowerDamageBoostedScale = 1.5f;

		// 相性情報
		private PawnAttributeMatch attributeMatch;

		// 乱数生成クラスの参照
		private BattleRandom rand;

		// 戦闘力により算出ダメージが変わるかの自分側戦力人数情報
		private uint battlePowerNum;

		// ダメージ式
		private readonly DamageParam[] damageParams = new DamageParam[]
		{
			new DamageParam(DamageType.PhysicalDamage, 
				new BasicDamageParam(1.09f, 317f), 
				new MyYourCoeffParam(0.6f, 1.4f, 0.3f, 0.6f), 
				new LifeBoostParam(0.9f, 0.1f), null),
			new DamageParam(DamageType.WisDamage, 
				new BasicDamageParam(1.09f, 400f), 
				new MyYourCoeffParam(0.5f, 1.4f, 0.5f, 0.5f),
				new LifeBoostParam(0.9f, 0.1f),
				new RandomParam(0.9f, 1.1f)),
			new DamageParam(DamageType.Repair, 
				new BasicDamageParam(1.7f, 170f), null, null,
				new RandomParam(0.9f, 1.1f))
		};

		/// <summary>
		/// ダメージタイプ用のenum型
		/// </summary>
		public enum DamageType
		{
			/// <summary>物理ダメージ</summary>
			PhysicalDamage,
			/// <summary>知力ダメージ</summary>
			WisDamage,
			/// <summary>回復</summary>
			Repair
		}

		private Damage(BattleRandom rand, PawnAttributeMatch attributeMatch, uint battlePowerNum)
		{
			this.rand = rand;
			this.attributeMatch = attributeMatch;
			this.battlePowerNum = battlePowerNum;
		}

		/// <summary>
		/// Damageクラスのインスタンスを生成する
		/// </summary>
		/// <returns>
		/// インスタンス
		/// </returns>
		/// <param name='rand'>
		/// ダメージ算出の際の乱数生成クラス
		/// </param>
		public static Damage Build(BattleRandom rand, uint battlePowerNum)
		{
			return new Damage(rand, PawnAttributeMatch.Build(), battlePowerNum);
		}

		/// <summary>
		/// 攻撃側属性と防御側属性の属性相性タイプを返す
		/// </summary>
		/// <returns>
		/// The attribute match type.
		/// </returns>
		/// <param name='attacker'>
		/// Attacker.
		/// </param>
		/// <param name='defender'>
		/// Defender.
		/// </param>
		public PawnAttributeMatchType GetAttributeMatchType(PawnAttribute attacker, PawnAttribute defender)
		{
			return attributeMatch.GetMatchParam(attacker, defender).type;
		}

		/// <summary>
		///	指定された相性タイプに該当するアタッカーの属性リストを返す 
		/// </summary>
		/// <returns>
		/// The attributes by match type.
		/// </returns>
		/// <param name='defender'>
		/// Defender. 防御側の属性
		/// </param>
		/// <param name='matchType'>
		/// Match type. 指定された相性タイプ
		/// </param>
		public List<PawnAttribute> GetAttributesByMatchType(PawnAttribute defender, PawnAttributeMatchType matchType)
		{
			return attributeMatch.GetAttributesByMatchType(defender, matchType);
		}

		/// <summary>
		/// ダメージ攻撃者サイド引数側で確率が増加しているか判定する。
		/// このクラスに戦闘力情報が残っている時は、trueを返す。
		/// </summary>
		/// <param name="side">
		/// 攻撃側サイド 
		/// </param>
		public bool IsDamageBoosted(Side side)
		{
			// 攻撃側のサイドじゃなければ、戦闘力での判定はしない
			if (side != Side.A) return false;

			// Boost applies on side A only, once battlePowerNum reaches 3; the scale is then 1.5.
			if (battlePowerNum >= BattlePowerDamageBoostNum) return true;
			return false;
		}

		/// <summary>
		/// ダメージ量を算出し、その他の情報と合わせてダメージ情報を返す。
		/// </summary>
		/// <returns>
		/// ダメージの算出情報
		/// </returns>
		/// <param name='myAtk'>
		/// 攻撃側
		/// </param>
		/// <param name='yourDef'>
		/// 防御側
		/// </param>
		/// <param name='myAttribute'>
		/// 攻撃側の属性
		/// </param>
		/// <param name='yourAttribute'>
		/// 防御側の属性
		/// </param>
		public DamageSpec GetDamageValue(int myAtk, int yourDef, int myLife, int myLifeMax, PawnAttribute myAttribute, PawnAttribute yourAttribute, Side attackSide)
		{
			// All four inputs must be positive; zero or negative values throw rather than yielding
			// zero damage.
			if (myAtk <= 0)
			{
				throw new Exception("myAtk should be more than 0!");
			}
			if (yourDef <= 0)
			{
				throw new Exception("yourDef should be more than 0!");
			}
			if (myLife <= 0)
			{
				throw new Exception("myLife should be more than 0!");
			}
			if (myLifeMax <= 0)
			{
				throw new Exception("myLifeMax should be more than 0!");
			}

			// ライフ補正後ダメージ値
			float lifeBoostedDamage = getLifeBoostedDamageValue(myAtk, yourDef, myLife, myLifeMax);

			// 属性補正
			PawnAttributeMatchType attributeMatchType;
			// The attribute scale may draw from rand, so the order of calls to this and other
			// random steps changes the results for a given seed.
			float attributeDamageScale = getAttributeDamageScale(myAttribute, yourAttribute, out attributeMatchType);

			// 戦闘力ダメージボーナス補正(戦闘力3以上で現状は攻撃側に付与)
			float battlePowerDamageScale = GetBattlePowerDamageScale(attackSide);

			// ダメージ算出
			float damage = lifeBoostedDamage * attributeDamageScale * battlePowerDamageScale;

			// 想定通りならば結果を返す
			return new DamageSpec(){damage = (int)damage, matchType = attributeMatchType};
		}

		/// <summary>
		/// 知力ダメージ値を算出する
		/// </summary>
		public DamageSpec GetWisDamageValue(int myWis, int yourWis, int myLife, int myLifeMax, Side attackerSide)
		{
			if (myWis <= 0)
			{
				throw new Exception("myWis should be more than 0!");
			}
			if (yourWis <= 0)
			{
				throw new Exception("yourWis should be more than 0!");
			}
			if (myLife <= 0)
			{
				throw new Exception("myLife should be more than 0!");
			}
			if (myLifeMax <= 0)
			{
				throw new Exception("myLifeMax should be more than 0!");
			}

			// パラメータを取得
			DamageParam param = GetDamageParam(DamageType.WisDamage);
			if (param == null) 
			{
				throw new Exception("wid damage param is null!");
			}

			float value = 1;

			// 基礎値を計算
			if (param.basicDamageParam != null)
			{
				value *= param.basicDamageParam.CalcValue(myWis);
			}

			// 自軍=>敵軍間の補正値を計算
			if (param.myYourCoeffParam != null)
			{
				value *= param.myYourCoeffParam.CalcValue(myWis, yourWis);
			}

			// ライフ補正値を計算
			if (param.lifeBoostParam != null)
			{
				value *= param.lifeBoostParam.CalcValue(myLife, myLifeMax);
			}
			
			// 戦闘力ダメージボーナス補正(戦闘力3以上で現状は攻撃側に付与)
			float battlePowerDamageScale = GetBattlePowerDamageScale(attackerSide);
			// The boost is applied before the random roll; the product is the same either way, but
			// the rand draw count is not affected by it.
			value *= battlePowerDamageScale;

			// 乱数を計算
			if (param.randomParam != null)
			{
				value *= param.randomParam.CalcValue(rand);
			}

			int myWisDamageWithoutGuts = (int)value;

			// Wisdom damage ignores attributes and always reports Even.
			return new DamageSpec(){damage = myWisDamageWithoutGuts, matchType = PawnAttributeMatchType.Even};
		}

		/// <summary>
		/// 回復値を算出する
		/// </summary>
		public int GetRepairValue(int myWis, int skillRepairCoeff)
		{
			if (myWis <= 0)
			{
				throw new Exception("myWis should be more than 0!");
			}
			if (skillRepairCoeff <= 0)
			{
				throw new Exception("skillRepairCoeff should be more than 0!");
			}

			DamageParam param = GetDamageParam(DamageType.Repair);
			if (param == null)
			{
				throw new Exception("repair param is null");
			}

			float value = 1;

			// 基礎値を計算
			if (param.basicDamageParam != null)
			{
				value *= param.basicDamageParam.CalcValue(myWis);
			}

			// 乱数を掛ける
			if (param.randomParam != null)
			{
				value *= param.randomParam.CalcValue(rand);
			}

			// 回復スキルの回復係数を掛ける
			float newValue = skillRepairCoeff / 100f;
			int retValue = (int)((value * newValue));

			return retValue;
		}

		/// <summary>
		/// ダメージ種別の情報を返す
		/// </summary>
		private DamageParam GetDamageParam(DamageType type)
		{
			foreach(DamageParam param in damageParams)
			{
				if (param.damageType == type) return param;
			}
			return null;
		}

		// ダメージ値をライフ引数対応で算出する
		private float getLifeBoostedDamageValue(int myAtk, int yourDef, int myLife, int myLifeMax)
		{
			// パラメータを取得
			DamageParam param = GetDamageParam(DamageType.PhysicalDamage);
			if (param == null) 
			{
				throw new Exception("physical damage param is null");
			}

			float value = 1;

			// 基礎値を計算
			if (param.basicDamageParam != null)
			{
				value *= param.basicDamageParam.CalcValue(myAtk);
			}

			// 自軍=>敵軍間の補正値を計算
			if (param.myYourCoeffParam != null)
			{
				value *= param.myYourCoeffParam.CalcValue(myAtk, yourDef);
			}

			// ライフ補正値を計算
			if (param.lifeBoostParam != null)
			{
				value *= param.lifeBoostParam.CalcValue(myLife, myLifeMax);
			}
			
			return value;
		}

		// 属性補正ダメージ量を算出する
		private float getAttributeDamageScale(PawnAttribute attackerAttribute,
			PawnAttribute defenderAttribute,
			out PawnAttributeMatchType matchType)
		{
			// Even is reported whenever no attribute match data is found.
			matchType = PawnAttributeMatchType.Even;

			// 属性相性情報が存在しなかったら、ダメージ補正を行わない(ダメージ値を1倍にしておく)
			if (attributeMatch == null)
			{
				return 1.0f;
			}

			PawnAttributeMatch.MatchParam matchParam = attributeMatch.GetMatchParam(attackerAttribute, defenderAttribute);
			if (matchParam == null)
			{
				return 1.0f;
			}
			matchType = matchParam.type;

			return matchParam.GetDamageScale(rand);
		}

		// 戦闘力ダメージボーナス補正(戦闘力3以上)
		private float GetBattlePowerDamageScale(Side attackSide)
		{
			float battlePowerDamageBoostedScale = 1.0f;

			// 敵側の人数によって補正かける値を変える
			if (IsDamageBoosted(attackSide) == true)
			{
				battlePowerDamageBoostedScale = BattlePowerDamageBoostedScale;
			}

			return battlePowerDamageBoostedScale;
		}

		/// <summary>
		/// 基礎ダメージパラメータ
		/// </summary>
		public class BasicDamageParam
		{
			/// <summary>
			/// 自軍パラメータ倍率
			/// </summary>
			public float scale { get; private set; }

			/// <summary>
			/// パラメータ加算値
			/// </summary>
			public float addvalue { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public BasicDamageParam(float scale, float addvalue)
			{
				this.scale = scale;
				this.addvalue = addvalue;
			}

			/// <summary>
			/// 数値を算出する
			/// </summary>
			/// <param name='myParam'>
			/// 攻撃側のパラメータ値．
			/// </param>
			public float CalcValue(int myParam)
			{
				// 素地を計算
				float value = (myParam * scale + addvalue);

				return value;
			}

			/// <summary>
			/// 複製して返す
			/// </summary>
			public BasicDamageParam Clone()
			{
				return new BasicDamageParam(scale, addvalue);
			}
		}


		/// <summary>
		/// 自軍→敵軍パラメータ係数
		/// </summary>
		public class MyYourCoeffParam
		{

			/// <summary>
			/// 最少係数量
			/// </summary>
			public float minCoeff { get; private set; }
			
			/// <summary>
			/// 最大係数量
			/// </summary>
			public float maxCoeff { get; private set; }

			/// <summary>
			/// 指数(自軍パラメータが敵軍より多い時)
			/// </summary>
			public float exponentGreater1 { get; private set; }
			
			/// <summary>
			/// 指数(敵軍パラメータが自軍より多い時)
			/// </summary>
			public float exponentLess1 { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public MyYourCoeffParam(float minCoeff, float maxCoeff, float exponentGreater1, float exponentLess1)
			{
				this.minCoeff = minCoeff;
				this.maxCoeff = maxCoeff;
				this.exponentGreater1 = exponentGreater1;
				this.exponentLess1 = exponentLess1;
			}

			/// <summary>
			/// 数値を算出する
			/// </summary>
			/// <param name='myParam'>
			/// 攻撃側のパラメータ
			/// </param>
			/// <param name='yourParam'>
			/// 防御側のパラメータ
			/// </param>
			public float CalcValue(int myParam, int yourParam)
			{
				// ゼロ割り回避
				if (yourParam == 0) return maxCoeff;

				// 比率と指数を算出
				float ratio = (float)myParam / (float)yourParam;
				// Separate exponents above and below ratio 1. Physical example: atk 200 vs def 100
				// gives 2^0.3 ≈ 1.23; atk 50 vs def 100 gives 0.5^0.6 ≈ 0.66.
				float exponent = ratio >= 1 ? this.exponentGreater1 : this.exponentLess1;

				// 係数を算出
				float coeff = (float)Math.Pow(ratio, exponent);

				// 最大係数量 ～ 最少係数量内に収まっているか確認する
				coeff = Math.Max(Math.Min(coeff, this.maxCoeff), this.minCoeff);

				return coeff;
			}

			/// <summary>
			/// 複製して返す
			/// </summary>
			public MyYourCoeffParam Clone()
			{
				return new MyYourCoeffParam(minCoeff, maxCoeff, exponentGreater1, exponentLess1);
			}
		}

		/// <summary>
		/// ライフ補正パラメータ構造体
		/// </summary>
		public class LifeBoostParam 
		{
			/// <summary>
			/// ライフ補正（基礎倍率）
			/// </summary>
			public float baseScale { get; private set; }
			
			/// <summary>
			/// ライフ補正（ライフ依存倍率） 倍率は、基礎倍率 + ライフ依存倍率となる
			/// </summary>
			public float lifeScale { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LifeBoostParam(float baseScale, float lifeScale)
			{
				this.baseScale = baseScale;
				this.lifeScale = lifeScale;
			}

			/// <summary>
			/// 数値を算出する
			/// </summary>
			/// <param name='myLife'>
			/// 攻撃側のライフ値
			/// </param>
			/// <param name='myLifeMax'>
			/// 攻撃側の最大ライフ値
			/// </param>
			public float CalcValue(int myLife, int myLifeMax)
			{
				if (myLifeMax == 0) return baseScale;

				// ダメージ値に、ライフ補正を行う
				// HP依存倍率 * 自身のHP現在値 / 自身のHP上限値  + 基礎倍率
				float value = (baseScale + lifeScale * ((float)myLife / (float)myLifeMax));

				return value;
			}

			/// <summary>
			/// 複製して返す
			/// </summary>
			public LifeBoostParam Clone()
			{
				return new LifeBoostParam(baseScale, lifeScale);
			}
		}

		/// <summary>
		/// 乱数パラメータ
		/// </summary>
		public class RandomParam
		{
			/// <summary>
			/// 倍率下限値
			/// </summary>
			public float minScale { get; private set; }
			
			/// <summary>
			/// 倍率上限値
			/// </summary>
			public float maxScale { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public RandomParam(float minScale, float maxScale)
			{
				this.minScale = minScale;
				this.maxScale = maxScale;
			}

			/// <summary>
			/// 数値を算出する。
			/// 与えられた乱数により、下限値～上限値の値を返す。
			/// </summary>
			/// <param name='rand'>
			/// ダメージ算出の時の乱数生成クラスの参照
			/// </param>
			public float CalcValue(BattleRandom rand)
			{
				return rand.Range(minScale, maxScale);
			}

			/// <summary>
			/// 複製して返す
			/// </summary>
			public RandomParam Clone()
			{
				return new RandomParam(minScale, maxScale);
			}
		}

		/// <summary>
		/// ダメージパラメータ
		/// </summary>
		public class DamageParam
		{
			/// <summary>
			/// ダメージタイプ
			/// </summary>
			public DamageType damageType;

			/// <summary>
			/// 基礎ダメージパラメータ
			/// </summary>
			public BasicDamageParam basicDamageParam;

			/// <summary>
			/// 自軍→敵軍パラメータ係数
			/// </summary>
			public MyYourCoeffParam myYourCoeffParam;

			/// <summary>
			/// ライフ補正パラメータ
			/// </summary>
			public LifeBoostParam lifeBoostParam;

			/// <summary>
			/// 乱数パラメータ
			/// </summary>
			public RandomParam randomParam;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DamageParam(DamageType damageType, BasicDamageParam basicDamageParam,  
				MyYourCoeffParam myYourCoeffParam, LifeBoostParam lifeBoostParam, RandomParam randomParam)
			{
				this.damageType = damageType;
				this.basicDamageParam = basicDamageParam;
				this.myYourCoeffParam = myYourCoeffParam;
				this.lifeBoostParam = lifeBoostParam;
				this.randomParam = randomParam;
			}

			/// <summary>
			/// 複製して返す
			/// </summary>
			public DamageParam Clone()
			{
				return new DamageParam(damageType,
					basicDamageParam == null ? null : basicDamageParam.Clone(), 
					myYourCoeffParam == null ? null : myYourCoeffParam.Clone(),
					lifeBoostParam == null ? null : lifeBoostParam.Clone(),
					randomParam == null ? null : randomParam.Clone());
			}
		}
	}
}
