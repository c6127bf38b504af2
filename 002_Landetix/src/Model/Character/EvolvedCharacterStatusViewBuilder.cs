using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	// Token: 0x020008C5 RID: 2245
	public class EvolvedCharacterStatusViewBuilder
	{
		// Token: 0x06002EF0 RID: 12016 RVA: 0x000FEA37 File Offset: 0x000FCC37
		public EvolvedCharacterStatusViewModel BuildByCharacterIDAndLuckAndInheritedTraitSlots(uint characterID, uint luck, IList<IInheritedTraitSlot> slots)
		{
			// Builds from master data by character ID, so no per-user state such as level is used.
			CharacterModel evolvedCharacter = new CharacterBuilder().BuildByCharacterID(characterID);
			IList<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(evolvedCharacter.TraitModel);
			// Inherited traits come from the caller's slots rather than the new character model.
			IList<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(slots);
			IList<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(evolvedCharacter.ResistanceModel);
			return new EvolvedCharacterStatusViewModel(evolvedCharacter, luck, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels);
		}
	}
}
