using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Character
{
	// Token: 0x020006D7 RID: 1751
	public class LimitBrokenCharacterStatusViewBuilder
	{
		// Token: 0x0600263C RID: 9788 RVA: 0x000DA42C File Offset: 0x000D862C
		public LimitBrokenCharacterStatusViewModel BuildByCharacterWithMaxLv(IUserCharacter character, uint maxLv)
		{
			// All trait and resistance views come from the user's character, including its own
			// inherited slots.
			IList<ITraitViewModel> innateTraitViewModels = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(character.TraitModel);
			IList<ITraitViewModel> inheritedTraitViewModels = TraitViewModelBuilder.BuildInheritedTraitsByTraitModel(character.InheritedTraitSlots);
			IList<IResistanceViewModel> resistanceViewModels = ResistanceViewModelBuilder.BuildByResistanceModel(character.ResistanceModel);
			// The constructor throws if maxLv is below the character's current max level.
			return new LimitBrokenCharacterStatusViewModel(character, maxLv, innateTraitViewModels, inheritedTraitViewModels, resistanceViewModels);
		}
	}
}
