/*
 * View wrapper for one CharacterTypeModel. It exposes the model's ID, name, explanation and
 * category, derives a display ViewType, and holds UI state: enabled, selected, focused and mature
 * status. Taps, selects and deselects are reported through events, and setting IsSelected raises
 * Selected or Deselected.
 */
using System;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
    public class CharacterTypeViewModel : ICharacterTypeViewModel
    {
		private CharacterTypeModel characterTypeModel;
		
		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers does not
		/// throw.
		/// </summary>
		public event Action<ICharacterTypeViewModel> Tapped = (ICharacterTypeViewModel itvm) => {};
		public event Action<ICharacterTypeViewModel> Selected = (ICharacterTypeViewModel itvm) => {};
		public event Action<ICharacterTypeViewModel> Deselected = (ICharacterTypeViewModel itvm) => {};
		
		public CharacterTypeViewModel (CharacterTypeModel characterTypeModel)
		{
			this.characterTypeModel = characterTypeModel;
			
			// New view models start enabled and not matured.
			this.IsEnabled = true;
            this.MatureStatus = CharacterTypeMatureStatus.NotMatured;
		}
		
		#region ICharacterTypeViewModel implementation
		public
		uint ID {
			get { return this.characterTypeModel.ID; }
		}
		
		public
		string Name {
			get { return this.characterTypeModel.Name; }
		}
		
		public
		string Explanation {
			get { return this.characterTypeModel.Explanation; }
		}

		public
		CharacterTypeViewType ViewType {
			get {
                // Special category types always show as Special. Otherwise the first matured
                // effect's parameter decides, and an empty list falls back to Attack with a
                // warning.
                if(this.characterTypeModel.Category == CharacterTypeMasterEntry.CharacterTypeCategory.Special)
                {
                    return CharacterTypeViewType.Special;
                }

				if(this.characterTypeModel.MaturedEffects.Count == 0)
				{
                    Debug.LogWarning(string.Format("Could not find any matured effects! CharacterTypeID: {0}", this.characterTypeModel.ID));
					return CharacterTypeViewType.Attack;
				}

                CharacterTypeModel.MaturedEffectModel firstMaturedEffectModel = this.characterTypeModel.MaturedEffects[0];

				// Only Attack, Defence, Wisdom and Life are mapped; any other property throws.
				switch(firstMaturedEffectModel.ParameterType)
				{
                    case CharacterModel.Properties.Attack:
					return CharacterTypeViewType.Attack;
				case CharacterModel.Properties.Defence:
					return CharacterTypeViewType.Defense;
				case CharacterModel.Properties.Wisdom:
					return CharacterTypeViewType.Wisdom;
				case CharacterModel.Properties.Life:
					return CharacterTypeViewType.Life;
				default:
						throw new Exception(string.Format("Can't handle property type: {0}", firstMaturedEffectModel.ParameterType));
				}
			}
		}
		
		public CharacterTypeMasterEntry.CharacterTypeCategory Category
        {
            get { return this.characterTypeModel.Category; }
		}
		
		public bool IsEnabled { get; set; }
		
		private bool isSelected;
		
		public bool IsSelected {
			get {
				return this.isSelected;
			}
			// Every assignment raises an event, even when the value does not change: setting true
			// twice raises Selected twice.
			set {
				this.isSelected = value;
				
				if(this.isSelected)
				{
					this.OnSelect();
				}else
				{
					this.OnDeselect();
				}
			}
		}

		public
		bool IsFocused { get; set; }
		
		public CharacterTypeMatureStatus MatureStatus { get; set; }

		public void OnTap()
		{
			this.Tapped(this);
		}
		
		public void OnSelect()
		{
			this.Selected(this);
		}
		
		public void OnDeselect()
		{
			this.Deselected(this);
		}
		#endregion

    }
}
