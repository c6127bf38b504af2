/*
 * Assembles a status view model for one user character. It turns the character's innate traits,
 * inherited trait slots and resistances into view model lists and passes them, with the character
 * and the character type view style, to UserCharacterStatusViewModel.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class UserCharacterStatusViewBuilder
	{
		
		/// <summary>
		/// Holds no state, so one instance can serve any number of characters.
		/// </summary>
		public UserCharacterStatusViewBuilder() {}
		
		public UserCharacterStatusViewModel BuildByUserCharacter(IUserCharacter userCharacter, BaseCharacterCharacterTypeViewType characterTypeViewType = BaseCharacterCharacterTypeViewType.Simple)
		{
			IList<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(userCharacter.TraitModel);
			IList<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(userCharacter.InheritedTraitSlots);
			IList<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(userCharacter.ResistanceModel);
			
			return new UserCharacterStatusViewModel(userCharacter, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels, characterTypeViewType);
		}

	}
}
