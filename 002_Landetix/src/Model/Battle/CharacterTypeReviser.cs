/*
 * Holds one character's attribute and character-type model, and works out the character-type
 * corrections used in attack, defence, wisdom, cure, damage reduction and abnormal state tolerance
 * calculations. Each public coefficient method starts from zero and first resets its matching
 * LastInvokedEffectId property to the invalid ID, so a caller reads that property right after the
 * paired call to learn which effect, if any, applied. The cure and tolerance lookups depend on
 * IsSatisfyCureCondition, which CheckSatisfyCureCondition raises on both characters when their
 * attributes match. The private helpers scan the model's BasicEffects and return the first entry
 * of the wanted kind. The Add methods pass a valid effect ID on to an action's damage info.
 */
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// 習性による能力値補正計算担当クラス.
	/// </summary>
	public class CharacterTypeReviser
	{
		/// <summary>
		/// 習性において効果が存在しないエフェクトID.
		/// </summary>
		public const uint CHARACTER_TYPE_INVALID_EFFECT_ID = 0;

		/// <summary>
		/// 属性ID.
		/// </summary>
		private PawnAttribute attributeID;

		/// <summary>
		/// 習性モデル.
		/// </summary>
		private CharacterTypeModel characterTypeModel;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_attributeID">属性ID.</param>
		/// <param name="_characterTypeModel">習性モデル.</param>
		public CharacterTypeReviser(PawnAttribute _attributeID, CharacterTypeModel _characterTypeModel)
		{
			// Both values are stored as given with no null check; a null model only makes the
			// private effect lookups return null.
			this.attributeID = _attributeID;
			this.characterTypeModel = _characterTypeModel;
		}

		/// <summary>
		/// 回復の条件を満たしているかどうか.
		/// </summary>
		public bool IsSatisfyCureCondition
		{
			// Inside this class the flag is only ever set to true, by CheckSatisfyCureCondition;
			// turning it back off is left to callers through the public setter.
			get;
			set;
		}

		/// <summary>
		/// 攻撃力計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdAtk
		{
			get;
			private set;
		}

		/// <summary>
		/// 防御力計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdDef
		{
			get;
			private set;
		}

		/// <summary>
		/// 知力計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdWis
		{
			get;
			private set;
		}

		/// <summary>
		/// 回復計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdCure
		{
			get;
			private set;
		}

		/// <summary>
		/// ダメージ軽減計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdDamageReduction
		{
			get;
			private set;
		}

		/// <summary>
		/// 状態異常に対する耐性計算にて習性補正計算最後の有効エフェクトID.
		/// </summary>
		public uint LastInvokedEffectIdAbnormalStateTolerance
		{
			get;
			private set;
		}

		/// <summary>
		/// 対象キャラクターが自身と同じ属性かどうか判定し、同じであれば回復計算時に習性補正可能とする.
		/// </summary>
		/// <param name="oppositeChara">backvalue登録対象対象キャラクター.</param>
		public void CheckSatisfyCureCondition(BattleChara oppositeChara)
		{
			// A null character or a different attribute leaves both flags as they were; nothing is
			// reset to false here.
			if (oppositeChara != null &&
					(this.attributeID == oppositeChara.GetAttribute()))
			{
				// The flag is raised on both sides so each character's own cure and tolerance
				// lookups pass. This dereferences the other character's CharacterTypeReviser, so
				// that reviser must exist.
				this.IsSatisfyCureCondition = true;

				// 同じ属性の対象キャラクターにも回復条件の成立を設定する
				oppositeChara.CharacterTypeReviser.IsSatisfyCureCondition = true;
			}
		}

		/// <summary>
		/// 攻撃力計算時の習性補正計算.
		/// </summary>
		/// <returns>攻撃力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int GetAtkCoeff(IBattleChara defendingChara)
		{
			ParameterFluctuationModel parameterFluctuationModel = null;

			int atkCoeff = 0;
			// Resetting before the check keeps an ID from an earlier call from being reported when
			// this call finds no effect.
			this.LastInvokedEffectIdAtk = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != parameterFluctuationModel)
			{
				// The fractional Value becomes a whole percentage that the int cast truncates
				// toward zero, so 0.155 gives 15.
				atkCoeff = (int)(parameterFluctuationModel.Value * 100);
				this.LastInvokedEffectIdAtk = parameterFluctuationModel.ID;

				Debug.Log("CharacterTypeReviser.GetAtkCoeff : Valid : coeff = " + atkCoeff);
			}

			return atkCoeff;
		}

		/// <summary>
		/// 防御力計算時の習性補正計算.
		/// </summary>
		/// <returns>防御力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int GetDefCoeff(IBattleChara defendingChara)
		{
			ParameterFluctuationModel parameterFluctuationModel = null;

			int defCoeff = 0;
			// Same reset rule as the attack path, applied to the defence ID.
			this.LastInvokedEffectIdDef = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != parameterFluctuationModel)
			{
				// Same scaling as attack: a Value of 0.2 becomes a coefficient of 20.
				defCoeff = (int)(parameterFluctuationModel.Value * 100);
				this.LastInvokedEffectIdDef = parameterFluctuationModel.ID;

				Debug.Log("CharacterTypeReviser.GetDefCoeff : Valid : coeff = " + defCoeff);
			}

			return defCoeff;
		}

		/// <summary>
		/// 知力計算時の習性補正計算.
		/// </summary>
		/// <returns>知力補正パーセンテージ.</returns>
		/// <param name="defendingChara">backvalue登録対象キャラクター.</param>
		public int GetWisCoeff(IBattleChara defendingChara)
		{
			ParameterFluctuationModel parameterFluctuationModel = null;

			int wisCoeff = 0;
			// Same reset rule, applied to the wisdom ID.
			this.LastInvokedEffectIdWis = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != parameterFluctuationModel)
			{
				wisCoeff = (int)(parameterFluctuationModel.Value * 100);
				this.LastInvokedEffectIdWis = parameterFluctuationModel.ID;

				Debug.Log("CharacterTypeReviser.GetWisCoeff : Valid : coeff = " + wisCoeff);
			}

			return wisCoeff;
		}

		/// <summary>
		/// 回復計算時の習性補正計算.
		/// </summary>
		/// <returns>回復補正パーセンテージ.</returns>
		/// <param name="timingType">発動種別.</param>
		public float GetCureCoeff(CureModel.TimingType timingType)
		{
			CureModel cureModel = null;

			float cureCoeff = 0f;
			// Same reset rule, applied to the cure ID.
			this.LastInvokedEffectIdCure = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != cureModel)
			{
				// Unlike the attack, defence and wisdom paths, the cure Value is returned as it is
				// and is not multiplied by 100.
				cureCoeff = cureModel.Value;
				this.LastInvokedEffectIdCure = cureModel.ID;

				Debug.Log("CharacterTypeReviser.GetCureCoeff : Valid : coeff = " + cureCoeff);
			}

			return cureCoeff;
		}

		/// <summary>
		/// ダメージ軽減計算時の習性補正計算.
		/// </summary>
		/// <returns>ダメージ軽減補正パーセンテージ.</returns>
		/// <param name="attackingChara">backvalue攻撃対象キャラクター.</param>
		public float GetDamageReductionCoeff(IBattleChara attackingChara)
		{
			AbnormalStateCausingModel abnormalStateCausingModel = null;

			float damageReductionCoeff = 0f;
			// Same reset rule, applied to the damage-reduction ID.
			this.LastInvokedEffectIdDamageReduction = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != abnormalStateCausingModel)
			{
				// The model's Value is only cast to float, with no scaling.
				damageReductionCoeff = (float)abnormalStateCausingModel.Value;
				this.LastInvokedEffectIdDamageReduction = abnormalStateCausingModel.ID;

				Debug.Log("CharacterTypeReviser.GetDamageReductionCoeff : Valid : coeff = " + damageReductionCoeff);
			}

			return damageReductionCoeff;
		}

		/// <summary>
		/// 状態異常耐性計算時の習性補正計算.
		/// </summary>
		/// <returns>状態異常耐性補正パーセンテージ.</returns>
		public float GetAbnormalStateToleranceCoeff()
		{
			AbnormalStateToleranceModel abnormalStateToleranceModel = null;

			float abnormalStateToleranceCoeff = 0f;
			// Same reset rule, applied to the abnormal state tolerance ID.
			this.LastInvokedEffectIdAbnormalStateTolerance = CHARACTER_TYPE_INVALID_EFFECT_ID;
			if (null != abnormalStateToleranceModel)
			{
				abnormalStateToleranceCoeff = (float)abnormalStateToleranceModel.Value;
				this.LastInvokedEffectIdAbnormalStateTolerance = abnormalStateToleranceModel.ID;

				Debug.Log("CharacterTypeReviser.GetAbnormalStateToleranceCoeff : Valid : coeff = " + abnormalStateToleranceCoeff);
			}

			return abnormalStateToleranceCoeff;
		}

		/// <summary>
		/// 攻撃力計算に適用した習性補正のエフェクトIDを記録する.
		/// </summary>
		/// <param name="actionDamageInfo">桜アクションの威力情報.</param>
		/// <param name="effectId">補正に適用したエフェクトID.</param>
		public void AddCharacterTypeEffectAtk(BattleAction.ActionDamageInfo actionDamageInfo, uint effectId)
		{
			// When the damage info is null, or the ID equals CHARACTER_TYPE_INVALID_EFFECT_ID (0),
			// which is the value left by a coefficient call that found no effect, nothing is
			// recorded.
			if (null != actionDamageInfo && effectId != CharacterTypeReviser.CHARACTER_TYPE_INVALID_EFFECT_ID)
			{
				actionDamageInfo.AddCharacterTypeEffectAtk(effectId);
			}
		}

		/// <summary>
		/// 防御力計算に適用した習性補正のエフェクトIDを記録する.
		/// </summary>
		/// <param name="actionDamageInfo">桜アクションの威力情報.</param>
		/// <param name="effectId">補正に適用したエフェクトID.</param>
		public void AddCharacterTypeEffectDef(BattleAction.ActionDamageInfo actionDamageInfo, uint effectId)
		{
			// Same guard as the attack variant, recording into the defence list instead.
			if (null != actionDamageInfo && effectId != CharacterTypeReviser.CHARACTER_TYPE_INVALID_EFFECT_ID)
			{
				actionDamageInfo.AddCharacterTypeEffectDef(effectId);
			}
		}

		/// <summary>
		/// 習性による有効効果すべてを取得する.
		/// </summary>
		/// <returns>習性効果リスト.</returns>
		/// <param name="oppositeChara">backvalue登録対象対象キャラクター.</param>
		private IList<ICharacterTypeEffect> GetEffects(IBattleChara oppositeChara)
		{
			// Null, not an empty list, is the result when the model or the other character is
			// missing or the attributes differ; callers must check for null before iterating.
			IList<ICharacterTypeEffect> returnEffetList = null;
			if (null != this.characterTypeModel &&
					null != oppositeChara &&
					(this.attributeID == oppositeChara.GetAttribute()))
			{
				returnEffetList = this.characterTypeModel.BasicEffects;
			}

			return returnEffetList;
		}

		/// <summary>
		/// 習性による指定パラメータ能力値変動効果を取得する.
		/// </summary>
		/// <returns>能力値変動モデル.</returns>
		/// <param name="oppositeChara">backvalue登録対象対象キャラクター.</param>
		/// <param name="property">能力種別.</param>
		private ParameterFluctuationModel GetParameterRelativeFluctuationModel(IBattleChara oppositeChara, CharacterModel.Properties property)
		{
			// The effects apply only against a character of the same attribute, through
			// GetEffects.
			IList<ICharacterTypeEffect> effects = this.GetEffects(oppositeChara);

			ParameterFluctuationModel parameterFluctuationModel = null;
			if (null != effects)
			{
				foreach (ICharacterTypeEffect effect in effects)
				{
					if (effect is ParameterFluctuationModel)
					{
						ParameterFluctuationModel model = (ParameterFluctuationModel)effect;
						// The first fluctuation entry for the requested property wins, and later
						// entries for the same property are ignored.
						if (model.ParameterType == property)
						{
							parameterFluctuationModel = model;
							break;
						}
					}
				}
			}

			return parameterFluctuationModel;
		}

		/// <summary>
		/// 習性による指定発動種別の回復効果を取得する.
		/// </summary>
		/// <returns>回復モデル.</returns>
		/// <param name="timingType">発動種別.</param>
		private CureModel GetCureModel(CureModel.TimingType timingType)
		{
			CureModel cureModel = null;
			// No attribute comparison is done here; the earlier CheckSatisfyCureCondition call
			// stands in for it through the flag.
			if (true == this.IsSatisfyCureCondition && null != this.characterTypeModel && null != this.characterTypeModel.BasicEffects)
			{
				foreach (ICharacterTypeEffect effect in this.characterTypeModel.BasicEffects)
				{
					if (effect is CureModel)
					{
						CureModel model = (CureModel)effect;
						// Only an entry whose Timing matches is taken; the first match ends the
						// scan.
						if (model.Timing == timingType)
						{
							cureModel = model;
							break;
						}
					}
				}
			}

			return cureModel;
		}

		/// <summary>
		/// 習性による状態異常引き起こし率モデルを返却する.
		/// </summary>
		/// <returns>状態異常引き起こし率モデル.</returns>
		/// <param name="attackingChara">攻撃対象キャラ.</param>
		private AbnormalStateCausingModel GetDamageReductionModel(IBattleChara attackingChara)
		{
			// Uses the same attribute-gated list as the parameter lookup, keyed on the attacking
			// character.
			IList<ICharacterTypeEffect> effects = this.GetEffects(attackingChara);

			AbnormalStateCausingModel abnormalStateCausingModel = null;
			if (null != effects)
			{
				foreach (ICharacterTypeEffect effect in effects)
				{
					if (effect is AbnormalStateCausingModel)
					{
						// The first causing-model entry is taken with no further filtering.
						abnormalStateCausingModel = (AbnormalStateCausingModel)effect;
						break;
					}
				}
			}

			return abnormalStateCausingModel;
		}

		/// <summary>
		/// 習性による状態異常耐性変動値モデルを返却する.
		/// </summary>
		/// <returns>状態異常耐性変動値モデル.</returns>
		private AbnormalStateToleranceModel GetAbnormalStateToleranceModel()
		{
			AbnormalStateToleranceModel abnormalStateToleranceModel = null;
			// Tolerance uses the cure flag as its gate, so it stays null until
			// CheckSatisfyCureCondition has succeeded for this character.
			if (true == this.IsSatisfyCureCondition && null != this.characterTypeModel && null != this.characterTypeModel.BasicEffects)
			{
				foreach (ICharacterTypeEffect effect in this.characterTypeModel.BasicEffects)
				{
					if (effect is AbnormalStateToleranceModel)
					{
						abnormalStateToleranceModel = (AbnormalStateToleranceModel)effect;
						break;
					}
				}
			}

			return abnormalStateToleranceModel;
		}
	}
}
