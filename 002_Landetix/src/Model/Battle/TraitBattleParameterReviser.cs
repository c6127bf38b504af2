/*
 * Picks which of a battle character's traits apply at a given moment and combines their effects on
 * damage, healing, skill gauge, abnormal-state chances, multi-hit attacks and guts. The traits are
 * then turned into battle log messages. TraitBattleParameterReviser is bound to one owner:
 * GetAvailableParameters narrows the owner's trait list, GetAttributeCheckedParameters can narrow
 * it further by the opponent's attribute, and the Get...Coeff and Get...Ratio methods fold a
 * filtered list into one number and report which traits contributed.
 * TurnStartTraitRecovery.ProcessTurnStartTrait runs these steps at turn start, applies healing and
 * gauge to the character, and builds a TraitLogParameter. SetBattleRandom must be called before
 * filtering reaches any probability strictly between 0 and 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// Reviser instance for battle parameters.
	/// 特性の効果を再計算する。
	/// </summary>
	public class TraitBattleParameterReviser
	{
		List<TraitBattleParameter> battleParameters;
		BattleChara owner;
		/// <summary>
		/// Keyed by parameter. Entries are never removed or refreshed, so the first array built for
		/// a parameter is returned for the rest of this reviser's life.
		/// </summary>
		Dictionary<TraitBattleParameter, float[]> abnormalStateProbabilitiesCache;
		/// <summary>
		/// Guts traits that have already fired. The set is emptied only by ClearGutsInvokedHistory,
		/// so each guts trait saves the owner at most once between clears.
		/// </summary>
		HashSet<TraitBattleParameter> gutsInvokedTraitSet;
		/// <summary>
		/// Null until SetBattleRandom is called; only CheckProbability reads it.
		/// </summary>
		BattleRandom battleRandom;
															
		public TraitBattleParameterReviser(BattleChara owner, List<TraitBattleParameter> battleParameters)
		{
			if (owner == null)
			{
				throw new Exception("owner cannot be null!");
			}
			if (battleParameters == null)
			{
				throw new Exception("battleParameters cannot be null!");
			}
			// The list is stored by reference, not copied, so later additions to the caller's list
			// are seen by GetAvailableParameters.
			this.owner = owner;
			this.battleParameters = battleParameters;
			this.abnormalStateProbabilitiesCache = new Dictionary<TraitBattleParameter, float[]>();
			this.gutsInvokedTraitSet = new HashSet<TraitBattleParameter>();
		}
		
		public void SetBattleRandom(BattleRandom battleRandom)
		{
			this.battleRandom = battleRandom;
		}
		
		/// <summary>
		/// Returns a new list, empty when nothing passes. The checks short-circuit in this order,
		/// and CheckProbability comes last, so a random value is drawn only for parameters that
		/// passed every other check. Reordering the checks changes which random draws each
		/// parameter gets.
		/// </summary>
		public List<TraitBattleParameter> GetAvailableParameters(TraitInvocationType invocationType, BattleActionType actionType, TraitBattleParamData.ParamTargetValidType validType)
		{
			List<TraitBattleParameter> availableParameters;

			if (battleParameters == null || battleParameters.Count == 0)
			{
				return new List<TraitBattleParameter>();
			}
			availableParameters = new List<TraitBattleParameter>();
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (!param.IsValid)
				{
					continue;
				}
				if (!CheckInvocationType(param, invocationType))
				{
					continue;
				}
				if (!CheckActionType(param, actionType))
				{
					continue;
				}
				if (!CheckParamTargetValidType(param, validType))
				{
					continue;
				}
				if (!CheckRemainingLife(param))
				{
					continue;
				}
				if (!CheckProbability(param))
				{
					continue;
				}		
				availableParameters.Add(param);
			}				
			
			return availableParameters;
		}			
		
		/// <summary>
		/// Returns an empty list for a null input. Otherwise opponentChara must be non-null,
		/// because its attribute is read before the loop even when the list is empty.
		/// </summary>
		public static List<TraitBattleParameter> GetAttributeCheckedParameters(List<TraitBattleParameter> availableParameters, BattleChara opponentChara)
		{
			List<TraitBattleParameter> attributeCheckedParams;
			PawnAttribute targetAttribute;
			
			if (availableParameters == null)
			{
				return new List<TraitBattleParameter>();
			}			
			attributeCheckedParams = new List<TraitBattleParameter>();
			targetAttribute = opponentChara.GetAttribute();			
			foreach(TraitBattleParameter param in availableParameters)
			{
				if (!CheckAttribute(param, targetAttribute))
				{
					continue;
				}
				attributeCheckedParams.Add(param);
			}
			return attributeCheckedParams;
		}
		
		/// <summary>
		///  与ダメージ割合(+割増とful部分のみ)を計算し、適用特性ログにTraitBattleParameterを追加する。
		/// </summary>
		public float GetCausedDamageCoeff(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> causedDamageParameter)
		{
			float causedDamageRate;
			
			causedDamageParameter = null;
			causedDamageRate = 1.0f;
			if (battleParameters == null)
			{
				return causedDamageRate;
			}		
			
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (param.ParamDict.ContainsKey(BattleParameterTarget.CausedDamage))
				{
					float tempParam = (float)(param.ParamDict[BattleParameterTarget.CausedDamage])/1000.0f;
					causedDamageRate += (tempParam - 1.0f);
					if (causedDamageParameter == null)
					{
						causedDamageParameter = new List<TraitBattleParameter>();
					}
					causedDamageParameter.Add(param);
				}
			}
			causedDamageRate = Math.Max(0.0f, causedDamageRate);	
			return causedDamageRate;
		}
		
		/// <summary>
		///受けるダメージ割合(+割減とful部分のみ)を計算し、適用特性ログにTraitBattleParameterを追加する。
		/// </summary>
		public float GetReceivedDamageCoeff(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> receivedDamageParameters)
		{
			float receivedDamageRate;
			
			receivedDamageParameters = null;
			receivedDamageRate = 1.0f;
			if (battleParameters == null)
			{
				return receivedDamageRate;
			}		
			
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (param.ParamDict.ContainsKey(BattleParameterTarget.ReceivedDamage))
				{
					float tempParam = (float)(param.ParamDict[BattleParameterTarget.ReceivedDamage])/1000.0f;
					receivedDamageRate += (tempParam - 1.0f);
					if (receivedDamageParameters == null)
					{
						receivedDamageParameters = new List<TraitBattleParameter>();
					}
					receivedDamageParameters.Add(param);
				}
			}
			receivedDamageRate = Math.Max(0.0f, receivedDamageRate);	
			return receivedDamageRate;
		}
		
		/// <summary>
		/// 回復量割合(+割増とful部分のみ)を計算し、適用特性ログにTraitBattleParameterを追加する。
		/// </summary>
		public float GetCureAmountCoeff(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> curedParameters)
		{			
			float curedRate;
			
			curedRate = 1.0f;
			curedParameters = null;
			if (battleParameters == null)
			{
				return curedRate;
			}		
			
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (param.ParamDict.ContainsKey(BattleParameterTarget.CureAmount))
				{
					float tempParam = (float)(param.ParamDict[BattleParameterTarget.CureAmount])/1000.0f;
					curedRate += (tempParam - 1.0f);
					if (curedParameters == null)
					{
						curedParameters = new List<TraitBattleParameter>();
					}
					curedParameters.Add(param);
				}
			}
			curedRate = Math.Max(0.0f, curedRate);	
			return curedRate;			
		}
		
		/// <summary>
		/// ターン開始時の自動回復量(割合)を計算し、適用特性ログにTraitBattleParameterを追加する。
		/// </summary>
		public float GetAutoCureRatio(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> autoCureParameters)	
		{
			float autoCuredRate;
			
			autoCureParameters = null;
			autoCuredRate = 0.0f;
			if(battleParameters == null)
			{
				return autoCuredRate;
			}
			
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (param.ParamDict.ContainsKey(BattleParameterTarget.AutoCure))
				{
					float tempParam = (float)(param.ParamDict[BattleParameterTarget.AutoCure])/1000.0f;
					autoCuredRate += tempParam;
					if (autoCureParameters == null)
					{
						autoCureParameters = new List<TraitBattleParameter>();
					}
					autoCureParameters.Add(param);
				}
			}	

			return autoCuredRate;
		}
		
		/// <summary>
		/// ターン開始時の必殺技ゲージ増加量(割合)を計算し、適用特性ログにTraitBattleParameterを追加する。
		/// </summary>
		public float GetAddSkillGaugeRatio(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> skillGaugeParameters)
		{
			float addedSkillGaugeRatio;
			
			skillGaugeParameters = null;			
			addedSkillGaugeRatio = 0.0f;
			if(battleParameters == null)
			{
				return addedSkillGaugeRatio;
			}
			
			foreach(TraitBattleParameter param in battleParameters)
			{
				if (param.ParamDict.ContainsKey(BattleParameterTarget.SkillGauge))
				{
					float tempParam = (float)(param.ParamDict[BattleParameterTarget.SkillGauge])/1000.0f;
					addedSkillGaugeRatio += tempParam;
					if (skillGaugeParameters == null)
					{
						skillGaugeParameters = new List<TraitBattleParameter>();
					}
					skillGaugeParameters.Add(param);
				}
			}
			return addedSkillGaugeRatio;
		}
		
		/// <summary>
		/// Each parameter's array is built once and cached. The cached array itself is returned, so
		/// a caller that writes into it changes every later result for that parameter. States the
		/// parameter does not list stay at 0.
		/// </summary>
		public float[] GetAbnormalStateProbabilities(TraitBattleParameter battleParameter)
		{		
			if (battleParameter == null)
			{
				throw new Exception("battleParameter cannot be null!");
			}
			
			if (abnormalStateProbabilitiesCache.ContainsKey(battleParameter))
			{
				return abnormalStateProbabilitiesCache[battleParameter];
			}
			
			// One slot per AbnormalStateID; the IDs start at 1, so ID n is at index n - 1.
			int stateNum = Enum.GetNames(typeof(AbnormalStateID)).Length;
			float[] probabilities = new float[stateNum];			
			
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.PanicProbability))
			{
				// A value of 300 stores 0.3 in the Panic slot.
				probabilities[(int)AbnormalStateID.Panic - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.PanicProbability])/1000.0f;
			}
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.ParalysisProbability))
			{
				probabilities[(int)AbnormalStateID.Palalysis - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.ParalysisProbability])/1000.0f;
			}
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.SleepProbability))
			{
				probabilities[(int)AbnormalStateID.Sleep - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.SleepProbability])/1000.0f;
			}
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.PoisonProbability))
			{
				probabilities[(int)AbnormalStateID.Poision - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.PoisonProbability])/1000.0f;
			}
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.WeakProbability))
			{
				probabilities[(int)AbnormalStateID.Weak - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.WeakProbability])/1000.0f;
			}
			if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.SealProbability))
			{
				probabilities[(int)AbnormalStateID.Seal - 1] = (float)(battleParameter.ParamDict[BattleParameterTarget.SealProbability])/1000.0f;
			}
			abnormalStateProbabilitiesCache.Add(battleParameter, probabilities);
			return probabilities;
		}
		
		/// <summary>
		/// Takes the first parameter, in list order, that has any multi-hit key, and ignores the
		/// rest. Within that parameter, Five_MassiveShock is checked first, then ContinuousAttack4,
		/// then ContinuousAttack3. Each adds 4, 3 or 2 coefficients respectively. For example,
		/// ContinuousAttack3 = 800 returns [0.8, 0.8]. The list must be non-null. With no match,
		/// this returns an empty list and the out list stays null.
		/// </summary>
		public List<float> GetContinuousAttackDamageCoeffs(List<TraitBattleParameter> battleParameters, out List<TraitBattleParameter> continuousParameter)
		{
			List<float> coeffs;
			
			continuousParameter = null;
			coeffs = new List<float>();
			foreach (TraitBattleParameter battleParameter in battleParameters)
			{
				if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.Five_MassiveShock))
				{
					float coeff = (float)(battleParameter.ParamDict[BattleParameterTarget.Five_MassiveShock]) / 1000.0f;
					for (int index = 0; index < 4; ++index)
					{
						coeffs.Add(coeff);
					}
					
					continuousParameter = new List<TraitBattleParameter>();
					continuousParameter.Add(battleParameter);
					return coeffs;
				}				
				
				if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.ContinuousAttack4))
				{
					float coeff = (float)(battleParameter.ParamDict[BattleParameterTarget.ContinuousAttack4]) / 1000.0f;
					for (int index = 0; index < 3; ++index)
					{
						coeffs.Add(coeff);
					}
					
					continuousParameter = new List<TraitBattleParameter>();
					continuousParameter.Add(battleParameter);					
					return coeffs;
				}	
				
				if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.ContinuousAttack3))
				{
					float coeff = (float)(battleParameter.ParamDict[BattleParameterTarget.ContinuousAttack3]) / 1000.0f;
					for (int index = 0; index < 2; ++index)
					{
						coeffs.Add(coeff);
					}
					
					continuousParameter = new List<TraitBattleParameter>();
					continuousParameter.Add(battleParameter);					
					return coeffs;
				}		
			}
			return coeffs;
		}		
		
		/// <summary>
		/// Applies only when the hit would be lethal (damage &gt;= nowHp, e.g. damage 100 at 100
		/// HP). Returns the first guts trait not yet used and records it. Returns null when the
		/// character survives the hit anyway or when every guts trait has been used.
		/// </summary>
		public TraitBattleParameter GetGutsJudgement(int damage, int nowHp, List<TraitBattleParameter> battleParameters)
		{
			if (nowHp > damage)
			{
				return null;
			}
			
			foreach(TraitBattleParameter battleParameter in battleParameters)
			{
				if (battleParameter.ParamDict.ContainsKey(BattleParameterTarget.Guts) && !gutsInvokedTraitSet.Contains(battleParameter))
				{
					gutsInvokedTraitSet.Add(battleParameter);
					return battleParameter;
				}
			}
			return null;
		}
		
		public void ClearGutsInvokedHistory()
		{
			gutsInvokedTraitSet.Clear();
		}
		
		bool CheckInvocationType(TraitBattleParameter battleParameter, TraitInvocationType invocationType)
		{
			return battleParameter.InvocationType == invocationType;
		}
		
		/// <summary>
		/// None accepts every parameter, SpecialAction rejects every parameter, and any other value
		/// throws.
		/// </summary>
		bool CheckActionType(TraitBattleParameter battleParameter, BattleActionType actionType)
		{
			switch(actionType)
			{
				case BattleActionType.None:
					return true;
				case BattleActionType.NormalAttack:
					return battleParameter.EffectiveWithNormalAttack;
				case BattleActionType.NormalSkill:
					return battleParameter.EffectiveWithNormalSkill;
				case BattleActionType.SuperSkill:
					return battleParameter.EffectiveWithSuperSkill;
				case BattleActionType.SpecialAction:
					return false;
				default:
					throw new ArgumentException(string.Format("Unhandled BattleActionType:{0}!", actionType));
			}
		}
		
		/// <summary>
		/// Any parameter passes a ValidAlways request. For any other request, the parameter needs
		/// at least one key whose own valid type is ValidAlways or equals the request. A parameter
		/// with an empty ParamDict therefore fails.
		/// </summary>
		bool CheckParamTargetValidType(TraitBattleParameter battleParameter, TraitBattleParamData.ParamTargetValidType validType)
		{
			if (validType == TraitBattleParamData.ParamTargetValidType.ValidAlways)
			{
				return true;
			}
			
			bool existsValidTarget = false;
			foreach(BattleParameterTarget target in battleParameter.ParamDict.Keys)
			{
				TraitBattleParamData.ParamTargetValidType targetValidType = TraitBattleParamData.GetValidType(target);
				
				if (     targetValidType == TraitBattleParamData.ParamTargetValidType.ValidAlways 
				     || targetValidType == validType)
				{
					existsValidTarget = true;
					break;
				}
			}
			return existsValidTarget;
		}
		
		bool CheckRemainingLife(TraitBattleParameter battleParameter)
		{
			// Works as a threshold: the trait applies only when the owner's HP rate is at or below
			// RemainingLife, and equality passes.
			return this.owner.GetHpRate() <= battleParameter.RemainingLife;
		}
		
		bool CheckProbability(TraitBattleParameter battleParameter)
		{					
			float prob = battleParameter.Probability;
			// Values at or near 1 pass without drawing, so no random value is used up and float
			// rounding cannot make a certain trait fail.
			if (prob >= 0.999999f)
			{
				return true;
			}
			if (prob <= 0.0f)
			{
				return false;
			}
			float random = battleRandom.value;

			// The test is strictly less than: with prob 0.3, a draw of 0.25 passes and a draw of
			// 0.3 fails.
			return (random) < prob;
		}
		
		static bool CheckAttribute(TraitBattleParameter battleParameter, PawnAttribute targetAttribute)
		{
			// An empty attribute list means the trait applies against any attribute.
			if (battleParameter.AttributeIDs.Count == 0)
			{
				return true;
			}
			uint attributeTypeId = (uint)targetAttribute;
			return battleParameter.AttributeIDs.Contains(attributeTypeId);			
		}
	}
	
	/// <summary>
	/// One log record per triggered trait, holding the invoking character plus a direction id and
	/// message for each trait. It can only be created through BuildParam.
	/// </summary>
	public class TraitLogParameter
	{
		private TraitLogParameter(IBattleChara invokeChara)
		{
			this.invokeChara = invokeChara;
			this.traitParams = new List<OneTraitParam>();
		}

		public List<OneTraitParam> traitParams { get; private set; }
		public IBattleChara invokeChara { get; private set; }
		
		/// <summary>
		/// A null list gives a record with an empty traitParams. Otherwise there is one entry per
		/// parameter, in list order, with duplicates kept.
		/// </summary>
		public static TraitLogParameter BuildParam(IBattleChara invokeChara, List<TraitBattleParameter> triggeredBattleParameters)
		{
			TraitLogParameter param = new TraitLogParameter(invokeChara);
			if (triggeredBattleParameters != null)
			{
				foreach (TraitBattleParameter battleParameter in triggeredBattleParameters)
				{
					OneTraitParam tempParam = new OneTraitParam();
					tempParam.diretionId = (int)battleParameter.DirectionID;
					tempParam.message = GetPlaceHolderReplacedMessage(invokeChara.GetName(), battleParameter);
					param.traitParams.Add(tempParam);
				}
			}
			return param;
		}
		
		public static string Highlight(string traitName)
		{
			// Wraps the name between the literal opening and closing tags shown; only the trait
			// name gets this treatment.
			return "[FFF000]" + traitName + "[-]";
		}
		
		/// <summary>
		/// Returns an empty string when the message is null or empty. Every occurrence of each
		/// placeholder is replaced: the character name as is, the trait name highlighted.
		/// </summary>
		public static string GetPlaceHolderReplacedMessage(string userCharaName, ITrait trait)
		{
			string battleMessage = trait.BattleMessage;
			if (string.IsNullOrEmpty(battleMessage))
			{
				return string.Empty;
			}
			battleMessage = battleMessage.Replace("$UserCharaName$", userCharaName);
			battleMessage = battleMessage.Replace("$TraitName$", TraitLogParameter.Highlight(trait.Name));
			return battleMessage;
		}
		
		public class OneTraitParam
		{
			public string message;
			public int diretionId;
		}
	}
	
	/// <summary>
	/// Result of one turn-start pass: the healing and gauge actually applied, plus the traits that
	/// caused them, for the log.
	/// </summary>
	public class TurnStartTraitRecovery
	{
		List<TraitBattleParameter> invokedTraitParams = new List<TraitBattleParameter>();
		/// <summary>
		/// Ensures a trait that contributed to both healing and gauge is logged only once, in
		/// first-seen order.
		/// </summary>
		HashSet<TraitBattleParameter> checkTrait = new HashSet<TraitBattleParameter>();
		
		public TurnStartTraitRecovery()
		{
		}
		
		public int AutoCuredLifeAmount { get; private set; }
		public int AddedSkillGaugeAmount { get; private set; }
		public TraitLogParameter InvokedTraitLog { get; private set; }
		
		/// <summary>
		/// Overwrites the amount rather than adding to it. invokedTraits must be non-null.
		/// </summary>
		public void AddAutoCuredLife(int curedLife, List<TraitBattleParameter> invokedTraits)
		{
			this.AutoCuredLifeAmount = curedLife;
			foreach(TraitBattleParameter itemTrait in invokedTraits)
			{
				if(checkTrait.Add(itemTrait)) 
				{
					invokedTraitParams.Add (itemTrait);
				}
			}
		}
		
		public void AddSkillGauge(int addedSkillGauge, List<TraitBattleParameter> invokedTraits)
		{
			this.AddedSkillGaugeAmount = addedSkillGauge;
			foreach(TraitBattleParameter itemTrait in invokedTraits)
			{
				if(checkTrait.Add(itemTrait)) 
				{
					invokedTraitParams.Add (itemTrait);
				}
			}
		}
		
		/// <summary>
		/// Call after the Add methods. InvokedTraitLog stays null until this runs.
		/// </summary>
		public void BuildLog(BattleChara chara)
		{
			this.InvokedTraitLog = TraitLogParameter.BuildParam(chara, invokedTraitParams);
		}
		
		/// <summary>
		/// Returns null for a dead character. Both effects read the same filtered list, so each
		/// trait's probability is rolled once per turn and that result is shared by healing and
		/// gauge.
		/// </summary>
		public static TurnStartTraitRecovery ProcessTurnStartTrait(BattleChara chara, bool isFirstTurn, CWFSpecialEffectReviser cwfSpecialEffectReviser = null)
		{
			if (chara.IsAlive())
			{
				TurnStartTraitRecovery turnStartTraitRecovery = new TurnStartTraitRecovery();
				List<TraitBattleParameter> battleParameters;
				battleParameters = 
					chara.BattleParameterReviser.GetAvailableParameters(TraitInvocationType.TurnStart, 
				                                                        BattleActionType.None, 
				                                                        TraitBattleParamData.ParamTargetValidType.ValidAlways);
				// On the first turn, BattleStart traits are added to the same list, so they are
				// summed together with the TurnStart traits.
				if (isFirstTurn)
				{
					battleParameters.AddRange(
						chara.BattleParameterReviser.GetAvailableParameters(TraitInvocationType.BattleStart, 
						                                                    BattleActionType.None, 
						                                                    TraitBattleParamData.ParamTargetValidType.ValidAlways));
				}

				if (chara.GetHp() < chara.GetHpMax())
				{
					List<TraitBattleParameter> autoCuredLife;
					float ratio = chara.BattleParameterReviser.GetAutoCureRatio(battleParameters, out autoCuredLife);
					
					// The cast truncates: 2000 max HP at 0.05 gives 100. A negative ratio ends up
					// as 0.
					int curedLife = Math.Max(0, (int)(chara.GetHpMax() * ratio));
					if (curedLife > 0 && autoCuredLife != null && autoCuredLife.Count > 0)
					{
						// The amount recorded is what AddHp returns, not the computed curedLife.
						turnStartTraitRecovery.AddAutoCuredLife(chara.AddHp(curedLife), autoCuredLife);
					}
				}
				
				if (!chara.IsSkillGaugeMax() && chara.HasActiveSkill())
				{				
					List<TraitBattleParameter> skillUpParameters;
					float ratio = chara.BattleParameterReviser.GetAddSkillGaugeRatio(battleParameters, out skillUpParameters);
					// For example, a max gauge of 1000 at 0.15 gives 150. A fractional result is
					// truncated, and a negative result becomes 0.
					int addedSkillGauge = Math.Max(0, (int)(chara.GetMaxSkillGauge() * ratio));
					if (addedSkillGauge > 0 && skillUpParameters != null && skillUpParameters.Count > 0)
					{
						turnStartTraitRecovery.AddSkillGauge(chara.AddSkillGauge(addedSkillGauge, cwfSpecialEffectReviser), skillUpParameters);
					}
				}
				turnStartTraitRecovery.BuildLog(chara);
				return turnStartTraitRecovery;
			}
			return null;
		}
	}
	
	/// <summary>
	/// The constructor clamps skillGaugeRate into 0 to 1, so 1.5 becomes 1.0 and -0.2 becomes 0.
	/// </summary>
	public struct TutorialCharaParam
	{
		public uint characterID;
		public uint characterLevel;
		public float skillGaugeRate;
		
		public TutorialCharaParam(uint characterID, uint characterLevel, float skillGaugeRate)
		{
			this.characterID = characterID;
			this.characterLevel = characterLevel;
			this.skillGaugeRate = Math.Min(Math.Max(0.0f, skillGaugeRate), 1.0f);
		}
	}
}
