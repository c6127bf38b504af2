/*
 * Totals the character-type effects of a whole party and exposes the results as additive values
 * and coefficients for life, attack, defence and wisdom, plus an abnormal-causing bonus and
 * per-state tolerance bonuses. Update gathers the BasicEffects of every alive character into the
 * list owned by a CharacterTypeEffectApplicationModel, then asks that model for each total, so the
 * properties are valid only after Update has run. Coefficients are stored as an offset from 1. The
 * static methods build localized battle log lines by filling the $...$ placeholders of a template
 * through EditEffectLogString.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Localize = TeldaRel.Localize;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// プレイヤーキャラクターの習性による能力値補正計算担当クラス.
	/// </summary>
	public class CharacterTypeUnitReviser
	{
		/// <summary>
		/// 補正係数の基本値.
		/// </summary>
		private const float BaseCoefficient = 1f;

		/// <summary>
		/// ログ表示の強調表示用プレフィックス.
		/// </summary>
		private const string EffectLogStringEmphasisPrefix = "[FFF000]";

		/// <summary>
		/// ログ表示の強調表示用サフィックス.
		/// </summary>
		private const string EffectLogStringEmphasisSuffix = "[-]";

		/// <summary>
		/// 習性効果を習性効果リストにセットするためのユーティリティクラス.
		/// </summary>
		private CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel = null;

		/// <summary>
		/// 状態異常耐性の補正量を状態異常IDをインデックスに記録する配列.
		/// </summary>
		/// <remarks>
		/// 状態異常IDはインデックス0（無し）を除いて1からの数値であるため、
		/// 要素数を7にして、先頭に無駄な要素が入る（参照しないため）
		/// </remarks>
		private uint[] additionalAbnormalStateTolerance = null;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CharacterTypeUnitReviser()
		{
			// One application model is created per instance and reused; Update refills its effect
			// list on each call.
			this.characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
			// Seven slots let abnormal state IDs 1 to 6 index the array directly; slot 0 is never
			// written or read.
			this.additionalAbnormalStateTolerance = new uint[7];
		}

		/// <summary>
		/// ライフの加算補正値.
		/// </summary>
		public uint AdditionalLife
		{
			get;
			private set;
		}

		/// <summary>
		/// ライフの乗算補正係数.
		/// </summary>
		public float CoefficientLife
		{
			get;
			private set;
		}

		/// <summary>
		/// 攻撃力の加算補正値.
		/// </summary>
		public uint AdditionalAtk
		{
			get;
			private set;
		}

		/// <summary>
		/// 攻撃力の乗算補正係数.
		/// </summary>
		public float CoefficientAtk
		{
			get;
			private set;
		}

		/// <summary>
		/// 防御力の加算補正値.
		/// </summary>
		public uint AdditionalDef
		{
			get;
			private set;
		}

		/// <summary>
		/// 防御力の乗算補正係数.
		/// </summary>
		public float CoefficientDef
		{
			get;
			private set;
		}

		/// <summary>
		/// 知力の加算補正値.
		/// </summary>
		public uint AdditionalWis
		{
			get;
			private set;
		}

		/// <summary>
		/// 知力の乗算補正係数.
		/// </summary>
		public float CoefficientWis
		{
			get;
			private set;
		}

		/// <summary>
		/// 状態異常異常引き起こし確率の加算補正値.
		/// </summary>
		public uint AdditionalAbnormalCausing
		{
			get;
			private set;
		}

		/// <summary>
		/// 習性効果の加算・乗算値を再集計する.
		/// </summary>
		/// <param name="battleUnitModel">パーティー情報.</param>
		public void Update(BattleUnitModel battleUnitModel)
		{
			// 習性効果リストに参照渡し
			List<ICharacterTypeEffect> characterTypeEffects = (List<ICharacterTypeEffect>)this.characterTypeEffectApplicationModel.CharacterTypeEffects;
			// Clearing first stops effects from earlier Update calls from piling up. The cast
			// above assumes the property returns a List, or it throws InvalidCastException.
			characterTypeEffects.Clear();

			// With a null unit the list stays empty, but the totals below are still requested, so
			// the properties take whatever the application model reports for no effects.
			if (null != battleUnitModel)
			{
				// Only alive characters contribute, so a character that has fallen stops adding
				// its effects at the next Update.
				List<BattleChara> charaList = battleUnitModel.GetAliveCharas();
				foreach (BattleChara chara in charaList)
				{
					CharacterTypeModel characterTypeModel = chara.CharacterType;
					// Characters with no model, a null list or an empty list are skipped.
					if (null != characterTypeModel && null != characterTypeModel.BasicEffects && 0 < characterTypeModel.BasicEffects.Count)
					{
						characterTypeEffects.AddRange(characterTypeModel.BasicEffects);
					}
				}
			}

			// These two out variables are reused for every property in turn.
			uint reviseValue;
			float reviseCofficient;

			// 各パラメータの補正
			this.characterTypeEffectApplicationModel.GetParameterEffect(out reviseValue, out reviseCofficient, CharacterModel.Properties.Life);
			this.AdditionalLife = reviseValue;
			// Subtracting the base of 1 stores only the change: a returned coefficient of 1.15
			// becomes 0.15, and 1 becomes 0.
			this.CoefficientLife = reviseCofficient - BaseCoefficient;

			this.characterTypeEffectApplicationModel.GetParameterEffect(out reviseValue, out reviseCofficient, CharacterModel.Properties.Attack);
			this.AdditionalAtk = reviseValue;
			this.CoefficientAtk = reviseCofficient - BaseCoefficient;

			this.characterTypeEffectApplicationModel.GetParameterEffect(out reviseValue, out reviseCofficient, CharacterModel.Properties.Defence);
			this.AdditionalDef = reviseValue;
			this.CoefficientDef = reviseCofficient - BaseCoefficient;

			this.characterTypeEffectApplicationModel.GetParameterEffect(out reviseValue, out reviseCofficient, CharacterModel.Properties.Wisdom);
			this.AdditionalWis = reviseValue;
			this.CoefficientWis = reviseCofficient - BaseCoefficient;

			// 状態異常発生確率の補正
			this.AdditionalAbnormalCausing = this.characterTypeEffectApplicationModel.GetAbnormalCausingEffect();

			// 状態異常耐性の補正
			for (uint id = 1; id <= 6; id++)
			{
				// Writes slots 1 through 6, which matches the range
				// GetAdditionalAbnormalStateTolerance accepts.
				reviseValue = this.characterTypeEffectApplicationModel.GetAbnormalStateToleranceEffect(id);
				this.additionalAbnormalStateTolerance[id] = reviseValue;
			}
		}

		/// <summary>
		/// 指定状態異常の習性加算補正値を返却する.
		/// </summary>
		/// <returns>習性加算補正値.</returns>
		/// <param name="abnormalStateID">状態異常ID.</param>
		public uint GetAdditionalAbnormalStateTolerance(AbnormalStateID abnormalStateID)
		{
			// Any ID outside 1 to 6, including 0, returns 0 instead of indexing the array.
			uint reviseValue = 0;

			// 習性配列には範囲外の値を設定せず配列範囲チェックのみ実施
			if (1 <= (int)abnormalStateID
					&& (int)abnormalStateID <= 6)
			{
				reviseValue = this.additionalAbnormalStateTolerance[(int)abnormalStateID];
			}

			return reviseValue;
		}

		/// <summary>
		/// 効果適用時のログ文字列を取得する.
		/// </summary>
		/// <returns>効果適用ログ文字列.</returns>
		/// <param name="characterTypeEffect">適用する習性効果.</param>
		/// <param name="isValidated">習性効果が発動するかどうか.</param>
		/// <param name="side">効果起動者の属性（プレイヤー:sideA、敵:sideB）.</param>
		public static string GetEffectLogString(ICharacterTypeEffect characterTypeEffect, bool isValidated, Side side)
		{
			// A null effect gives an empty string.
			string effectLogString = string.Empty;

			if (null != characterTypeEffect)
			{
				// デバフ/キャンセルは不可能なので、エフェクトボーナスはバフのみ
				string baseString = "$StatusType$$TargetType$$EffectType$$ChangeType$";
				string statusType = null;

				// 効果対象は味方のみなので、発動者に紐づいた語句で上書きする
				string targetType = Localize.Text.Get((null != side && Side.A == side) ? "battle.chr_type_eff_log.target_user" : "battle.chr_type_eff_log.target_enemy");
				string effectType = string.Empty;
				string param = string.Empty;

				if (characterTypeEffect is ParameterFluctuationModel)
				{
					ParameterFluctuationModel characterTypeModel = (ParameterFluctuationModel)characterTypeEffect;
					// A parameter type other than these four leaves statusType null, which
					// EditEffectLogString turns into an empty string; an effect of another class
					// does the same.
					switch (characterTypeModel.ParameterType)
					{
						case CharacterModel.Properties.Attack:
							statusType = baseString;
							effectType = Localize.Text.Get("atk_power");
							break;
						case CharacterModel.Properties.Defence:
							statusType = baseString;
							effectType = Localize.Text.Get("def_power");
							break;
						case CharacterModel.Properties.Wisdom:
							statusType = baseString;
							effectType = Localize.Text.Get("int");
							break;
						case CharacterModel.Properties.Life:
							statusType = "$StatusType$$TargetType$$EffectType$$Param0$$ChangeType$";
							effectType = Localize.Text.Get("max") + Localize.Text.Get("hp");
							// Life shows its Value truncated to an int, so 30.7 appears as 30.
							param = ((int)characterTypeModel.Value).ToString();
							break;
					}
				}
				else if (characterTypeEffect is AbnormalStateCausingModel)
				{
					statusType = baseString;
					effectType = Localize.Text.Get("abnormal_state_causing_prob");
				}
				else if (characterTypeEffect is AbnormalStateToleranceModel)
				{
					AbnormalStateToleranceModel abnormalStateToleranceModel = (AbnormalStateToleranceModel)characterTypeEffect;
					// The ID is cast through int to convert the model's ID type to the
					// AbnormalStateID enum.
					AbnormalStateID abnormalStateID = (AbnormalStateID)(int)abnormalStateToleranceModel.AbnormalStateID;
					statusType = "$StatusType$$TargetType$$Param0$$EffectType$$ChangeType$";
					effectType = Localize.Text.Get("resistance");
					// The state's name is wrapped in the emphasis markers and goes into the
					// $Param0$ slot before the resistance wording.
					param = EffectLogStringEmphasisPrefix + AbnormalStateModelBuilder.BuildByAbnormalStateID(abnormalStateID).Name + EffectLogStringEmphasisSuffix;
				}

				effectLogString = EditEffectLogString(isValidated, statusType, targetType, effectType, param);
			}

			return effectLogString;
		}

		/// <summary>
		/// 状態異常耐性効果適用時の成長ログ文字列を取得する.
		/// </summary>
		/// <returns>状態異常耐性効果適用時の成長ログ文字列.</returns>
		/// <param name="characterTypeEffectList">適用された習性効果群.</param>
		/// <param name="isValidated">習性効果が発動したかどうか.</param>
		/// <param name="side">効果起動者の属性（プレイヤー:sideA、敵:sideB）.</param>
		public static string GetAbnormalStateToleranceEffectLogString(IList<ICharacterTypeEffect> characterTypeEffectList, bool isValidated, Side side)
		{
			string effectLogString = string.Empty;

			if (null != characterTypeEffectList)
			{
				string targetType = Localize.Text.Get((null != side && Side.A == side) ? "battle.chr_type_eff_log.target_user" : "battle.chr_type_eff_log.target_enemy");
				// Names are not deduplicated, so two tolerance effects for the same state count as
				// two in the thresholds below.
				List<string> abnormalStateNameList = new List<string>();
				string param = string.Empty;

				foreach (ICharacterTypeEffect characterTypeEffect in characterTypeEffectList)
				{
					if (characterTypeEffect is AbnormalStateToleranceModel)
					{
						AbnormalStateToleranceModel abnormalStateToleranceModel = (AbnormalStateToleranceModel)characterTypeEffect;
						AbnormalStateID abnormalStateID = (AbnormalStateID)(int)abnormalStateToleranceModel.AbnormalStateID;
						abnormalStateNameList.Add(AbnormalStateModelBuilder.BuildByAbnormalStateID(abnormalStateID).Name);
					}
				}

				int abnormalStateCount = abnormalStateNameList.Count;
				// With no tolerance effects at all, an empty string is returned before any
				// template is filled.
				if (0 >= abnormalStateCount)
				{
					// 該当習性効果が見つからなければ処理終了
					return effectLogString;
				}
				else if (3 > abnormalStateCount)
				{
					// 状態異常が3つ未満の場合は状態異常をすべて列挙する
					int index = 0;
					// For one or two names the result is the prefix, the names joined by the
					// localized delimiter, then the suffix; two names A and B give prefix + A +
					// delimiter + B + suffix.
					param = EffectLogStringEmphasisPrefix;
					foreach (string abnormalStateName in abnormalStateNameList)
					{
						if (0 < index)
						{
							// The delimiter goes before every name except the first, so none
							// trails at the end.
							param += Localize.Text.Get("battle.chr_type_eff_log.delimiter");
						}

						param += abnormalStateName;
						index++;
					}

					param += EffectLogStringEmphasisSuffix;
				}
				else if (6 > abnormalStateCount)
				{
					// 状態異常が3〜5つの場合は「状態異常」と表現する
					param = EffectLogStringEmphasisPrefix + Localize.Text.Get("battle.chr_type_eff_log.plural") + EffectLogStringEmphasisSuffix;
				}
				else
				{
					// 状態異常が6つ以上の場合は「全状態異常」と表現する
					param = EffectLogStringEmphasisPrefix + Localize.Text.Get("battle.chr_type_eff_log.all") + EffectLogStringEmphasisSuffix;
				}

				// Every non-empty case uses the same template, with the resistance wording as the
				// effect type and the built name text as $Param0$.
				effectLogString = EditEffectLogString(isValidated, "$StatusType$$TargetType$$Param0$$EffectType$$ChangeType$", targetType, Localize.Text.Get("resistance"), param);
			}

			return effectLogString;
		}

		/// <summary>
		/// 習性効果ログ文字列を編集して返却する.
		/// </summary>
		/// <returns>編集した成長ログ文字列.</returns>
		/// <param name="isValidated">習性効果が発動したかどうか.</param>
		/// <param name="baseString">元になる文字列.</param>
		/// <param name="targetType">バフ対象.</param>
		/// <param name="effectType">効果種別.</param>
		/// <param name="param">文字列.</param>
		private static string EditEffectLogString(bool isValidated, string baseString, string targetType, string effectType, string param)
		{
			// A null template gives an empty string; this is how unmatched effect kinds in
			// GetEffectLogString end up empty.
			string editedString = string.Empty;

			if (null != baseString)
			{
				// isValidated picks both the join-or-dead prefix and the up-or-down suffix, so the
				// two always agree.
				string statusType = Localize.Text.Get((true == isValidated) ? "battle.chr_type_eff_log.prefix_join" : "battle.chr_type_eff_log.prefix_dead");
				string changeType = Localize.Text.Get((true == isValidated) ? "battle.chr_type_eff_log.sufix_up" : "battle.chr_type_eff_log.sufix_down");
				editedString = baseString.Replace("$StatusType$", statusType);
				editedString = editedString.Replace("$TargetType$", targetType);
				// Only the effect type is wrapped in emphasis here; any emphasis in param was
				// added by the caller.
				editedString = editedString.Replace("$EffectType$", EffectLogStringEmphasisPrefix + effectType + EffectLogStringEmphasisSuffix);
				editedString = editedString.Replace("$ChangeType$", changeType);
				// Templates without $Param0$ leave this replace without effect, so param is simply
				// dropped.
				editedString = editedString.Replace("$Param0$", param);
			}

			return editedString;
		}
	}
}
