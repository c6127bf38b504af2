/*
 * Builds the status view of a character as it will be right after evolution. A new CharacterModel
 * comes from the target character ID, and its innate traits and resistances are read from that
 * model. The inherited traits come from the slots passed in, and the luck value is passed through
 * unchanged.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class EvolvedCharacterStatusViewBuilder
	{
		public EvolvedCharacterStatusViewModel BuildByCharacterIDAndLuckAndInheritedTraitSlots(uint characterID, uint luck, IList<IInheritedTraitSlot> slots)
		{
			CharacterModel evolvedCharacter = new CharacterBuilder().BuildByCharacterID(characterID);
			IList<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(evolvedCharacter.TraitModel);
			IList<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(slots);
			IList<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(evolvedCharacter.ResistanceModel);
			return new EvolvedCharacterStatusViewModel(evolvedCharacter, luck, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels);
		}
	}
}
