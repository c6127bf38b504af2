/*
 * Applies a character's type effects to its numbers. CharacterTypeEffects holds the active
 * effects, and the Get methods scan it, picking out ParameterFluctuationModel,
 * AbnormalStateToleranceModel or AbnormalStateCausingModel entries by runtime type. The Apply
 * methods combine the bonus found with a base value, and some log the change through Unity's
 * Debug.Log.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
 
namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeEffectApplicationModel
    {
        public CharacterTypeEffectApplicationModel ()
        {
            CharacterTypeEffects = new List<ICharacterTypeEffect>();
        }
		
        public IList<ICharacterTypeEffect> CharacterTypeEffects { get; set; }
		
        /// <summary>
        /// The static form lets callers use any effect list; the instance overload passes
        /// CharacterTypeEffects.
        /// </summary>
        public static void GetParameterEffect(out uint additionalValue, out float coefficient, CharacterModel.Properties parameterType, IList<ICharacterTypeEffect> characterTypeEffects)
        {
            ParameterFluctuationModel parameterFluctuationModel = null;
            additionalValue = 0;
            coefficient = 1;
			
            foreach(ICharacterTypeEffect characterTypeEffect in characterTypeEffects)
            {
                parameterFluctuationModel = characterTypeEffect as ParameterFluctuationModel;

                if(parameterFluctuationModel == null)
                {
                    continue;
                }
				
                if(parameterFluctuationModel.ParameterType != parameterType)
                {
                    continue;
                }
				
                // Additions for the matching parameter are summed from 0 and multipliers are
                // multiplied from 1. Two +10 effects and two x1.5 effects give additionalValue 20
                // and coefficient 2.25. Any other operator throws.
                switch(parameterFluctuationModel.OperatorType)
                {
                    case CharacterTypeEffectOperatorTypes.Addition:
                        additionalValue += (uint)parameterFluctuationModel.Value;
                        break;
                    case CharacterTypeEffectOperatorTypes.Multiplication:
                        coefficient *= parameterFluctuationModel.Value;
                        break;
                    default:
                        throw new Exception("Invalid operator type! ");
                }
            }
        }

        /// <summary>
        /// Gets the parameter effect.
        /// </summary>
        /// <param name="additionalValue">Additional value.</param>
        /// <param name="coefficient">Coefficient.</param>
        /// <param name="parameterType">Parameter type.</param>
        public void GetParameterEffect(out uint additionalValue, out float coefficient, CharacterModel.Properties parameterType)
        {
            GetParameterEffect(out additionalValue, out coefficient, parameterType, CharacterTypeEffects);
        }
		
		public uint ApplyParameterEffect(uint value, CharacterModel.Properties parameterType)
        {
            uint orgVal = value;
			uint additionalValue;
			float coefficient;
			this.GetParameterEffect(out additionalValue, out coefficient, parameterType);
			// The addition is applied before the multiplier, and the product is truncated to uint.
			// Example: value 100 with +20 and x1.5 gives (100 + 20) * 1.5 = 180.
			uint afterVal = (uint)((value + additionalValue) * coefficient);
			afterVal = Math.Max(afterVal, 0);
            Debug.Log(string.Format("ApplyParameterEffect {0}, {1}->{2} ({3})", parameterType, orgVal, afterVal, coefficient));
			return afterVal;
		}
		
		/// <summary>
		/// Sums Value over every tolerance effect whose AbnormalStateID matches; the result is 0
		/// when none match.
		/// </summary>
		public uint GetAbnormalStateToleranceEffect(uint abnormalStateID)
		{
			AbnormalStateToleranceModel effect = null;
			uint additionalValue = 0;
			
			foreach(ICharacterTypeEffect characterTypeEffect in this.CharacterTypeEffects)
			{
				effect = characterTypeEffect as AbnormalStateToleranceModel;
				
				if(effect == null)
				{
					continue;
				}
				
				if(effect.AbnormalStateID != abnormalStateID)
				{
					continue;
				}
				
                additionalValue += effect.Value;
			}

            return additionalValue;
		}
		
		public uint ApplyAbnormalStateToleranceEffect(uint value, uint abnormalStateID)
		{
            uint orgVal = value;
			value += GetAbnormalStateToleranceEffect(abnormalStateID);
			value = Math.Max(value, 0);
			// The result is capped at 100: a base of 90 with a tolerance bonus of 15 gives 100.
			value = Math.Min(value, 100);
            Debug.Log(string.Format("ApplyAbnormalStateToleranceEffect {0}->{1} ({2})", orgVal, value, value-orgVal));
			return value;
		}
        
		/// <summary>
		/// Unlike tolerance, causing effects are not filtered by state; the Value of every
		/// AbnormalStateCausingModel is added.
		/// </summary>
		public uint GetAbnormalCausingEffect()
		{
			AbnormalStateCausingModel effect = null;
			uint additionalValue = 0;
			
			foreach(ICharacterTypeEffect characterTypeEffect in this.CharacterTypeEffects)
			{
				effect = characterTypeEffect as AbnormalStateCausingModel;
				
				if(effect == null)
				{
					continue;
				}
				
                additionalValue += effect.Value;
			}

            return additionalValue;
		}
		
		/// <summary>
		/// Adds the summed causing bonus to value with no upper cap.
		/// </summary>
		public uint ApplyAbnormalCausingEffect(uint value)
		{
			value += GetAbnormalCausingEffect();
			value = Math.Max(value, 0);
            return value;
		}
    }
}
