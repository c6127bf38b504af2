/*
 * Builds the status view of an owned character with a proposed new max level. Its innate traits,
 * inherited trait slots and resistances all come from the character itself.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	public class LimitBrokenCharacterStatusViewBuilder
	{
		public LimitBrokenCharacterStatusViewModel BuildByCharacterWithMaxLv(IUserCharacter character, uint maxLv)
		{
			IList<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(character.TraitModel);
			IList<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(character.InheritedTraitSlots);
			IList<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(character.ResistanceModel);
			return new LimitBrokenCharacterStatusViewModel(character, maxLv, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels);
		}
	}
}
