/*
 * Wraps a CharacterTypeMasterEntry together with its built basic effects and matured effects. ID,
 * name, explanation, category, maturity cap and upper type ID are read from the entry on each
 * access. GetLogString fills a battle message template for one basic effect. The nested
 * MaturedEffectModel pairs a parameter type with a value.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Exceptions;

namespace Landetix.Model.Character.CharacterType
{
	public class CharacterTypeModel
	{
		public CharacterTypeModel(CharacterTypeMasterEntry master, IList<ICharacterTypeEffect> basicEffects, IList<MaturedEffectModel> maturedEffects)
        {
        	this.master = master;
        	BasicEffects = basicEffects;
        	MaturedEffects = maturedEffects;
        }

        /// <summary>
        /// ID 0 marks no character type, and IsCharacterTypeIDValid accepts only IDs above it. The
        /// field is static and writable, so changing it moves that test.
        /// </summary>
        public static uint UNSPECIFIED_CHARACTER_TYPE_ID = 0;

        private CharacterTypeMasterEntry master { get; set; }

        public uint ID
		{
            get { return master.ID; }
		}
		
		public string Name
		{
            get { return master.Name; }
		}
		
        public string Explanation
		{
            get { return master.Explanation; }
		}

        public CharacterTypeMasterEntry.CharacterTypeCategory Category
		{
            get { return master.Category; }
		}

        public IList<ICharacterTypeEffect> BasicEffects { get; private set; }
        
        public IList<MaturedEffectModel> MaturedEffects { get; private set; }
		
        public uint MaturityMax
		{
            get { return master.MaturityMax; }
		}

        public uint? UpperCharacterTypeID
		{
            get { return master.UpperCharacterTypeID; }
		}
        
        /// <summary>
        /// Returns an empty string when BasicEffects is null, when no effect has the ID, or when
        /// the matching effect's BattleMessage is null.
        /// </summary>
        public string GetLogString(uint effectId)
		{
			string message = String.Empty;
			
            if(BasicEffects != null)
			{
                string msg = null;
                int paramValue = 0;
                foreach(ICharacterTypeEffect effect in BasicEffects)
				{
					if(effect.ID == effectId) {
						msg = effect.BattleMessage;
						if(effect is ParameterFluctuationModel) {
							// Effect values are scaled by 100 and truncated to int for
							// $ParamValue$, so a Value of 0.25 becomes 25. Other effect types
							// leave it at 0.
							paramValue = (int)(((ParameterFluctuationModel)effect).Value * 100);
						} else if (effect is CureModel) {
							paramValue = (int)(((CureModel)effect).Value * 100);
						} else if (effect is AbnormalStateCausingModel) {
							paramValue = (int)(((AbnormalStateCausingModel)effect).Value * 100f);
						}
						break;
					}
				}
				
                if(msg != null)
                {
                    // The type name is wrapped in the [FFF000] and [-] color tags before it is
                    // inserted.
                    message = msg.Replace("$CharaTypeName$", "[FFF000]" + Name + "[-]");
                    message = message.Replace("$ParamValue$", paramValue.ToString());
				}
			}
			
			return message;
		}

        public override string ToString()
        {
            return string.Format("[CharacterTypeModel: Name={0}, BasicEffects={1}, MaturedEffects={2}]", Name, BasicEffects, MaturedEffects);
        }
		
        public static bool IsCharacterTypeIDValid(uint id)
        {
            return UNSPECIFIED_CHARACTER_TYPE_ID < id;
        }

        public class MaturedEffectModel
        {
            public MaturedEffectModel(CharacterModel.Properties parameterType, uint value)
            {
                this.ParameterType = parameterType;
                this.Value = value;
            }
			
            public CharacterModel.Properties ParameterType { get; private set; }
			
            public uint Value { get; private set; }

			public override string ToString()
			{
				return string.Format("[MaturedEffect: ParameterType={0}, Value={1}]", ParameterType, Value);
			}

        }
		
		
	}
}
