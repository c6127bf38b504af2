/*
 * Assembles a CharacterStatusViewModel for one character ID. It builds the character model,
 * derives innate trait and resistance view models from that model, and passes them to the view
 * model constructor.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Trait;
using Landetix.Model.Item;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character
{
	public class CharacterStatusViewBuilder
	{

		public CharacterStatusViewBuilder ()
		{
		}
		
		public CharacterStatusViewModel BuildByCharacterID(uint characterID)
		{
			CharacterModel character = new CharacterBuilder().BuildByCharacterID(characterID);

            IList<ITraitViewModel> innateTraits = TraitViewModelBuilder.BuildInnateTraitsByTraitModel(character.TraitModel);
            // Inherited traits are always an empty list here, so a view model built this way never
            // carries any.
            IList<ITraitViewModel> inheritedTraits = new List<ITraitViewModel>();
            IList<IResistanceViewModel> resistances = ResistanceViewModelBuilder.BuildByResistanceModel(character.ResistanceModel);

			CharacterStatusViewModel characterStatusViewModel = new CharacterStatusViewModel(character, innateTraits, inheritedTraits, resistances);
			
			return characterStatusViewModel;
		}
	}
}
